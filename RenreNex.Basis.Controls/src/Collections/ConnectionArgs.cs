using System;

namespace Collections
{
	/// <summary>
	/// The arguments of a change of a connection.
	/// </summary>
	public class ConnectionArgs : EventArgs
	{
	}
}
