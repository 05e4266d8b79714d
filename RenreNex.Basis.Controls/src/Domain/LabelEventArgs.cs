using System;

namespace Domain
{
	/// <summary>
	/// The arguments of a change of an annotation.
	/// </summary>
	public class LabelEventArgs : EventArgs
	{
	}
}
