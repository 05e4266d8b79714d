/*
 * Two undo/redo steps that mark the start and the completion of a recording on an owner
 * SelectionContext. The start step can always be redone, but it can be undone only when record
 * exists and allows it; the completion step mirrors this for redo. Each refreshes Owner after the
 * base step of the direction it handles.
 */
using Modifications;

namespace App.Selection
{
	public abstract partial class SelectableBase : SelectionBase
	{
		/// <summary>
		/// This class represents an undo/redo action for start recording.
		/// </summary>
		public class StartRecordExperimentRunnerAction : SelectableBase
		{
			public StartRecordExperimentRunnerAction (SelectionContext owner)
				: base(owner, null)
			{
			}

			public override bool AllowUndo {
				get {
					// False while record is null; the null check keeps record.AllowUndo from being
					// read on null.
					return record != null && record.AllowUndo;
				}
			}

			public override bool AllowRedo {
				get {
					return true;
				}
			}
				
			public override void Undo ()
			{
				base.Undo ();
				Owner.Refresh ();
			}
				
			public override string ToString()
			{
				return "Start record: " + Owner;
			}
		}

		/// <summary>
		/// This class represents an undo/redo action for complete recording.
		/// </summary>
		public class CompleteRecordExperimentRunnerAction : SelectableBase
		{
			public CompleteRecordExperimentRunnerAction (SelectionContext owner)
				:base (owner, null)
			{
			}

			public override bool AllowUndo {
				get {
					return true;
				}
			}

			public override bool AllowRedo {
				get {
					return record != null && record.AllowRedo;
				}
			}
				
			public override void Redo ()
			{
				base.Redo ();
				Owner.Refresh ();
			}

			public override string ToString()
			{
				return "Complete record: " + Owner;
			}
		}
	}
}
