using System;

namespace Domain
{
	/// <summary>
	/// The arguments of a click on a plot item.
	/// </summary>
	public class ItemArgs : EventArgs
	{
	}
}
