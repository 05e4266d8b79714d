/*
 * An undo/redo step that writes a bool back to its SequenceBinding's Target, and a port built on a
 * Sequence. owner.updating is true only while the step writes.
 */
using App.Selection;
using Modifications;

namespace Diagrams.Parameters
{
	public partial class SequenceBinding : TabBinding
	{
		protected partial class SequenceToggle : SelectionBase
		{
			/// <summary>
			/// The argument order picks the overload: bool first records only the old value, and
			/// owner first records only the new value.
			/// </summary>
			public SequenceToggle (bool oldValue, SequenceBinding owner)
			{
				this.owner = owner;
				hasOldValue = true;
				this.oldValue = oldValue;
			}

			public SequenceToggle (SequenceBinding owner, bool newValue)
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
					// Both values must be recorded, so a step from either constructor alone gives
					// false here.
					return hasOldValue && hasNewValue && oldValue == newValue;
				}
			}
		}
	}

	public class SequencePort : PortBase
	{
		public SequencePort (Sequence sequence)
			: base(sequence)
		{
		}

		public void Connect (ShapeKind kind)
		{
		}

		public void Disconnect (ShapeKind kind)
		{
		}
	}
}
