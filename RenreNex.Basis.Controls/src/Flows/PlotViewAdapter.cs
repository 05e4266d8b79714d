using Bindings;
using Factories;

namespace Flows
{
	/// <summary>
	/// Observes the plot member changes for the view.
	/// </summary>
	public class PlotViewAdapter: LayerObserver
	{
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public PlotViewAdapter(Plot plot)
			: base(plot)
		{
		}

		/// <summary>
		/// Called before a plot member changes.
		/// </summary>
		public void NotifyLayerChanging(
			Stage member)
		{
		}

		/// <summary>
		/// Called after a plot member has changed.
		/// </summary>
		public void NotifyLayerChanged(
			Stage member)
		{
		}
	}
}
