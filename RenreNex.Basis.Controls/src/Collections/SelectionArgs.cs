using System;

namespace Collections
{
	/// <summary>
	/// The arguments of a change of the selection.
	/// </summary>
	public class SelectionArgs : EventArgs
	{
	}
}
