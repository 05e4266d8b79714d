using App.Layout;
using Factories;

namespace Model
{
	/// <summary>
	/// It represents the recording action.
	/// </summary>
	public abstract class RecordBase : UndoableCommand
	{
		/// <summary>
		/// It is true if the action was completed already.
		/// </summary>
		protected bool finished = false;

		/// <summary>
		/// Contains the subject that can be located around the recording action.
		/// </summary>
		protected readonly Subject subject;

		/// <summary>
		/// It represents the additional record after recording.
		/// </summary>
		protected readonly ChangeRecord marker;

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="subject">The subject that can be located around the recording action.</param>
		/// <param name="marker">The additional record after recording.</param>
		private RecordBase(Subject subject, ChangeRecord marker)
		{
			// The subject may be null only for ToString, which guards it; Finish, Close and
			// Matches dereference it.
			this.subject = subject;
			// Null for the single-argument constructors; every use of marker checks for null
			// first.
			this.marker = marker;
		}

		/// <summary>
		/// It is true if the action was completed already.
		/// </summary>
		public override bool IsFinished
		{
			get { return finished; }
		}

		/// <summary>
		/// It represents the commands that store the start recording items.
		/// </summary>
		public class StartRecord: RecordBase
		{
			/// <summary>
			/// Create a new instance.
			/// </summary>
			/// <param name="subject">The subject that can be located around the recording action.</param>
			public StartRecord(Subject subject)
				: base(subject, null)
			{ }

			/// <summary>
			/// Create a new instance.
			/// </summary>
			/// <param name="subject">The subject that can be located around the recording action.</param>
			/// <param name="marker">The additional record after recording.</param>
			public StartRecord(Subject subject, ChangeRecord marker)
				: base(subject, marker)
			{ }

			/// <summary>
			/// Indicates whether the command starts a record.
			/// </summary>
			public override bool IsStart
			{
				get { return true; }
			}

			/// <summary>
			/// Indicates whether the additional record is marked.
			/// </summary>
			public override bool IsMarked
			{
				// A start record counts as marked only through its marker, so one built without a
				// marker is never marked.
				get { return marker != null && marker.IsMarked; }
			}

			/// <summary>
			/// Finish the command.
			/// </summary>
			public override void Finish()
			{
				base.Finish();
				// Runs after the base finish step, so the subject is executed once the undo
				// machinery has recorded the finish.
				subject.Execute();
			}

			/// <summary>
			/// Indicates whether the specified record matches the current command.
			/// </summary>
			/// <param name="record">The record to compare.</param>
			/// <returns>True if the record matches the current command, otherwise false.</returns>
			public override bool Matches(ChangeRecord record)
			{
				RecordBase r = record as RecordBase;
				// Any record derived from RecordBase can match, including a CompleteRecord, as
				// long as the subjects match.
				return r != null && subject.Matches(r.subject);
			}

			/// <summary>
			/// Complete the current command with the specified record.
			/// </summary>
			/// <param name="record">The record that completes the command.</param>
			public override void CompleteWith(ChangeRecord record)
			{
				// The completing record is ignored; only the finished flag changes, and nothing
				// resets it.
				finished = true;
			}

			/// <summary>
			/// Return a string that represents the current object.
			/// </summary>
			public override string ToString()
			{
				return "Start record: " + subject?.ToString();
			}
		}

		/// <summary>
		/// It represents the commands that store the complete recording items.
		/// </summary>
		public class CompleteRecord : RecordBase
		{
			/// <summary>
			/// Create a new instance.
			/// </summary>
			/// <param name="subject">The subject that can be located around the recording action.</param>
			public CompleteRecord(Subject subject)
				: base(subject, null)
			{ }

			/// <summary>
			/// Create a new instance.
			/// </summary>
			/// <param name="subject">The subject that can be located around the recording action.</param>
			/// <param name="marker">The additional record after recording.</param>
			public CompleteRecord(Subject subject, ChangeRecord marker)
				: base(subject, marker)
			{ }

			/// <summary>
			/// Indicates whether the additional record starts a record.
			/// </summary>
			public override bool IsStart
			{
				// A complete record is a start only when its marker is one, which lets a marker
				// chain a new recording onto this one.
				get { return marker != null && marker.IsStart; }
			}

			/// <summary>
			/// Indicates whether the command is marked.
			/// </summary>
			public override bool IsMarked
			{
				get { return true; }
			}

			/// <summary>
			/// Close the command.
			/// </summary>
			public override void Close()
			{
				base.Close();
				// Closing replays the subject, so the recorded state is re-applied when the record
				// is closed.
				subject.Execute();
			}

			/// <summary>
			/// Return a string that represents the current object.
			/// </summary>
			public override string ToString()
			{
				return "Complete record: " + subject?.ToString();
			}

			/// <summary>
			/// Indicates whether the specified record matches the current command.
			/// </summary>
			/// <param name="record">The record to compare.</param>
			/// <returns>True if the record matches the current command, otherwise false.</returns>
			public override bool Matches(ChangeRecord record)
			{
				// Only a StartRecord can pair with a complete record, and the match goes by
				// markers rather than subjects.
				StartRecord r = record as StartRecord;
				// False whenever this record has no marker, so a CompleteRecord built without one
				// never matches anything.
				return r != null && marker != null && marker.Matches(r.marker);
			}

			/// <summary>
			/// Complete the current command with the specified record.
			/// </summary>
			/// <param name="record">The record that completes the command.</param>
			public override void CompleteWith(ChangeRecord record)
			{
				// Same as the start record: the argument is not inspected.
				finished = true;
			}
		}

	}
}
