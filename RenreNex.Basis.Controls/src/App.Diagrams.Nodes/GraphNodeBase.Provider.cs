/*
 * Turns each experiment run into lines on the graph's image. CreateRenderer makes a GraphRenderer,
 * which copies the plot, axis and size settings once. For each run, Simulate yields a RunLines
 * that, at the run's start point, opens a history for every parameter found by name among the
 * results, sampled at the integration times. Disposing the RunLines reads those histories into
 * GraphLine values and hands them to Draw. Draw adds them to the renderer's list under a lock,
 * exports every line so far to a PNG, and posts the bitmap to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Collections;
using Commands;
using Diagrams.Parameters;
using Microsoft.FSharp.Core;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace App.Diagrams.Nodes
{
	/// <summary>
	/// A graph on a page is a provider of the experiment's output: at the end of each run it draws
	/// the values its parameters took at the integration times, by their names among the run's
	/// results, as its plot and its axes set them, into the image of its shape. The lines of the
	/// runs so far stay in the image.
	/// </summary>
	public abstract partial class GraphNodeBase
	{
		/// <summary>
		/// Each call makes a fresh renderer. The run count decides whether series titles carry a
		/// run number.
		/// </summary>
		public IExperimentRenderer CreateRenderer(ExperimentContext<ExperimentWriter> context)
		{
			return new GraphRenderer(this, context.Experiment.RunCount);
		}

		/// <summary>
		/// The settings of the graph when the experiment starts, which its runs are drawn by.
		/// </summary>
		private sealed class GraphRenderer : IExperimentRenderer
		{
			private readonly GraphNodeBase node;
			private readonly int runCount;
			/// <summary>
			/// Entry i is the name of parameter i. The same index picks the y axis keyed "y"+i.
			/// </summary>
			private readonly string[] names;
			private readonly string title;
			private readonly DisplayMode plotType;
			private readonly bool showMarks;
			private readonly bool showGrid;
			/// <summary>
			/// Only every dataStep-th sample is plotted. For example, a step of 3 over 10 samples
			/// keeps indices 0, 3, 6 and 9.
			/// </summary>
			private readonly int dataStep;
			private readonly AxisRange xAxis;
			private readonly AxisRange[] yAxes;
			private readonly int width;
			private readonly int height;
			/// <summary>
			/// Holds the lines of every run so far. Draw reads and extends it only under its lock.
			/// </summary>
			private readonly List<GraphLine> lines = new List<GraphLine>();
			/// <summary>
			/// Incremented each time a Simulate result is run, not when Simulate is called, so runs
			/// are numbered 0, 1, 2 in the order they start.
			/// </summary>
			private int runs;

			public GraphRenderer(GraphNodeBase node, int runCount)
			{
				this.node = node;
				this.runCount = runCount;
				names = node.GetParameters().Cast<IBindingSource>().Select(p => Convert.ToString(p.GetName())).ToArray();
				Plot plot = node.GetPlot();
				title = plot == null ? null : plot.Title;
				plotType = plot == null ? DisplayMode.Line : plot.PlotType;
				showMarks = plot != null && plot.ShowMarks;
				showGrid = plot != null && plot.ShowGrid;
				// The fractional step is truncated and raised to at least 1 so the sampling loop
				// always advances. For example, 0.5 gives 0, which becomes 1.
				dataStep = plot == null ? 1 : Math.Max((int)plot.DataStep, 1);
				xAxis = new AxisRange(node.GetXAxis());
				yAxes = node.GetYAxes().Cast<IShapeProperties>().Select(a => new AxisRange(a)).ToArray();
				width = Math.Max((int)node.GetLength(), 1);
				// The image height is the maximum minus the position, at least one pixel. For
				// example, a position of 20 and a maximum of 220 give 200.
				height = Math.Max((int)(node.GetMaximum() - node.GetPosition()), 1);
			}

			public void BeginRendering()
			{
			}

			public Eventive<IDisposable> Simulate(PredefinedSignalSet signals, ResultSet results)
			{
				return new Eventive<IDisposable>(FuncConvert.FromFunc<Point, IDisposable>(p => new RunLines(this, runs++, signals, results, p)));
			}

			public void EndRendering()
			{
			}

			/// <summary>
			/// Adds the lines of a run and draws the graph again.
			/// </summary>
			private void Draw(IEnumerable<GraphLine> run)
			{
				byte[] png;
				lock (lines)
				{
					lines.AddRange(run);
					using (MemoryStream stream = new MemoryStream())
					{
						OxyPlot.SkiaSharp.PngExporter exporter = new OxyPlot.SkiaSharp.PngExporter();
						exporter.Width = width;
						exporter.Height = height;
						// The model is built from all lines gathered so far, so each run redraws
						// the earlier runs too.
						exporter.Export(CreateModel(), stream);
						png = stream.ToArray();
					}
				}
				// The bytes are copied out before the stream closes, and the bitmap is made on the
				// UI thread from a new stream over them.
				Dispatcher.UIThread.Post(() => node.GetShape().Source = new Bitmap(new MemoryStream(png)));
			}

			private PlotModel CreateModel()
			{
				PlotModel model = new PlotModel();
				model.Title = title;
				// Grid lines go only on the x axis and the first y axis.
				LineStyle grid = showGrid ? LineStyle.Dot : LineStyle.None;
				model.Axes.Add(xAxis.Apply(new LinearAxis { Position = AxisPosition.Bottom, MajorGridlineStyle = grid }));
				for (int i = 0; i < names.Length; i++)
				{
					// PositionTier sets each parameter's axis beside the previous one on the left.
					// Its key matches the YAxisKey set from the line's index.
					LinearAxis axis = new LinearAxis { Position = AxisPosition.Left, Key = "y" + i, PositionTier = i, MajorGridlineStyle = i == 0 ? grid : LineStyle.None };
					// Parameters beyond the stored y axes keep OxyPlot's automatic range.
					model.Axes.Add(i < yAxes.Length ? yAxes[i].Apply(axis) : axis);
				}
				foreach (GraphLine line in lines)
				{
					XYAxisSeries series = CreateSeries(line);
					// With several runs, run index 0 shows as "(1)".
					series.Title = runCount > 1 ? line.Name + " (" + (line.Run + 1) + ")" : line.Name;
					series.YAxisKey = "y" + line.Index;
					model.Series.Add(series);
				}
				return model;
			}

			private XYAxisSeries CreateSeries(GraphLine line)
			{
				List<DataPoint> points = new List<DataPoint>();
				for (int i = 0; i < line.Times.Length; i += dataStep)
				{
					points.Add(new DataPoint(line.Times[i], line.Values[i]));
				}
				MarkerType marker = showMarks ? MarkerType.Circle : MarkerType.None;
				switch (plotType)
				{
					case DisplayMode.FillUpperArea:
					case DisplayMode.FillLowerArea:
						AreaSeries area = new AreaSeries { MarkerType = marker };
						area.Points.AddRange(points);
						// The fill runs down to the lowest value or up to the highest. For
						// example, values 2, 5 and 3 give a lower baseline of 2. An empty line
						// gives 0.
						area.ConstantY2 = plotType == DisplayMode.FillLowerArea ? points.Select(q => q.Y).DefaultIfEmpty().Min() : points.Select(q => q.Y).DefaultIfEmpty().Max();
						return area;
					case DisplayMode.Points:
						LineSeries dots = new LineSeries { LineStyle = LineStyle.None, MarkerType = MarkerType.Circle };
						dots.Points.AddRange(points);
						return dots;
					case DisplayMode.Sticks:
						StemSeries sticks = new StemSeries { MarkerType = marker };
						sticks.Points.AddRange(points);
						return sticks;
					case DisplayMode.HorizStairs:
					case DisplayMode.VertStairs:
					case DisplayMode.BeforeHorizStairs:
						StairStepSeries stairs = new StairStepSeries { MarkerType = marker, VerticalStrokeThickness = plotType == DisplayMode.HorizStairs ? 0.5 : 2 };
						// Each point takes the next point's y, and the last keeps its own. For
						// example, (0,1),(1,4),(2,6) becomes (0,4),(1,6),(2,6).
						stairs.Points.AddRange(plotType == DisplayMode.BeforeHorizStairs ? points.Select((q, i) => i + 1 < points.Count ? new DataPoint(q.X, points[i + 1].Y) : q) : points);
						return stairs;
					default:
						LineSeries series = new LineSeries { MarkerType = marker };
						series.Points.AddRange(points);
						return series;
				}
			}

			/// <summary>
			/// The values of the graph's parameters in one run, from its start to its end.
			/// </summary>
			private sealed class RunLines : IDisposable
			{
				private readonly GraphRenderer renderer;
				private readonly int run;
				private readonly Point start;
				private readonly List<Tuple<int, string, SignalHistory<double>>> histories = new List<Tuple<int, string, SignalHistory<double>>>();

				public RunLines(GraphRenderer renderer, int run, PredefinedSignalSet signals, ResultSet results, Point start)
				{
					this.renderer = renderer;
					this.run = run;
					this.start = start;
					ResultValue<double>[] values = ResultSetModule.DoubleValues(results).ToArray();
					for (int i = 0; i < renderer.names.Length; i++)
					{
						// The first double result of the same name is taken. A parameter with no
						// such result gets no line, though its axis is still drawn.
						ResultValue<double> value = values.FirstOrDefault(v => v.Name == renderer.names[i]);
						if (value != null)
						{
							// The result's data is read at each integration time, whatever time
							// the mapping is given.
							Signal<double> sampled = SignalModule.MapC(FuncConvert.FromFunc<double, Eventive<double>>(t => value.Data), signals.SignalInIntegTimes);
							// The history is opened at the run's start point, so it records from
							// the start of the run.
							histories.Add(Tuple.Create(i, value.Name, SignalHistoryModule.Create(sampled).Invoke.Invoke(start)));
						}
					}
				}

				public void Dispose()
				{
					List<GraphLine> drawn = new List<GraphLine>();
					foreach (Tuple<int, string, SignalHistory<double>> history in histories)
					{
						// Reads the recorded times and values as two arrays of equal use, by
						// position.
						Tuple<double[], double[]> read = SignalHistoryModule.Read(history.Item3).Invoke.Invoke(start);
						drawn.Add(new GraphLine(run, history.Item1, history.Item2, read.Item1, read.Item2));
					}
					// The run's lines are drawn when the run's disposable is disposed.
					renderer.Draw(drawn);
				}
			}
		}

		/// <summary>
		/// The range of an axis: its own bounds when it does not scale itself.
		/// </summary>
		private sealed class AxisRange
		{
			private readonly bool autoScale;
			private readonly double minimum;
			private readonly double maximum;

			public AxisRange(IShapeProperties axis)
			{
				// IsVisible is taken as the autoscale flag. Opacity and MaxValue become the
				// bounds, which are used only when it is false.
				autoScale = axis.IsVisible;
				minimum = axis.Opacity;
				maximum = axis.MaxValue;
			}

			public LinearAxis Apply(LinearAxis axis)
			{
				if (!autoScale)
				{
					axis.Minimum = minimum;
					axis.Maximum = maximum;
				}
				return axis;
			}
		}

		/// <summary>
		/// The values a parameter took in a run.
		/// </summary>
		private sealed class GraphLine
		{
			public readonly int Run;
			/// <summary>
			/// The parameter's index, which picks the y axis the line is drawn against.
			/// </summary>
			public readonly int Index;
			public readonly string Name;
			public readonly double[] Times;
			public readonly double[] Values;

			public GraphLine(int run, int index, string name, double[] times, double[] values)
			{
				Run = run;
				Index = index;
				Name = name;
				Times = times;
				Values = values;
			}
		}
	}
}
