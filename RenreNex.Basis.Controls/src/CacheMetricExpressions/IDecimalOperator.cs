using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders a decimal number.
	/// </summary>
	public interface IDecimalOperator : global::Core.ICodeGenerator
	{
		CodeExpression GetDecimalExpression (SimulationCodeTypes types);
	}
}
