/*
 * A ChannelRunner specialization is built from ViewSettings, which are passed straight to the base
 * constructor.
 */
namespace App.Viewing {

public class ViewState: global::App.Simulation.ChannelRunner {

		public ViewState(ViewSettings settings):
			base(settings) {
		}

		public void AddViewHandler(App.Model.ViewHandler handler) {
		}

		public void RemoveViewHandler(App.Model.ViewHandler handler) {
		}

}

}
