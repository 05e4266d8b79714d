/*
 * Undo/redo steps that write a recorded text or value back. RangeBinding sets text on a
 * SimulationState; RangeTracker sets a value on target and compares values with Matches.
 */
using Modifications;

namespace App.Selection
{
	public partial class RangeBinding : SelectionBase
	{
		/// <summary>
		/// The argument order picks the overload: text first records only the old text, and state
		/// first records only the new text.
		/// </summary>
		public RangeBinding (string oldText, SimulationState state)
		{
			this.state = state;
			this.oldText = oldText;
			hasOldText = true;
		}

		public RangeBinding (SimulationState state, string newText)
		{
			this.state = state;
			this.newText = newText;
			hasNewText = true;
		}

		public override void Undo ()
		{
			base.Undo ();
			if (hasOldText) {
				state.BeginUpdate ();
				state.SetText (oldText);
				state.EndUpdate ();
			}
		}

		public override void Redo ()
		{
			base.Redo ();
			if (hasNewText) {
				state.BeginUpdate ();
				state.SetText (newText);
				state.EndUpdate ();
			}
		}

		public override bool IsSelected {
			get {
				return hasOldText && hasNewText && oldText == newText;
			}
		}
	}

	public partial class RangeTracker : SelectionBase
	{
		public override void Undo ()
		{
			base.Undo ();
			if (hasOldValue) {
				target.BeginUpdate ();
				target.SetValue (oldValue);
				target.EndUpdate ();
			}
		}

		public override void Redo ()
		{
			base.Redo ();
			if (hasNewValue) {
				target.BeginUpdate ();
				target.SetValue (newValue);
				target.EndUpdate ();
			}
		}

		public override bool IsSelected {
			get {
				// Uses Matches instead of ==, so equality here is whatever that method defines for
				// the value.
				return hasOldValue && hasNewValue && oldValue.Matches (newValue);
			}
		}
	}
}
