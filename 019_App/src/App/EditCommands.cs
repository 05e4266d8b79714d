using Collections;

namespace App
{
	public partial class EditCommands
	{
		protected partial class ChangeCommand : ActionHistory
		{
			/// <summary>
			/// Keeps the owning command set so the change can reach it later.
			/// </summary>
			public ChangeCommand (EditCommands owner)
			{
				this.owner = owner;
			}
		}
	}
}
