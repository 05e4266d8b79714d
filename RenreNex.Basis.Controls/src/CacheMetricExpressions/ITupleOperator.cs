using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders a tuple of values.
	/// </summary>
	public interface ITupleOperator : global::Core.ICodeGenerator
	{
		CodeExpression GetTupleExpression (SimulationCodeTypes types);
	}
}
