namespace Bindings
{
	/// <summary>
	/// The kind of a plot: a plain data plot, or one of the chart and table kinds that the plot
	/// type converter names.
	/// </summary>
	public enum Units
	{
		DataPlot,
		DeviationChart,
		TimeSeries,
		XyChart,
		Table,
		LastValueTable,
		LastValueHistogram,
		LastValueStatistics,
		LastValues,
		ExtremumChart
	}
}
