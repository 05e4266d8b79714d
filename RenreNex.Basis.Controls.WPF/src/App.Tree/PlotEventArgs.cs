using System;

namespace App.Tree
{
	/// <summary>
	/// Arguments of an item of an ObservableList replaced by another at the given index.
	/// </summary>
	public class PlotEventArgs : EventArgs
	{
		private readonly ListItem oldItem;
		private readonly ListItem newItem;
		private readonly int index;

		public PlotEventArgs(ListItem oldItem, ListItem newItem, int index)
		{
			this.oldItem = oldItem;
			this.newItem = newItem;
			this.index = index;
		}

		public int GetIndex()
		{
			return index;
		}
	}
}
