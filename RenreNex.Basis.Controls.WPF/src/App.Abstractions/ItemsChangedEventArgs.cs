using System;
using System.Collections;

namespace App.Abstractions
{
	/// <summary>
	/// Tells which items came or went.
	/// </summary>
	public class ItemsChangedEventArgs : EventArgs
	{
		private readonly ICollection items;

		public ItemsChangedEventArgs(ICollection items)
		{
			this.items = items;
		}

		/// <summary>
		/// Returns the items that came or went.
		/// </summary>
		public ICollection a()
		{
			return items;
		}
	}

	/// <summary>
	/// Handles items that came or went.
	/// </summary>
	public delegate void OpenHandler(object sender, ItemsChangedEventArgs e);
}
