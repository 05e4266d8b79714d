using System;

namespace App.Tree
{
	/// <summary>
	/// Arguments of a RecordChangedHandler.
	/// </summary>
	public class RecordEventArgs : EventArgs
	{
	}
}
