/*
 * Five undo/redo steps, nested in GroupBinding, that each put a recorded value back on target.
 * Undo runs the base step and then, if an old value was recorded, writes it back. Redo does the
 * same with the new value. Each write sits between counter.BeginUpdate and counter.EndUpdate, so
 * the counter is inside an update only while target is being set. IsSelected holds only when both
 * values were recorded and compare equal with ==.
 */
using App.Selection;
using Modifications;

namespace App.Tabs
{
	public partial class GroupBinding : GroupBindingBase
	{
		private partial class GroupToggleOne : SelectionBase
		{
			public override void Undo ()
			{
				// The base step runs first, so the value is written after whatever SelectionBase
				// does on undo. Without a recorded old value, only the base step runs.
				base.Undo ();
				if (hasOldValue) {
					counter.BeginUpdate ();
					target.SetValue (oldValue);
					counter.EndUpdate ();
				}
			}

			public override void Redo ()
			{
				// Without a recorded new value, redo changes nothing beyond the base step.
				base.Redo ();
				if (hasNewValue) {
					counter.BeginUpdate ();
					target.SetValue (newValue);
					counter.EndUpdate ();
				}
			}

			public override bool IsSelected {
				get {
					// A step with only one recorded value gives false, whatever that value is.
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		private partial class GroupToggleTwo : SelectionBase
		{
			/// <summary>
			/// GroupToggleTwo to GroupToggleFive repeat these steps, each on its own fields.
			/// </summary>
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					counter.BeginUpdate ();
					target.SetValue (oldValue);
					counter.EndUpdate ();
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					counter.BeginUpdate ();
					target.SetValue (newValue);
					counter.EndUpdate ();
				}
			}

			public override bool IsSelected {
				get {
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		private partial class GroupToggleThree : SelectionBase
		{
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					counter.BeginUpdate ();
					target.SetValue (oldValue);
					counter.EndUpdate ();
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					counter.BeginUpdate ();
					target.SetValue (newValue);
					counter.EndUpdate ();
				}
			}

			public override bool IsSelected {
				get {
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		private partial class GroupToggleFour : SelectionBase
		{
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					counter.BeginUpdate ();
					target.SetValue (oldValue);
					counter.EndUpdate ();
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					counter.BeginUpdate ();
					target.SetValue (newValue);
					counter.EndUpdate ();
				}
			}

			public override bool IsSelected {
				get {
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		private partial class GroupToggleFive : SelectionBase
		{
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					counter.BeginUpdate ();
					target.SetValue (oldValue);
					counter.EndUpdate ();
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					counter.BeginUpdate ();
					target.SetValue (newValue);
					counter.EndUpdate ();
				}
			}

			public override bool IsSelected {
				get {
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}
	}
}
