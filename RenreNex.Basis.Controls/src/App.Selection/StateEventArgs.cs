using System;

namespace App.Selection
{
	/// <summary>
	/// The arguments of a change of a state.
	/// </summary>
	public class StateEventArgs : EventArgs
	{
	}
}
