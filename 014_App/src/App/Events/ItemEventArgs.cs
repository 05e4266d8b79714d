using System;

namespace App.Events
{
	/// <summary>
	/// Represents arguments for an event associated with an item.
	/// </summary>
	public class ItemEventArgs : EventArgs
	{
		private Q item;

		/// <summary>
		/// The item is stored as given, and a null item is accepted.
		/// </summary>
		public ItemEventArgs(Q item)
		{
			this.item = item;
		}

		public Q Item {
			get { return item; }
		}
	}
}
