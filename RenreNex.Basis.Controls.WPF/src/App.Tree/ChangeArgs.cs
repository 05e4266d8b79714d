using System;

namespace App.Tree
{
	/// <summary>
	/// Arguments of an item added to or removed from an ObservableList, at the given index.
	/// </summary>
	public class ChangeArgs : EventArgs
	{
		private readonly ListItem item;
		private readonly int index;

		public ChangeArgs(ListItem item, int index)
		{
			this.item = item;
			this.index = index;
		}

		public ListItem GetItem()
		{
			return item;
		}

		public int GetIndex()
		{
			return index;
		}
	}
}
