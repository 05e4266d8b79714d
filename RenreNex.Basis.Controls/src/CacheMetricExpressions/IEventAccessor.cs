using Core;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Generates the invocation of an event's delegate, the event itself, and the code that adds
	/// and removes its handlers.
	/// </summary>
	public interface IEventAccessor : ICodeGenerator
	{
		ICodeGenerator GetDelegateInvoke (SimulationCodeTypes types);

		ICodeGenerator GetEventAccessor (SimulationCodeTypes types);

		ICodeGenerator GetAddEvent (SimulationCodeTypes types);

		ICodeGenerator GetRemoveEvent (SimulationCodeTypes types);
	}
}
