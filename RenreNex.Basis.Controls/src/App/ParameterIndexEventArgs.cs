using System;

namespace App
{
	/// <summary>
	/// The arguments of an event about the parameter at an index.
	/// </summary>
	public class ParameterIndexEventArgs : EventArgs
	{
		private readonly int index;

		public ParameterIndexEventArgs(int index)
		{
			this.index = index;
		}

		public int GetIndex()
		{
			return index;
		}
	}
}
