using App.Selection;

namespace Collections
{
	public partial class ToggleBinding
	{
		private readonly StateTarget target;
		private readonly StateValue enabledState;
		private readonly StateValue disabledState;
		private readonly bool canEnable;
		private readonly bool canDisable;

		/// <summary>
		/// A null state is one the binding cannot switch to.
		/// </summary>
		public ToggleBinding (StateTarget target, StateValue enabledState, StateValue disabledState)
		{
			this.target = target;
			this.enabledState = enabledState;
			this.disabledState = disabledState;
			canEnable = enabledState != null;
			canDisable = disabledState != null;
		}
	}
}
