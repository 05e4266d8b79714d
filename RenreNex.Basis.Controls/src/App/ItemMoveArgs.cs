using System;

namespace App
{
	/// <summary>
	/// The arguments of two entries of a list that exchanged their indexes.
	/// </summary>
	public class ItemMoveArgs : EventArgs
	{
		private readonly int first;
		private readonly int second;

		public ItemMoveArgs(int first, int second)
		{
			this.first = first;
			this.second = second;
		}

		public int First()
		{
			return first;
		}

		public int Second()
		{
			return second;
		}
	}
}
