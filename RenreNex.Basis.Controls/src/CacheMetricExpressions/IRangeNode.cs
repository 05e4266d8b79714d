using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders the statistics of a value over the modelling time.
	/// </summary>
	public interface IRangeNode : global::Core.ICodeGenerator
	{
		CodeExpression GetPointerExpression (SimulationCodeTypes types);

		CodeExpression Render (SimulationCodeTypes types) => GetPointerExpression (types);

		CodeExpression RenderRange (SimulationCodeTypes types) => GetPointerExpression (types);

		CodeExpression F (SimulationCodeTypes types) => GetPointerExpression (types);
	}
}
