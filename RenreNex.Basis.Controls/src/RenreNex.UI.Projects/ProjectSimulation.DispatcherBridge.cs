/*
 * Runs actions on the Avalonia UI thread by posting them to its dispatcher.
 */
using Commands;

namespace RenreNex.UI.Projects
{
	public partial class ProjectSimulation
	{
		private class DispatcherBridge : ModelOptions
		{
			public override void SendTo (System.Action action)
			{
				// Post queues the action and returns without waiting for it to run; the priority
				// passed is the default DispatcherPriority value.
				Avalonia.Threading.Dispatcher.UIThread.Post (
					action, default(Avalonia.Threading.DispatcherPriority));
			}

			public override bool CheckAccess
			{
				get
				{	return !Avalonia.Threading.Dispatcher.UIThread.CheckAccess();
				}
			}
		}
	}
}
