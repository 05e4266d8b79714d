/*
 * An undo/redo step that shows its editor on redo and hides it on undo, doing neither while
 * suspended; IsSelected reports the suspended flag.
 */
using Modifications;

namespace App
{
	public partial class SuspendEdit : SelectionBase
	{
		public SuspendEdit (INotifiable editor)
		{
			this.editor = editor;
		}

		public INotifiable Editor {
			get {
				return editor;
			}
		}

		public override void Redo ()
		{
			base.Redo ();
			// The base step always runs, even while suspended.
			if (!suspended) {
				editor.Show ();
			}
		}

		public override void Undo ()
		{
			base.Undo ();
			if (!suspended) {
				editor.Hide ();
			}
		}

		public override bool IsSelected {
			get {
				return suspended;
			}
		}
			
		public override string ToString ()
		{
			return "Suspend the project editor modification";
		}
	}
}
