using Abstractions;

namespace SfmElements
{
	/// <summary>
	/// Represents an auxiliary variable that notifies about its changes.
	/// </summary>
	public class AuxiliaryVariable : ChangeNotifier
	{
	}

	/// <summary>
	/// Represents a constant variable that notifies about its changes.
	/// </summary>
	public class ConstantVariable : ChangeNotifier
	{
	}

	/// <summary>
	/// Represents a flow that notifies about its changes.
	/// </summary>
	public class Flow : ChangeNotifier
	{
	}
}
