using System;

namespace App
{
	/// <summary>
	/// The arguments of an entry inserted into or removed from a list at an index.
	/// </summary>
	public class ItemIndexArgs : EventArgs
	{
		private readonly int index;

		public ItemIndexArgs(int index)
		{
			this.index = index;
		}

		public int Index()
		{
			return index;
		}
	}
}
