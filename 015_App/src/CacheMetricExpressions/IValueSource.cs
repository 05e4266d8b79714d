using System.CodeDom;
using Core2;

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
