using System;

namespace Domain
{
	/// <summary>
	/// The arguments of a change of an axis.
	/// </summary>
	public class AxisArgs : EventArgs
	{
	}
}
