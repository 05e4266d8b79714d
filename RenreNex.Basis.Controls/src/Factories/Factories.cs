using Abstractions;

namespace Factories
{
	/// <summary>
	/// Represents a source that notifies about its changes.
	/// </summary>
	public class Source : ChangeNotifier
	{
	}

	/// <summary>
	/// Represents a flow kind that notifies about its changes.
	/// </summary>
	public class FlowKind : ChangeNotifier
	{
	}
}
