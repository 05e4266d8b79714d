using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using OxyPlot;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace Charts
{
	/// <summary>
	/// Settings of a time series chart for an experiment: one image a run, with a line for every
	/// numeric result over the modelling time.
	/// </summary>
	[Serializable]
	public class ChartHostView : IExperimentProvider<ExperimentWriter>
	{
		private readonly Panel panel;
		private readonly string displayTitle;
		private readonly string caption;
		private readonly string title;
		private readonly int plotWidth;
		private readonly int plotHeight;
		private readonly OxyColor[] palette;
		private readonly FSharpFunc<ResultSet, ResultSet> transform;
		private readonly FSharpFunc<ResultSet, ResultSet> postTransform;
		private readonly Eventive<bool> condition;

		/// <summary>
		/// A time series chart drawn into the given panel.
		/// </summary>
		public ChartHostView(Panel panel)
		{
			this.panel = panel;
			this.displayTitle = "Time Series";
			this.caption = "";
			this.title = "$TITLE / Run $RUN_INDEX of $RUN_COUNT";
			this.plotWidth = 640;
			this.plotHeight = 400;
			this.palette = System.Linq.Enumerable.ToArray(new PlotModel().DefaultColors);
			this.transform = ChartHelpers.IdentityResultSet.Instance;
			this.postTransform = ChartHelpers.PassThroughResultSet.Instance;
			this.condition = new Eventive<bool>(ChartHelpers.AlwaysTruePredicate.Instance);
		}

		/// <summary>
		/// The panel the chart is shown in.
		/// </summary>
		public Panel Panel
		{
			get
			{
				return panel;
			}
		}

		/// <summary>
		/// The title of the chart.
		/// </summary>
		public string DisplayTitle()
		{
			return displayTitle;
		}

		/// <summary>
		/// The text under the title; empty for none.
		/// </summary>
		public string Caption()
		{
			return caption;
		}

		/// <summary>
		/// The heading of a run's image; $TITLE, $RUN_INDEX and $RUN_COUNT are replaced.
		/// </summary>
		public string Title()
		{
			return title;
		}

		public int PlotWidth()
		{
			return plotWidth;
		}

		public int PlotHeight()
		{
			return plotHeight;
		}

		public OxyColor[] Palette()
		{
			return palette;
		}

		public FSharpFunc<ResultSet, ResultSet> Transform()
		{
			return transform;
		}

		public FSharpFunc<ResultSet, ResultSet> PostTransform()
		{
			return postTransform;
		}

		/// <summary>
		/// While false, the values are recorded as NaN and leave gaps in the lines.
		/// </summary>
		public Eventive<bool> Condition()
		{
			return condition;
		}

		IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
		{
			Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
			int runCount = experiment.RunCount;
			List<Tuple<int, FSharpRef<FSharpOption<Bitmap>>>> slots = new List<Tuple<int, FSharpRef<FSharpOption<Bitmap>>>>();
			for (int i = 0; i < runCount; i++)
				slots.Add(Tuple.Create(i, new FSharpRef<FSharpOption<Bitmap>>(null)));
			ChartHelpers.ChartExperimentRenderer renderer = new ChartHelpers.ChartExperimentRenderer();
			renderer.Owner = this;
			renderer.FormatInfo = experiment.FormatInfo;
			renderer.RunCount = runCount;
			renderer.BitmapsByRun = MapModule.OfSeq(slots);
			return renderer;
		}
	}
}
