/*
 * Builds a grouped histogram chart from values recorded across simulation runs. ChartRenderer is
 * the entry point: Simulate wraps each run in a RenderSimulation, which reduces the run's results
 * to double-valued signals, names the series on the first run that has values, and subscribes a
 * handler to the stop-time signal. That handler records every signal's value into a per-series
 * list when the provider's condition holds. The name array, the series lists and a lock object are
 * shared by reference between all runs and the final step; appends to the lists and their final
 * read happen under that lock. EndRendering then keeps only finite values, bins them with the
 * provider's aggregator, draws one bar series per list with OxyPlot, exports a PNG and hands it to
 * ResultPanel on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Chrome;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Platform;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.Collections;

using OxyPlot.Series;

namespace Charts
{
    internal static partial class ChartBuilders
    {
        /// <summary>
        /// Builds the action that records signal i of consolidationList into list i of listChain's
        /// array. The signal is picked now, but the array is looked up through the reference only
        /// when the action runs, so it sees an array swapped in later.
        /// </summary>
        internal static Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> CreateRecorder(Microsoft.FSharp.Core.FSharpRef<System.Collections.Generic.List<double>[]> listChain, object source, Simulation.Qualeto.Eventive<double>[] consolidationList, int i)
        {
            Simulation.Qualeto.Eventive<double> signal = consolidationList[i];
            return new Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit>(new RecordSampleClosure(listChain, source, i, signal));
        }
        
        /// <summary>
        /// Returns a function that ignores its argument and yields a fresh action recording all the
        /// given signals on each call; RenderSimulation calls it with the stop time.
        /// </summary>
        internal static FSharpFunc<T1, Simulation.Qualeto.Eventive<Unit>> CreateRecorderFactory<T1>(FSharpRef<System.Collections.Generic.List<double>[]> listChain, object source, Simulation.Qualeto.Eventive<double>[] consolidationList)
        {
            return new RecordAllFactory<T1>(listChain, source, consolidationList);
        }
        
        /// <summary>
        /// Picks a fill colour from the provider's palette and wraps around: with five colours, i =
        /// 7 gives colour 2. An empty palette makes the modulo throw.
        /// </summary>
        internal static OxyPlot.OxyColor GetPaletteColor(ChartProvider2 @this, int i)
        {
            OxyPlot.OxyColor[] array = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(@this.selfRef.contents).Palette;
            return array[i % array.Length];
        }

        /// <summary>
        /// Builds the bar series for series k, with one bar from zero to counts[k] in each bin of
        /// cases. Each bin's width is split into binCount.contents equal slots and series k takes
        /// slot k, so the series sit side by side inside every bin.
        /// </summary>
        internal static RectangleBarSeries BuildBarSeries(ChartProvider2 @this, FSharpRef<string[]> names, Tuple<double, int[]>[] cases, double width,
            FSharpRef<int> binCount, int k)
        {
            string name = names.contents[k];
            RectangleBarSeries s = new RectangleBarSeries();
            s.FillColor = GetPaletteColor(@this, k);
            // Legend titles are set only when there are ten series or fewer; with more, no series
            // has a title.
            if (names.contents.Length <= 10)
            {
                s.Title = name;
            }
            for (int i = 0; i < cases.Length; i++)
            {
                Tuple<double, int[]> x = cases[i];
                double xValue = x.Item1;
                int[] counts = x.Item2;
                RectangleBarItem item = new RectangleBarItem();
                // The bin centred at xValue spans xValue ± width/2, and slot k starts k slots from
                // its left edge. Example: xValue 4, width 2, three series and k = 1 give X0 = 4 −
                // 1 + 2/3 ≈ 3.67 and X1 ≈ 4.33.
                double xValue1 = xValue - width / 2 + k * width / binCount.contents;
                double xValue2 = xValue1 + width / binCount.contents;
                item.X0 = xValue1;
                item.X1 = xValue2;
                item.Y0 = 0;
                // Each case's count array is indexed by series, so it needs at least k + 1
                // entries.
                item.Y1 = counts[k];
                s.Items.Add(item);
            }
            return s;
        }
        /// <summary>
        /// Predicate that accepts every point; TrueEventFilter wraps it in an Eventive.
        /// </summary>
        [Serializable]
        internal sealed class AlwaysTrueFilter : FSharpFunc<Simulation.Qualeto.Point, bool>
        {
            [DebuggerNonUserCode]
            internal AlwaysTrueFilter()
            {
            }
            
            public override bool Invoke(Simulation.Qualeto.Point p)
            {
                return true;
            }
            
            internal static readonly AlwaysTrueFilter Instance = new AlwaysTrueFilter();
        }
        /// <summary>
        /// Evaluates, at the given point, an Eventive built around AlwaysTrueFilter and returns its
        /// answer; a new Eventive is created on each call.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TrueEventFilter : FSharpFunc<Simulation.Qualeto.Point, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TrueEventFilter()
            {
            }
            
            public override bool Invoke(Simulation.Qualeto.Point p)
            {
                Simulation.Qualeto.Eventive<bool> eventive = new Simulation.Qualeto.Eventive<bool>(AlwaysTrueFilter.Instance);
                return eventive.Invoke.Invoke(p);
            }
            
            internal static readonly TrueEventFilter Instance = new TrueEventFilter();
        }
        /// <summary>
        /// Turns one array of values per series into bins, each pairing a bin position with one
        /// count per series, using the library's Sturges binning. EndRendering treats each position
        /// as the centre of its bin.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SturgesHistogram : FSharpFunc<double[][], Tuple<double, int[]>[]>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SturgesHistogram()
            {
            }
            
            public override Tuple<double, int[]>[] Invoke(double[][] arr)
            {
                return Simulation.Qualeto.Experiments.HistogramModule.Create(Simulation.Qualeto.Experiments.BinningStrategyModule.Sturges, arr);
            }
            
            internal static readonly SturgesHistogram Instance = new SturgesHistogram();
        }
        /// <summary>
        /// Returns its result set unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ResultSetIdentity : FSharpFunc<Simulation.Qualeto.Results.ResultSet, Simulation.Qualeto.Results.ResultSet>
        {
            internal static readonly ResultSetIdentity Instance = new ResultSetIdentity();

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ResultSetIdentity()
            {
            }

            public override Simulation.Qualeto.Results.ResultSet Invoke(Simulation.Qualeto.Results.ResultSet set)
            {
                return set;
            }
        }
        /// <summary>
        /// Returns its result set unchanged, as a separate function type from ResultSetIdentity.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ResultSetPassThrough : FSharpFunc<Simulation.Qualeto.Results.ResultSet, Simulation.Qualeto.Results.ResultSet>
        {
            internal static readonly ResultSetPassThrough Instance = new ResultSetPassThrough();

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ResultSetPassThrough()
            {
            }

            public override Simulation.Qualeto.Results.ResultSet Invoke(Simulation.Qualeto.Results.ResultSet set)
            {
                return set;
            }
        }
        [global::System.Serializable]
        internal sealed partial class RecordSampleClosure : FSharpFunc<Simulation.Qualeto.Point, Unit>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RecordSampleClosure(FSharpRef<System.Collections.Generic.List<double>[]> listChain, object source, int i, Simulation.Qualeto.Eventive<double> signal)
            {
                this.Buffer = listChain;
                this.State = source;
                this.Index = i;
                this.Signal = signal;
            }
            
            /// <summary>
            /// Shared reference to the per-series lists; because the array inside may be replaced,
            /// it is read through the reference on each call.
            /// </summary>
            public FSharpRef<System.Collections.Generic.List<double>[]> Buffer;
            
            /// <summary>
            /// Lock object shared with the other recorders and the renderer; the append below
            /// happens under it.
            /// </summary>
            public object State;
            
            /// <summary>
            /// Position of this signal's series in the list array.
            /// </summary>
            public int Index;
            
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Eventive<double> Signal;

            /// <summary>
            /// Adds the signal's current value to the list of its series.
            /// </summary>
            public override Unit Invoke(Simulation.Qualeto.Point p)
            {
                // The signal is evaluated before the lock is taken, so only the append is
                // serialized.
                double value = this.Signal.Invoke.Invoke(p);
                lock (this.State)
                {
                    this.Buffer.contents[this.Index].Add(value);
                }
                // Unit is returned as null.
                return null;
            }
        }
        [global::System.Serializable]
        internal sealed partial class RecordAllClosure : FSharpFunc<Simulation.Qualeto.Point, Unit>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RecordAllClosure(FSharpRef<System.Collections.Generic.List<double>[]> listChain, object source, Simulation.Qualeto.Eventive<double>[] array, IEnumerable<int> indices)
            {
                this.Buffer = listChain;
                this.Source = source;
                this.Signals = array;
                this.Indices = indices;
            }
            
            public FSharpRef<System.Collections.Generic.List<double>[]> Buffer;
            
            public object Source;

            public Simulation.Qualeto.Eventive<double>[] Signals;

            /// <summary>
            /// Series indices to record, in order; RecordAllAction passes 0 through Signals.Length
            /// − 1.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerable<int> Indices;

            /// <summary>
            /// Records every signal in turn.
            /// </summary>
            public override Unit Invoke(Simulation.Qualeto.Point p)
            {
                foreach (int i in this.Indices)
                {
                    // A recorder is built for each index on each call and run at the same point,
                    // so all signals are sampled at one moment.
                    ChartBuilders.CreateRecorder(this.Buffer, this.Source, this.Signals, i).Invoke.Invoke(p);
                }
                return null;
            }
        }
        /// <summary>
        /// Records every signal at a point, building the index range and a RecordAllClosure anew on
        /// each call.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RecordAllAction : FSharpFunc<Simulation.Qualeto.Point, Unit>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RecordAllAction(FSharpRef<System.Collections.Generic.List<double>[]> listChain, object source, Simulation.Qualeto.Eventive<double>[] recordingList)
            {
                this.Buffer = listChain;
                this.Source = source;
                this.Signals = recordingList;
            }
            
            public override Unit Invoke(Simulation.Qualeto.Point p)
            {
                  // RangeInt32(0, 1, n − 1) yields 0, 1, …, n − 1 inclusive; with no signals it
                  // yields nothing and nothing is recorded.
                  IEnumerable<int> enumerable = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.Signals.Length - 1);
                  Eventive<Unit> action = new Eventive<Unit>(new RecordAllClosure(this.Buffer, this.Source, this.Signals, enumerable));
                  return action.Invoke.Invoke(p);
            }
            public FSharpRef<System.Collections.Generic.List<double>[]> Buffer;

            public object Source;

            public Simulation.Qualeto.Eventive<double>[] Signals;
        }
        /// <summary>
        /// Maps any argument to a new Eventive that records all signals; the argument itself is
        /// ignored.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RecordAllFactory<T1> : FSharpFunc<T1, Simulation.Qualeto.Eventive<Unit>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RecordAllFactory(FSharpRef<System.Collections.Generic.List<double>[]> listChain, object source, Simulation.Qualeto.Eventive<double>[] recordingList)
            {
                this.Buffer = listChain;
                this.Source = source;
                this.Signals = recordingList;
            }

            public override Eventive<Unit> Invoke(T1 i)
            {
                return new Eventive<Unit>(new RecordAllAction(this.Buffer, this.Source, this.Signals));
            }

            public FSharpRef<System.Collections.Generic.List<double>[]> Buffer;

            public object Source;

            public Simulation.Qualeto.Eventive<double>[] Signals;
        }
        /// <summary>
        /// Ignores the time argument and looks up the provider's Condition through its self
        /// reference on every call. The handler in RenderSimulation evaluates the returned Eventive
        /// to decide whether to record.
        /// </summary>
        [Serializable]
        internal sealed class ActiveCheck : FSharpFunc<double, Eventive<bool>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ActiveCheck(ChartProvider2 @this)
            {
                this.Owner = @this;
            }
            
            public override Eventive<bool> Invoke(double t)
            {
                return LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(this.Owner.selfRef.contents).Condition;
            }
            public ChartProvider2 Owner;
        }
        [Serializable]
        internal sealed partial class RenderSimulation : FSharpFunc<Simulation.Qualeto.Point, IDisposable>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RenderSimulation(ChartProvider2 @this, FSharpRef<string[]> namesChain, FSharpRef<System.Collections.Generic.List<double>[]> listChain, 
                object source, PredefinedSignalSet set, ResultSet set1)
            {
                this.Owner = @this;
                this.Names = namesChain;
                this.Buffer = listChain;
                this.Source = source;
                this.Signals = set;
                this.Results = set1;
            }

            public ChartProvider2 Owner;
            public FSharpRef<string[]> Names;
            public FSharpRef<System.Collections.Generic.List<double>[]> Buffer;
            public object Source;
            public PredefinedSignalSet Signals;
            public ResultSet Results;

            /// <summary>
            /// Starts the run: the results pass through the transform and the reducer, the first
            /// run names the series, and at the stop time each value is recorded when the
            /// condition holds.
            /// </summary>
            public override IDisposable Invoke(Simulation.Qualeto.Point p)
            {
                // The provider is read through its self reference on each run.
                ChartProvider2 provider = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(this.Owner.selfRef.contents);
                // Transform runs first, then Reducer. The double-valued results left after both
                // become this run's signals, in the order DoubleValues gives them.
                ResultSet results = provider.Reducer.Invoke(provider.Transform.Invoke(this.Results));
                ResultValue<double>[] values = SeqModule.ToArray<ResultValue<double>>(ResultSetModule.DoubleValues(results));
                Eventive<double>[] signals = new Eventive<double>[values.Length];
                for (int i = 0; i < values.Length; i++)
                    signals[i] = values[i].Data;
                // Names and lists are created once, under the shared lock, by the first run that
                // finds the names empty and has values. Later runs reuse them, so a run's signal i
                // is recorded into the list named after the first run's value i.
                lock (this.Source)
                {
                    // With no values nothing is created, and a later run may still create them.
                    if (this.Names.contents.Length == 0 && values.Length > 0)
                    {
                        string[] names = new string[values.Length];
                        System.Collections.Generic.List<double>[] lists = new System.Collections.Generic.List<double>[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            names[i] = values[i].Name;
                            lists[i] = new System.Collections.Generic.List<double>();
                        }
                        // Both are replaced through the shared references, so every recorder and
                        // the renderer see the new arrays.
                        this.Buffer.contents = lists;
                        this.Names.contents = names;
                    }
                }
                // The factory captures this run's signals, but the lists it writes to are the
                // shared ones.
                FSharpFunc<double, Eventive<Unit>> record = ChartBuilders.CreateRecorderFactory<double>(this.Buffer, this.Source, signals);
                FSharpFunc<double, Eventive<bool>> check = new ActiveCheck(this.Owner);
                // For each stop-time event at time t, the handler checks the condition at the
                // event's point and records all signals at that same point only if the condition
                // holds.
                FSharpFunc<double, Eventive<Unit>> handler = FuncConvert.FromFunc<double, Eventive<Unit>>(t =>
                    new Eventive<Unit>(FuncConvert.FromFunc<Simulation.Qualeto.Point, Unit>(q =>
                    {
                        if (check.Invoke(t).Invoke.Invoke(q))
                            record.Invoke(t).Invoke.Invoke(q);
                        return null;
                    })));
                // Subscribing is itself an Eventive run at p, and the IDisposable it yields is
                // returned as this run's result.
                return this.Signals.SignalInStopTime.Subscribe(handler).Invoke.Invoke(p);
            }
        }
        /// <summary>
        /// Accepts a value only if it is neither NaN nor positive or negative infinity;
        /// EndRendering uses it to drop such values before binning.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IsFiniteFilter : FSharpFunc<double, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IsFiniteFilter()
            {
            }
            public override bool Invoke(double value)
            {
                return !double.IsNaN(value) && !double.IsInfinity(value);
            }

            internal static readonly IsFiniteFilter Instance = new IsFiniteFilter();
        }
        /// <summary>
        /// Applies Predicate to a list lazily: the returned sequence reads the list only when
        /// enumerated, which EndRendering does while holding the lock.
        /// </summary>
        [Serializable]
        internal sealed class FilterValues : FSharpFunc<System.Collections.Generic.List<double>, System.Collections.Generic.IEnumerable<double>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FilterValues(FSharpFunc<double, bool> predicate)
            {
                this.Predicate = predicate;
            }
            
            public override IEnumerable<double> Invoke(System.Collections.Generic.List<double> seq)
                => SeqModule.Filter<double>(this.Predicate, seq);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, bool> Predicate;
        }
        /// <summary>
        /// Holds the provider and the rendered bitmap until BuildPanel runs on the UI thread.
        /// </summary>
        [Serializable]
        internal sealed class ResultPanel
        {
            public ResultPanel(ChartProvider2 x, Avalonia.Media.Imaging.Bitmap bitmap)
            {
                this.Owner = x;
                this.Image = bitmap;
            }
            
            internal void BuildPanel()
            {
                // Clearing first means each call replaces the previous chart instead of adding
                // another one below it.
                this.Owner.hostPanel.Children.Clear();
                TextBlock textBlock = new TextBlock();
                textBlock.FontWeight = FontWeight.Bold;
                textBlock.Text = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(this.Owner.selfRef.contents).Title;
                textBlock.HorizontalAlignment = HorizontalAlignment.Center;
                textBlock.Margin = new Thickness(0.0, 20.0, 0.0, 10.0);
                this.Owner.hostPanel.Children.Add(textBlock);
                // The subtitle block is added only when Subtitle is not empty, while the title
                // block is always added.
                bool flag = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(this.Owner.selfRef.contents).Subtitle != "";
                if (flag)
                {
                    TextBlock textBlock2 = new TextBlock();
                    textBlock2.Text = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(this.Owner.selfRef.contents).Subtitle;
                    textBlock2.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                    this.Owner.hostPanel.Children.Add(textBlock2);
                }
                Image image = new Image();
                image.Width = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(this.Owner.selfRef.contents).Size;
                // Width and height come from the same two provider values used for the PNG export,
                // so the bitmap is shown at the size it was drawn.
                image.Height = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(this.Owner.selfRef.contents).ComputeThreshold;
                image.Source = this.Image;
                image.HorizontalAlignment = HorizontalAlignment.Left;
                this.Owner.hostPanel.Children.Add(image);
            }
            
            public ChartProvider2 Owner;
            public Avalonia.Media.Imaging.Bitmap Image;
        }

        /// <summary>
        /// Experiment renderer that shares one name reference, one list reference and one lock
        /// object with every RenderSimulation it creates.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ChartRenderer : IExperimentRenderer
        {
            public ChartProvider2 @this;
            
            public FSharpRef<string[]> namesChain;
            
            public FSharpRef<System.Collections.Generic.List<double>[]> listChain;
            
            public object source;

            internal ChartRenderer(ChartProvider2 provider, FSharpRef<string[]> names, FSharpRef<System.Collections.Generic.List<double>[]> lists, object source)
            {
                this.@this = provider;
                this.namesChain = names;
                this.listChain = lists;
                this.source = source;
            }

            /// <summary>
            /// Nothing is prepared here, because the shared names and lists are set up by the first
            /// run that has values.
            /// </summary>
            void IExperimentRenderer.BeginRendering()
            {
            }

            /// <summary>
            /// Each run gets its own RenderSimulation around the same shared state.
            /// </summary>
            Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signalSet, ResultSet resultSet)
            {
                return new Eventive<IDisposable>(new RenderSimulation(@this, namesChain, listChain, source, signalSet, resultSet));
            }

            /// <summary>
            /// After the last run the finite values of every series are put into common bins, one
            /// bar per series in each bin, and the chart is drawn at the provider's size; the
            /// panel is rebuilt on the UI thread.
            /// </summary>
            void IExperimentRenderer.EndRendering()
            {
                ChartProvider2 provider = LanguagePrimitives.IntrinsicFunctions.CheckThis<ChartProvider2>(@this.selfRef.contents);
                double[][] data;
                // Copying under the lock gives a consistent snapshot, and ToArray forces the lazy
                // filter while the lock is still held.
                lock (source)
                {
                    FSharpFunc<System.Collections.Generic.List<double>, IEnumerable<double>> finite = new FilterValues(IsFiniteFilter.Instance);
                    // One array per series, each holding only that series' finite values.
                    data = new double[listChain.contents.Length][];
                    for (int i = 0; i < data.Length; i++)
                        data[i] = SeqModule.ToArray<double>(finite.Invoke(listChain.contents[i]));
                }
                // The aggregator returns bins, each with a position and one count per series.
                Tuple<double, int[]>[] cases = provider.Aggregator.Invoke(data);
                // Bin width is taken from the distance between the first two positions only, and
                // falls back to 1.0 with zero or one bin. Example: positions 0, 2.5 and 5 give a
                // width of 2.5.
                double width = cases.Length > 1 ? cases[1].Item1 - cases[0].Item1 : 1.0;
                // The number of slots per bin is the series count, so each series gets width
                // divided by that count in every bin.
                FSharpRef<int> binCount = new FSharpRef<int>(data.Length);
                OxyPlot.PlotModel model = new OxyPlot.PlotModel();
                model.Background = OxyPlot.OxyColors.White;
                model.Axes.Add(new OxyPlot.Axes.LinearAxis { Position = OxyPlot.Axes.AxisPosition.Bottom });
                model.Axes.Add(new OxyPlot.Axes.LinearAxis { Position = OxyPlot.Axes.AxisPosition.Left });
                // The legend sits outside the plot area, at the bottom left.
                OxyPlot.Legends.Legend legend = new OxyPlot.Legends.Legend();
                legend.LegendPosition = OxyPlot.Legends.LegendPosition.BottomLeft;
                legend.LegendPlacement = OxyPlot.Legends.LegendPlacement.Outside;
                model.Legends.Add(legend);
                // Series k uses palette colour k and name k.
                for (int k = 0; k < data.Length; k++)
                    model.Series.Add(BuildBarSeries(provider, namesChain, cases, width, binCount, k));
                OxyPlot.SkiaSharp.PngExporter exporter = new OxyPlot.SkiaSharp.PngExporter();
                exporter.Width = provider.Size;
                exporter.Height = provider.ComputeThreshold;
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                exporter.Export(model, stream);
                // The stream is rewound after export so the Bitmap reads the PNG from its start.
                stream.Seek(0L, System.IO.SeekOrigin.Begin);
                Bitmap image = new Bitmap(stream);
                // Panel controls must be built on the UI thread, so BuildPanel is queued there
                // with the bitmap; this method does not wait for it to finish.
                Dispatcher.UIThread.InvokeAsync(new Action(new ResultPanel(provider, image).BuildPanel));
            }
        }
    }
}
