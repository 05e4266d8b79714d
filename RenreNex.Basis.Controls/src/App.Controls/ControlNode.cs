namespace App.Controls
{
	/// <summary>
	/// Control whose loaded state follows its target's active state.
	/// </summary>
	public abstract class ControlNode : ReadOnlyLinkBase
	{
		/// <summary>The activation whose state the control's loaded state follows.</summary>
		protected readonly App.TreeNodes.ItemRegistry target = new App.TreeNodes.ItemRegistry();

		protected ControlNode(global::Wrappers.IBindingSource source) : base(source)
		{
		}

		public override bool IsLoaded()
		{
			return target.IsActive();
		}

		/// <summary>The target is started with the control unless the control is suspended.</summary>
		protected virtual bool IsAutoStart()
		{
			return !IsSuspended;
		}

		protected override void RaiseStartedInternal()
		{
			// Sets the target state before the base raises the started notification.
			if (IsAutoStart())
			{
				target.Activate();
			}
			else
			{
				target.Deactivate();
			}
			base.RaiseStartedInternal();
		}
	}
}
