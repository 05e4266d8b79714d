using Core;
using App.Events;

namespace App.Contexts
{
	using ItemEventArgs = App.Events.ItemEventArgs;

	/// <summary>
	/// Represents arguments for an event raised when the name of an item changes.
	/// </summary>
	public class KeyChangedEventArgs : ItemEventArgs
	{
		private VersionedName oldName;
		private VersionedName newName;

		public KeyChangedEventArgs(IRecordNotifier parameter, VersionedName oldName, VersionedName newName)
			: base(parameter)
		{
			this.oldName = oldName;
			this.newName = newName;
		}

		/// <summary>
		/// This hides the base Item property. Code that reads Item through an ItemEventArgs
		/// reference gets the parameter, while this type's Item gets the old name.
		/// </summary>
		public new VersionedName Item {
			get { return oldName; }
		}

		public VersionedName NewKey {
			get { return newName; }
		}
	}
}
