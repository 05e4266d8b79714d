using App.Events;

namespace App.Contexts
{
	using ItemEventArgs = App.Events.ItemEventArgs;

	/// <summary>
	/// Represents arguments for an event associated with an item and two indices.
	/// </summary>
	public class IndexRangeEventArgs : ItemEventArgs
	{
		private int oldValue;
		private int value;
	
		public IndexRangeEventArgs(IRecordNotifier parameter, int oldValue, int value) : base(parameter)
		{
			this.oldValue = oldValue;
			this.value = value;
		}

		/// <summary>
		/// This hides the base Item property and returns the old index. Read it through
		/// ItemEventArgs to get the parameter instead.
		/// </summary>
		public new int Item {
			get { return oldValue; }
		}

		public int EndIndex {
			get { return value; }
		}
	
	}	
}
