/*
 * A selection that first runs the base enable or disable step. It then writes its enabled or
 * disabled state to its target inside a BeginUpdate and EndUpdate pair, but only when the matching
 * flag allows it.
 */
using Modifications;

namespace Collections
{
	/// <summary>
	/// Switches its target between an enabled and a disabled value.
	/// </summary>
	public partial class ToggleBinding : SelectionBase
	{
		public override void Enable ()
		{
			base.Enable ();
			if (canEnable) {
				target.BeginUpdate ();
				target.SetValue (enabledState);
				target.EndUpdate ();
			}
		}

		public override void Disable ()
		{
			base.Disable ();
			if (canDisable) {
				target.BeginUpdate ();
				target.SetValue (disabledState);
				target.EndUpdate ();
			}
		}

		public override bool IsActive {
			get {
				return canEnable && canDisable && enabledState.Matches (disabledState);
			}
		}
	}
}
