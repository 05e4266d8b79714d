using System;

namespace Collections
{
	/// <summary>
	/// The arguments of a change of the owner.
	/// </summary>
	public class OwnerArgs : EventArgs
	{
	}
}
