using System;

namespace Collections
{
	/// <summary>
	/// The arguments of an item moved from one index of its collection to another.
	/// </summary>
	public class ItemMovedArgs : EventArgs
	{
		private readonly DiagramList item;
		private readonly int sourceIndex;
		private readonly int targetIndex;

		public ItemMovedArgs(DiagramList item, int sourceIndex, int targetIndex)
		{
			this.item = item;
			this.sourceIndex = sourceIndex;
			this.targetIndex = targetIndex;
		}

		public DiagramList GetItem()
		{
			return item;
		}

		public int GetSourceIndex()
		{
			return sourceIndex;
		}

		public int GetTargetIndex()
		{
			return targetIndex;
		}
	}
}
