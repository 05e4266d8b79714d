using System;

namespace App
{
	/// <summary>
	/// The arguments of a node inserted into or removed from a tree at an index.
	/// </summary>
	public class NodeIndexArgs : EventArgs
	{
		private readonly int index;

		public NodeIndexArgs(int index)
		{
			this.index = index;
		}

		public int Index()
		{
			return index;
		}
	}
}
