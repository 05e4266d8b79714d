using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders the type of a value.
	/// </summary>
	public interface ITypeOfOperator : global::Core.ICodeGenerator
	{
		CodeExpression GetTypeOfExpression (SimulationCodeTypes types);
	}
}
