using System;

namespace Domain
{
	/// <summary>
	/// A reservoir of the model and the plot series that shows it.
	/// </summary>
	public class Reservoir
	{
		private IPlotSeries plotSeries;

		public event EventHandler PlotSeriesChanged;

		public IPlotSeries PlotSeries
		{
			get { return plotSeries; }
			set
			{
				if (plotSeries != value)
				{
					plotSeries = value;
					if (PlotSeriesChanged != null)
					{
						PlotSeriesChanged(this, EventArgs.Empty);
					}
				}
			}
		}
	}

	/// <summary>
	/// The style of an item of a plot.
	/// </summary>
	public class ItemStyle
	{
	}

	/// <summary>
	/// An element that carries text: its events by key.
	/// </summary>
	public interface TextStyle
	{
		System.Collections.IDictionary Events();
	}
}
