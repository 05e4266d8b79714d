/*
 * Owns a ChangeCommand action history that keeps a reference back to the EditCommands it belongs
 * to.
 */
using Collections;

namespace App
{
	public partial class EditCommands
	{
		private readonly ChangeCommand changeCommand;

		protected partial class ChangeCommand : ActionHistory
		{
			private readonly EditCommands owner;

			public ChangeCommand (EditCommands owner)
			{
				this.owner = owner;
			}
		}
	}
}
