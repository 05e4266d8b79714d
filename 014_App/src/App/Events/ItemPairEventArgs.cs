using System;

namespace App.Events
{
	/// <summary>
	/// Represents arguments for an event associated with two items.
	/// </summary>
	public class ItemPairEventArgs : EventArgs
	{
		private Q first;
		private Q second;

		/// <summary>
		/// Both items are stored as given, and nulls are accepted.
		/// </summary>
		public ItemPairEventArgs(Q first, Q second)
		{
			this.first = first;
			this.second = second;
		}

		public Q First {
			get { return first; }
		}

		public Q Second {
			get { return second; }
		}
	}
}
