using System;

namespace Collections
{
	/// <summary>
	/// The arguments of a change of an item.
	/// </summary>
	public class ItemChangedArgs : EventArgs
	{
	}
}
