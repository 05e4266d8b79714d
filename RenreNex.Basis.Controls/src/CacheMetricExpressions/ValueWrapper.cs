using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders a reference to an entity of the model (a storage, a queue, a facility...).
	/// </summary>
	public interface ValueWrapper : global::Core.ICodeGenerator
	{
		/// <summary>
		/// The reference read from the entity's field.
		/// </summary>
		CodeExpression GetBoxedExpression (SimulationCodeTypes types);

		/// <summary>
		/// The reference taken from the entity's source.
		/// </summary>
		CodeExpression GetBoxedIndex (SimulationCodeTypes types) => GetBoxedExpression (types);

		CodeExpression GetCapacity (SimulationCodeTypes types) => GetBoxedIndex (types);

		CodeExpression Ref (SimulationCodeTypes types) => GetBoxedExpression (types);

		CodeExpression GetReference (SimulationCodeTypes types) => GetBoxedExpression (types);

		CodeExpression Render (SimulationCodeTypes types) => GetBoxedExpression (types);
	}
}
