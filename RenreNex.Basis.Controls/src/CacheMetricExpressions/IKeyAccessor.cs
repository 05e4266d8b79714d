using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Renders the key of a keyed entity and its value.
	/// </summary>
	public interface IKeyAccessor : global::Core.ICodeGenerator
	{
		CodeExpression GetKeyExpression (SimulationCodeTypes types);

		CodeExpression GetKeyValue (SimulationCodeTypes types);
	}
}
