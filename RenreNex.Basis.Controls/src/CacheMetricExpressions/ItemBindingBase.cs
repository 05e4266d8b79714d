using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders a counted item and the test whether it is present.
	/// </summary>
	public interface ItemBindingBase : global::Core.ICodeGenerator
	{
		CodeExpression GetCountExpression (SimulationCodeTypes types);

		CodeExpression GetOptionalExpression (SimulationCodeTypes types, bool flag);
	}
}
