using System;
using Core;

namespace App.Events
{
	/// <summary>
	/// Represents arguments for an event that holds an old and a new value.
	/// </summary>
	public class ValuePairEventArgs : EventArgs
	{
		private IStorageProvider oldValue;
		private IStorageProvider newValue;

		/// <summary>
		/// Either value may be null. The constructor stores both as given and does no checks.
		/// </summary>
		public ValuePairEventArgs(IStorageProvider oldValue, IStorageProvider newValue)
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		public IStorageProvider OldValue {
			get { return oldValue; }
		}

		public IStorageProvider NewValue {
			get { return newValue; }
		}
	}
}
