using Core;
using App.Events;

namespace App.Contexts
{
	using ItemEventArgs = App.Events.ItemEventArgs;

	/// <summary>
	/// Represents arguments for an event raised when a value of an item changes.
	/// </summary>
	public class ValueChangeEventArgs : ItemEventArgs
	{
		private IStorageProvider oldValue;
		private IStorageProvider newValue;
	
		public ValueChangeEventArgs(IRecordNotifier parameter, IStorageProvider oldValue, IStorageProvider newValue)
			: base(parameter)
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		/// <summary>
		/// This hides the base Item property and returns the old value. Read it through
		/// ItemEventArgs to get the parameter.
		/// </summary>
		public new IStorageProvider Item {
			get { return oldValue; }
		}

		public IStorageProvider NewValue {
			get { return newValue; }
		}
	}	
}
