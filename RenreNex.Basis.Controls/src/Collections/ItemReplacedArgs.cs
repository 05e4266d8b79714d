using System;

namespace Collections
{
	/// <summary>
	/// The arguments of an item of a collection that changed in place.
	/// </summary>
	public class ItemReplacedArgs : EventArgs
	{
		private readonly DiagramList item;
		private readonly int index;

		public ItemReplacedArgs(DiagramList item, int index)
		{
			this.item = item;
			this.index = index;
		}

		public DiagramList GetItem()
		{
			return item;
		}

		public int GetIndex()
		{
			return index;
		}
	}
}
