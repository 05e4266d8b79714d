/*
 * Six undo/redo steps, nested in ToggleGroup, that put a recorded value back on target. Undo runs
 * the base step and then writes the old value if one was recorded; Redo writes the new value the
 * same way. Each write is wrapped in counter.BeginUpdate and counter.EndUpdate. The steps differ
 * only in the setter: ToggleOnTrue, ToggleOnFalse and ToggleSecond call SetValue, ToggleThird and
 * ToggleFifth call SetState, and ToggleFourth calls SetOption. IsSelected is true only when both
 * values were recorded and are equal under ==.
 */
using App.Selection;
using Modifications;

namespace App.Tabs
{
	public partial class ToggleGroup : ToggleBindingBase
	{
		private partial class ToggleOnTrue : SelectionBase
		{
			/// <summary>
			/// Without a recorded old value, undo does only the base step and leaves target as it
			/// is.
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
					// A step made with only an old value or only a new value always reports false
					// here.
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		private partial class ToggleOnFalse : SelectionBase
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

		private partial class ToggleSecond : SelectionBase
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

		private partial class ToggleThird : SelectionBase
		{
			/// <summary>
			/// Unlike the first three steps, this one writes through SetState; ToggleFifth does the
			/// same.
			/// </summary>
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					counter.BeginUpdate ();
					target.SetState (oldValue);
					counter.EndUpdate ();
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					counter.BeginUpdate ();
					target.SetState (newValue);
					counter.EndUpdate ();
				}
			}

			public override bool IsSelected {
				get {
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		private partial class ToggleFourth : SelectionBase
		{
			/// <summary>
			/// The only step in the group that writes through SetOption.
			/// </summary>
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					counter.BeginUpdate ();
					target.SetOption (oldValue);
					counter.EndUpdate ();
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					counter.BeginUpdate ();
					target.SetOption (newValue);
					counter.EndUpdate ();
				}
			}

			public override bool IsSelected {
				get {
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		private partial class ToggleFifth : SelectionBase
		{
			/// <summary>
			/// Same SetState writes as ToggleThird, on this class's own fields.
			/// </summary>
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					counter.BeginUpdate ();
					target.SetState (oldValue);
					counter.EndUpdate ();
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					counter.BeginUpdate ();
					target.SetState (newValue);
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
