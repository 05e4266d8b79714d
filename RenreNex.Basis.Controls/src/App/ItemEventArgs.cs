using System;

namespace App
{
	/// <summary>
	/// This is an event argument which refers to a diagram element.
	/// </summary>
	public class ItemEventArgs : EventArgs
	{
		/// <summary>
		/// Stores the current element.
		/// </summary>
		private PanelItem item;

		/// <summary>
		/// Returns the current element.
		/// </summary>
		public PanelItem Item()
		{
			return item;
		}

		/// <summary>
		/// Initializes a new instance of the event argument.
		/// </summary>
		public ItemEventArgs(PanelItem item)
		{
			// The element may be null; handlers that call Item().IsSelected() then fail.
			this.item = item;
		}			
	}
}
