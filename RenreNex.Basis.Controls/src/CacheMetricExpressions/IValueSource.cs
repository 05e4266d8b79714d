using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders a value converted to its simulation type.
	/// </summary>
	public interface IValueSource : global::Core.ICodeGenerator
	{
		CodeExpression RenderConverted (SimulationCodeTypes types);
	}
}
