using System;

namespace Domain
{
	/// <summary>
	/// The arguments of a change of a series.
	/// </summary>
	public class GridEventArgs : EventArgs
	{
	}
}
