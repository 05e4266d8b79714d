using System;

namespace Domain
{
	/// <summary>
	/// The arguments of a change of the plotted data.
	/// </summary>
	public class DataChangedArgs : EventArgs
	{
	}
}
