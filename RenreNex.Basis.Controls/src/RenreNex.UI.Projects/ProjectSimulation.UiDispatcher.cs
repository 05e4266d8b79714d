namespace RenreNex.UI.Projects {

public partial class ProjectSimulation {

		/// <summary>
		/// Represents a special scheduler for events that allows interacting with the UI components directly.
		/// </summary>
		/// 
		private class UiDispatcher: global::App.Scheduling.EventScheduler {

			/// <summary>
			/// Always queues the action on the Avalonia UI thread at default priority, so it runs
			/// later and never inside this call.
			/// </summary>
			public override void Post(global::System.Action action) {
				global::Avalonia.Threading.Dispatcher.UIThread.Post(action, default(global::Avalonia.Threading.DispatcherPriority));
			}

			/// <summary>
			/// True when the caller is not on the UI thread.
			/// </summary>
			public override bool IsOffUiThread() {
				return !global::Avalonia.Threading.Dispatcher.UIThread.CheckAccess();
			}

		}

}

}
