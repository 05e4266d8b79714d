/*
 * Declares one member to implement, GetUncheckedExpression; the four default members below return
 * its result unchanged.
 */
using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders a reference to a transact counter of the model.
	/// </summary>
	public interface CodeExpressionRef : global::Core.ICodeGenerator
	{
		CodeExpression GetUncheckedExpression (SimulationCodeTypes types);

		/// <summary>
		/// An implementer may override any default alone, and that default then stops matching the
		/// other three.
		/// </summary>
		CodeExpression Resolve (SimulationCodeTypes types) => GetUncheckedExpression (types);

		CodeExpression Render (SimulationCodeTypes types) => GetUncheckedExpression (types);

		CodeExpression Ref (SimulationCodeTypes types) => GetUncheckedExpression (types);

		CodeExpression ToExpression (SimulationCodeTypes types) => GetUncheckedExpression (types);
	}
}
