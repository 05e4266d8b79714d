using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders a value converted to the unit value.
	/// </summary>
	public interface IUnitSource : global::Core.ICodeGenerator
	{
		CodeExpression RenderUnit (SimulationCodeTypes types);
	}
}
