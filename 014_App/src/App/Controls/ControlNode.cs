namespace App.Controls
{
	/// <summary>
	/// Control whose loaded state follows its target's active state.
	/// </summary>
	public abstract class ControlNode : ReadOnlyLinkBase
	{
		public override bool IsLoaded()
		{
			return target.GetState().IsActive();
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
