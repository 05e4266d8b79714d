using App.Events;

namespace App.Contexts
{
	using ItemEventArgs = App.Events.ItemEventArgs;

	/// <summary>
	/// Represents arguments for an event associated with an item and two source kinds.
	/// </summary>
	public class SequencePairEventArgs : ItemEventArgs
	{
		private RecordSourceKind oldType;
		private RecordSourceKind type;
	
		public SequencePairEventArgs (IRecordNotifier parameter, RecordSourceKind oldType, RecordSourceKind type)
			: base(parameter)
		{
			this.oldType = oldType;
			this.type = type;
		}

		/// <summary>
		/// This hides the base Item property and returns the old kind. Read it through
		/// ItemEventArgs to get the parameter.
		/// </summary>
		public new RecordSourceKind Item {
			get { return oldType; }
		}

		public RecordSourceKind SecondSequence {
			get { return type; }
		}
	}	
}
