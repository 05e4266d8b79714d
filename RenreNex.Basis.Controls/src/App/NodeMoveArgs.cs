using System;

namespace App
{
	/// <summary>
	/// The arguments of two nodes of a tree that exchanged their indexes.
	/// </summary>
	public class NodeMoveArgs : EventArgs
	{
		private readonly int first;
		private readonly int second;

		public NodeMoveArgs(int first, int second)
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
