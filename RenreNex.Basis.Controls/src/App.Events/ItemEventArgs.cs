using System;

namespace App.Events
{
	/// <summary>
	/// Represents arguments for an event associated with an item.
	/// </summary>
	public class ItemEventArgs : EventArgs
	{
		private IRecordNotifier item;

		/// <summary>
		/// The item is stored as given, and a null item is accepted.
		/// </summary>
		public ItemEventArgs(IRecordNotifier item)
		{
			this.item = item;
		}

		public IRecordNotifier Item {
			get { return item; }
		}
	}
}
