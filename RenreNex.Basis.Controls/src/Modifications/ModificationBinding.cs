/*
 * Six undo/redo steps, nested in ModificationBinding, that write a recorded value back to
 * owner.Target. Undo runs the base step and then writes the old value if one was recorded; Redo
 * does the same with the new value. Each write sets owner.updating to true before and to false
 * after, so the flag is up only during the write. ModifyStateToggle writes through SetState and
 * the rest through SetValue. IsSelected compares with == for the node, index, flag and state
 * steps, and with ReferenceEquals for the reference and value steps.
 */
using App.Tabs;

namespace Modifications
{
	public partial class ModificationBinding : TabBinding
	{
		protected partial class ModifyNodeToggle : SelectionBase
		{
			/// <summary>
			/// Without a recorded old value, only the base step runs and Target is left as it is.
			/// </summary>
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					// The flag is cleared only after SetValue returns.
					owner.updating = true;
					owner.Target.SetValue (oldValue);
					owner.updating = false;
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					owner.updating = true;
					owner.Target.SetValue (newValue);
					owner.updating = false;
				}
			}

			public override bool IsSelected {
				get {
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		protected partial class ModifyIndexToggle : SelectionBase
		{
			/// <summary>
			/// The argument order picks the overload: int first records only the old index, and
			/// owner first records only the new one.
			/// </summary>
			public ModifyIndexToggle (int oldValue, ModificationBinding owner)
			{
				this.owner = owner;
				hasOldValue = true;
				this.oldValue = oldValue;
			}

			public ModifyIndexToggle (ModificationBinding owner, int newValue)
			{
				this.owner = owner;
				hasNewValue = true;
				this.newValue = newValue;
			}

			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					owner.updating = true;
					owner.Target.SetValue (oldValue);
					owner.updating = false;
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					owner.updating = true;
					owner.Target.SetValue (newValue);
					owner.updating = false;
				}
			}

			public override bool IsSelected {
				get {
					// Example: old 2 and new 2 give true, and old 2 and new 5 give false. A step
					// built by one constructor gives false, because it holds only one value.
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		protected partial class ModifyRefToggle : SelectionBase
		{
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					owner.updating = true;
					owner.Target.SetValue (oldValue);
					owner.updating = false;
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					owner.updating = true;
					owner.Target.SetValue (newValue);
					owner.updating = false;
				}
			}

			public override bool IsSelected {
				get {
					// This tests identity, not contents: two distinct objects holding equal data
					// give false, and two nulls give true.
					return hasOldValue && hasNewValue && object.ReferenceEquals (oldValue, newValue);
				}
			}
		}

		protected partial class ModifyValueToggle : SelectionBase
		{
			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					owner.updating = true;
					owner.Target.SetValue (oldValue);
					owner.updating = false;
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					owner.updating = true;
					owner.Target.SetValue (newValue);
					owner.updating = false;
				}
			}

			public override bool IsSelected {
				get {
					// Same identity test as ModifyRefToggle.
					return hasOldValue && hasNewValue && object.ReferenceEquals (oldValue, newValue);
				}
			}
		}

		protected partial class ModifyFlagToggle : SelectionBase
		{
			/// <summary>
			/// The argument order picks the overload: bool first records only the old flag, and
			/// owner first records only the new one.
			/// </summary>
			public ModifyFlagToggle (bool oldValue, ModificationBinding owner)
			{
				this.owner = owner;
				hasOldValue = true;
				this.oldValue = oldValue;
			}

			public ModifyFlagToggle (ModificationBinding owner, bool newValue)
			{
				this.owner = owner;
				hasNewValue = true;
				this.newValue = newValue;
			}

			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					owner.updating = true;
					owner.Target.SetValue (oldValue);
					owner.updating = false;
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					owner.updating = true;
					owner.Target.SetValue (newValue);
					owner.updating = false;
				}
			}

			public override bool IsSelected {
				get {
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}

		protected partial class ModifyStateToggle : SelectionBase
		{
			/// <summary>
			/// The constructors follow ModifyFlagToggle, but Undo and Redo write through SetState.
			/// </summary>
			public ModifyStateToggle (bool oldValue, ModificationBinding owner)
			{
				this.owner = owner;
				hasOldValue = true;
				this.oldValue = oldValue;
			}

			public ModifyStateToggle (ModificationBinding owner, bool newValue)
			{
				this.owner = owner;
				hasNewValue = true;
				this.newValue = newValue;
			}

			public override void Undo ()
			{
				base.Undo ();
				if (hasOldValue) {
					owner.updating = true;
					owner.Target.SetState (oldValue);
					owner.updating = false;
				}
			}

			public override void Redo ()
			{
				base.Redo ();
				if (hasNewValue) {
					owner.updating = true;
					owner.Target.SetState (newValue);
					owner.updating = false;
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
