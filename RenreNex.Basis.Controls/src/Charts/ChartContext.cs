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
	/// Settings of an XY chart for an experiment: one image a run, where the X series is the one
	/// result left by the X transform and every result left by the Y transform is a line.
	/// </summary>
	[Serializable]
	public class ChartContext : IExperimentProvider<ExperimentWriter>
	{
		internal FSharpRef<ChartContext> Self;
		internal Panel _bodyPanel;
		private readonly string title;
		private readonly string description;
		private readonly int imageWidth;
		private readonly int imageHeight;
		private readonly string experimentIterationName;
		private readonly OxyColor[] colors;
		private readonly FSharpFunc<ResultSet, ResultSet> transform;
		private readonly FSharpFunc<ResultSet, ResultSet> xTransform;
		private readonly FSharpFunc<ResultSet, ResultSet> yTransform;
		private readonly Eventive<bool> condition;

		/// <summary>
		/// An XY chart drawn into the given panel.
		/// </summary>
		public ChartContext(Panel panel)
		{
			this.Self = new FSharpRef<ChartContext>(null);
			this._bodyPanel = panel;
			this.title = "XY Chart";
			this.description = "";
			this.imageWidth = 640;
			this.imageHeight = 400;
			this.experimentIterationName = "$TITLE / Run $RUN_INDEX of $RUN_COUNT";
			this.colors = System.Linq.Enumerable.ToArray(new PlotModel().DefaultColors);
			this.transform = ChartBuilder.IdentityResults.Instance;
			this.xTransform = ChartBuilder.IdentityResults.Instance;
			this.yTransform = ChartBuilder.PassThroughResults.Instance;
			this.condition = new Eventive<bool>(ChartBuilder.AlwaysTrueFunc.Instance);
			this.Self.contents = this;
		}

		public string Title()
		{
			return title;
		}

		public string Description()
		{
			return description;
		}

		public int ImageWidth()
		{
			return imageWidth;
		}

		public int ImageHeight()
		{
			return imageHeight;
		}

		/// <summary>
		/// The heading of a run's image; $TITLE, $RUN_INDEX and $RUN_COUNT are replaced.
		/// </summary>
		public string ExperimentIterationName()
		{
			return experimentIterationName;
		}

		public OxyColor[] Colors()
		{
			return colors;
		}

		public FSharpFunc<ResultSet, ResultSet> Transform()
		{
			return transform;
		}

		public FSharpFunc<ResultSet, ResultSet> XTransform()
		{
			return xTransform;
		}

		public FSharpFunc<ResultSet, ResultSet> YTransform()
		{
			return yTransform;
		}

		/// <summary>
		/// While false, the points are recorded as NaN and leave gaps in the lines.
		/// </summary>
		public Eventive<bool> Condition()
		{
			return condition;
		}

		IExperimentRenderer IExperimentProvider<ExperimentWriter>.CreateRenderer(ExperimentContext<ExperimentWriter> context)
		{
			Simulation.Qualeto.Experiments.Experiment experiment = context.Experiment;
			int runCount = experiment.RunCount;
			// One empty image slot a run, keyed by the zero-based run index.
			List<Tuple<int, FSharpRef<FSharpOption<Bitmap>>>> slots = new List<Tuple<int, FSharpRef<FSharpOption<Bitmap>>>>();
			for (int i = 0; i < runCount; i++)
				slots.Add(Tuple.Create(i, new FSharpRef<FSharpOption<Bitmap>>(null)));
			ChartBuilder.ExperimentRenderer renderer = new ChartBuilder.ExperimentRenderer();
			renderer.Owner = this;
			renderer.FormatInfo = experiment.FormatInfo;
			renderer.RunCount = runCount;
			renderer.Bitmaps = MapModule.OfSeq(slots);
			return renderer;
		}
	}
}
