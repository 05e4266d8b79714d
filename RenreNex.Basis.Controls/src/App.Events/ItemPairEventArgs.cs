using System;

namespace App.Events
{
	/// <summary>
	/// Represents arguments for an event associated with two items.
	/// </summary>
	public class ItemPairEventArgs : EventArgs
	{
		private IRecordNotifier first;
		private IRecordNotifier second;

		/// <summary>
		/// Both items are stored as given, and nulls are accepted.
		/// </summary>
		public ItemPairEventArgs(IRecordNotifier first, IRecordNotifier second)
		{
			this.first = first;
			this.second = second;
		}

		public IRecordNotifier First {
			get { return first; }
		}

		public IRecordNotifier Second {
			get { return second; }
		}
	}
}
