// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Blocks;

namespace Simulation.Qualeto
{
    /// <summary>The signals that each run triggers: at the start time, at each integration time and at the stop time.</summary>
    public sealed class PredefinedSignalSet
    {
        private readonly SignalSource<double> start = new SignalSource<double>();
        private readonly SignalSource<double> integ = new SignalSource<double>();
        private readonly SignalSource<double> stop = new SignalSource<double>();

        internal PredefinedSignalSet()
        {
        }

        public Signal<double> SignalInStartTime => start.Publish;

        public Signal<double> SignalInIntegTimes => integ.Publish;

        public Signal<double> SignalInStopTime => stop.Publish;

        /// <summary>
        /// Enqueues the triggers of the signals at the integration time of the iteration; call it
        /// at the start time. Each, when it comes, enqueues the next, so a run holds one at a time.
        /// </summary>
        internal void Schedule(Run run, int i = 0)
        {
            int n = run.Specs.IterationCount;
            if (i < n)
            {
                Point p = run.IntegPoint(i);
                bool first = i == 0;
                bool last = i == n - 1;
                run.EventQueue.Enqueue(p.Time, FuncConvert.FromFunc<Point, Unit>(q =>
                {
                    Schedule(run, i + 1);
                    if (first)
                        start.Trigger(p.Time, p);
                    integ.Trigger(p.Time, p);
                    if (last)
                        stop.Trigger(p.Time, p);
                    return null;
                }), int.MinValue);
            }
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class PredefinedSignalSetModule
    {
        private static readonly object key = new object();

        /// <summary>The run's predefined signals, scheduled once a run.</summary>
        public static Simulation<PredefinedSignalSet> Create() =>
            new Simulation<PredefinedSignalSet>(FuncConvert.FromFunc<Run, PredefinedSignalSet>(r => r.Memo(key, () =>
            {
                PredefinedSignalSet signals = new PredefinedSignalSet();
                signals.Schedule(r);
                return signals;
            })));
    }

    /// <summary>The history of the values of a signal: the times and the values.</summary>
    public sealed class SignalHistory<T>
    {
        internal List<double> Times { get; } = new List<double>();

        internal List<T> Values { get; } = new List<T>();

        internal IDisposable Subscription { get; set; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class SignalHistoryModule
    {
        /// <summary>Starts recording the values of the signal.</summary>
        public static Eventive<SignalHistory<T>> Create<T>(Signal<T> signal) =>
            new Eventive<SignalHistory<T>>(FuncConvert.FromFunc<Point, SignalHistory<T>>(p =>
            {
                SignalHistory<T> history = new SignalHistory<T>();
                history.Subscription = signal.Subscribe((value, q) =>
                {
                    history.Times.Add(q.Time);
                    history.Values.Add(value);
                }, p);
                return history;
            }));

        /// <summary>The times and values recorded so far.</summary>
        public static Eventive<Tuple<double[], T[]>> Read<T>(SignalHistory<T> history) =>
            new Eventive<Tuple<double[], T[]>>(FuncConvert.FromFunc<Point, Tuple<double[], T[]>>(p => Tuple.Create(history.Times.ToArray(), history.Values.ToArray())));
    }
}

namespace Simulation.Qualeto.Results
{
    /// <summary>The identity of a kind of result, which its description is looked up by.</summary>
    [Serializable]
    public sealed class ResultId : IEquatable<ResultId>
    {
        public ResultId(string name, string description = null)
        {
            Name = name;
            Description = description;
        }

        internal string Name { get; }

        internal string Description { get; }

        public bool Equals(ResultId other) => other != null && Name == other.Name && Description == other.Description;

        public override bool Equals(object obj) => Equals(obj as ResultId);

        public override int GetHashCode() => HashCode.Combine(Name, Description);

        public override string ToString() => Name;
    }

    /// <summary>When the values of a result change.</summary>
    public abstract class ResultSignal
    {
        private ResultSignal()
        {
        }

        /// <summary>The values never change.</summary>
        internal static ResultSignal Empty { get; } = new EmptySignal();

        /// <summary>It is not known when the values change, so they are read at the integration times.</summary>
        internal static ResultSignal Unknown { get; } = new UnknownSignal();

        internal static ResultSignal Of(Signal<Unit> signal) => new Known(signal, false);

        internal sealed class EmptySignal : ResultSignal
        {
        }

        internal sealed class UnknownSignal : ResultSignal
        {
        }

        internal sealed class Known : ResultSignal
        {
            internal Known(Signal<Unit> signal, bool unknownToo)
            {
                Signal = signal;
                UnknownToo = unknownToo;
            }

            internal Signal<Unit> Signal { get; }

            internal bool UnknownToo { get; }
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ResultSignalModule
    {
        public static ResultSignal Merge(ResultSignal x, ResultSignal y)
        {
            if (x is ResultSignal.EmptySignal)
                return y;
            if (y is ResultSignal.EmptySignal)
                return x;
            bool unknown = x is ResultSignal.UnknownSignal || y is ResultSignal.UnknownSignal ||
                (x is ResultSignal.Known kx && kx.UnknownToo) || (y is ResultSignal.Known ky && ky.UnknownToo);
            Signal<Unit> a = (x as ResultSignal.Known)?.Signal;
            Signal<Unit> b = (y as ResultSignal.Known)?.Signal;
            if (a == null && b == null)
                return ResultSignal.Unknown;
            Signal<Unit> merged = a == null ? b : b == null ? a : SignalModule.Merge(a, b);
            return new ResultSignal.Known(merged, unknown);
        }

        /// <summary>The signal to read the values by: the start and stop times always, the integration times when changes are unknown.</summary>
        public static Signal<Unit> Purify(PredefinedSignalSet signals, ResultSignal signal)
        {
            Signal<Unit> ends = SignalModule.Merge(ToUnit(signals.SignalInStartTime), ToUnit(signals.SignalInStopTime));
            switch (signal)
            {
                case ResultSignal.UnknownSignal _:
                    return ToUnit(signals.SignalInIntegTimes);
                case ResultSignal.Known known:
                    return known.UnknownToo ? SignalModule.Merge(ToUnit(signals.SignalInIntegTimes), known.Signal) : SignalModule.Merge(ends, known.Signal);
                default:
                    return ends;
            }
        }

        private static Signal<Unit> ToUnit(Signal<double> signal) => SignalModule.Map(FuncConvert.FromFunc<double, Unit>(t => null), signal);
    }

    /// <summary>A named value of a result, with the computation that reads it and when it changes.</summary>
    public sealed class ResultValue<T>
    {
        internal ResultValue(string name, ResultId id, Eventive<T> data, ResultSignal signal)
        {
            Name = name;
            Id = id;
            Data = data;
            Signal = signal;
        }

        public string Name { get; }

        public ResultId Id { get; }

        public Eventive<T> Data { get; }

        public ResultSignal Signal { get; }

    }

    /// <summary>A result by name: one value, an object of named properties, or an array of sources.</summary>
    public abstract class ResultSource
    {
        internal ResultSource(string name, ResultId id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public ResultId Id { get; }

        /// <summary>The values of the source, the nested ones included.</summary>
        internal abstract IEnumerable<ResultItem> Items { get; }
    }

    /// <summary>One value of a result, as an object, with its type.</summary>
    internal sealed class ResultItem
    {
        internal ResultItem(string name, ResultId id, Type type, Eventive<object> data, ResultSignal signal)
        {
            Name = name;
            Id = id;
            Type = type;
            Data = data;
            Signal = signal;
        }

        internal string Name { get; }

        internal ResultId Id { get; }

        internal Type Type { get; }

        internal Eventive<object> Data { get; }

        internal ResultSignal Signal { get; }

        internal static ResultItem Of<T>(string name, ResultId id, Eventive<T> data, ResultSignal signal) =>
            new ResultItem(name, id, typeof(T), EventiveModule.Map(FuncConvert.FromFunc<T, object>(x => x), data), signal);
    }

    internal sealed class ItemSource : ResultSource
    {
        private readonly ResultItem[] items;

        internal ItemSource(string name, ResultId id, params ResultItem[] items) : base(name, id)
        {
            this.items = items;
        }

        internal override IEnumerable<ResultItem> Items => items;
    }

    internal sealed class ArraySource : ResultSource
    {
        private readonly ResultSource[] sources;

        internal ArraySource(string name, ResultId id, ResultSource[] sources) : base(name, id)
        {
            this.sources = sources;
        }

        internal override IEnumerable<ResultItem> Items => sources.SelectMany(s => s.Items);
    }

    /// <summary>The results by name of the values and resources of a model: each property of a resource is one value.</summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ResultSourceModule
    {
        private static ResultItem Item<T>(string name, string property, Eventive<T> data) =>
            ResultItem.Of(name + "." + property, new ResultId(property), data, ResultSignal.Unknown);

        /// <summary>A source with no values.</summary>
        public static ResultSource Empty(string name, ResultId id) => new ItemSource(name, id);

        /// <summary>A source of the values of a computation in time.</summary>
        public static ResultSource FromDynamics<T>(string name, Dynamics<T> data, ResultId id) =>
            new ItemSource(name, id, ResultItem.Of(name, id, new Eventive<T>(data.Invoke), ResultSignal.Unknown));

        /// <summary>A source of the values of a reference, which signals its changes.</summary>
        public static ResultSource FromRef<T>(string name, Ref<T> r, ResultId id) =>
            new ItemSource(name, id, ResultItem.Of(name, id, RefModule.Read(r),
                ResultSignal.Of(SignalModule.Map(FuncConvert.FromFunc<T, Unit>(x => null), r.Changed))));

        /// <summary>A source made of the sources of an array's items.</summary>
        public static ResultSource FromArray(string name, ResultSource[] items, ResultId id) => new ArraySource(name, id, items);

        public static ResultSource FromQueue(string name, Queue queue, ResultId id) =>
            new ItemSource(name, id,
                Item(name, "queueContent", QueueModule.Content(queue)),
                Item(name, "queueContentStats", QueueModule.ContentStats(queue)),
                Item(name, "enqueueCount", QueueModule.EnqueueCount(queue)),
                Item(name, "enqueueZeroEntryCount", QueueModule.ZeroEntryEnqueueCount(queue)),
                Item(name, "queueWaitTime", QueueModule.WaitTime(queue)),
                Item(name, "queueNonZeroEntryWaitTime", QueueModule.NonZeroEntryWaitTime(queue)));

        public static ResultSource FromFacility<T>(string name, Facility<T> facility, ResultId id) =>
            new ItemSource(name, id,
                Item(name, "count", FacilityModule.Count(facility)),
                Item(name, "countStats", FacilityModule.CountStats(facility)),
                Item(name, "captureCount", FacilityModule.CaptureCount(facility)),
                Item(name, "utilisationCount", FacilityModule.UtilisationCount(facility)),
                Item(name, "utilisationCountStats", FacilityModule.UtilisationCountStats(facility)),
                Item(name, "queueCount", FacilityModule.QueueCount(facility)),
                Item(name, "queueCountStats", FacilityModule.QueueCountStats(facility)),
                Item(name, "totalWaitTime", FacilityModule.TotalWaitTime(facility)),
                Item(name, "waitTime", FacilityModule.WaitTime(facility)),
                Item(name, "totalHoldingTime", FacilityModule.TotalHoldingTime(facility)),
                Item(name, "holdingTime", FacilityModule.HoldingTime(facility)),
                Item(name, "interrupted", FacilityModule.IsInterrupted(facility)));

        public static ResultSource FromStorage(string name, Storage storage, ResultId id) =>
            new ItemSource(name, id,
                Item(name, "capacity", new Eventive<int>(FuncConvert.FromFunc<Point, int>(p => storage.Capacity))),
                Item(name, "content", StorageModule.Content(storage)),
                Item(name, "contentStats", StorageModule.ContentStats(storage)),
                Item(name, "useCount", StorageModule.UseCount(storage)),
                Item(name, "usedContent", StorageModule.UsedContent(storage)),
                Item(name, "utilisation", StorageModule.ContentUtilisation(storage)),
                Item(name, "utilisationStats", StorageModule.ContentUtilisationStats(storage)),
                Item(name, "queueCount", StorageModule.QueueCount(storage)),
                Item(name, "queueCountStats", StorageModule.QueueCountStats(storage)),
                Item(name, "totalWaitTime", StorageModule.TotalWaitTime(storage)),
                Item(name, "waitTime", StorageModule.WaitTime(storage)),
                Item(name, "averageHoldingTime", StorageModule.AverageHoldingTime(storage)));

        public static ResultSource FromLinkChain<T>(string name, LinkChain<T> chain, ResultId id) =>
            new ItemSource(name, id,
                Item(name, "queueCount", LinkChainModule.QueueCount(chain)),
                Item(name, "queueCountStats", LinkChainModule.QueueCountStats(chain)),
                Item(name, "totalWaitTime", LinkChainModule.TotalWaitTime(chain)),
                Item(name, "waitTime", LinkChainModule.WaitTime(chain)),
                Item(name, "averageResidenceTime", LinkChainModule.AverageResidenceTime(chain)));

        public static ResultSource FromTransactCounter(string name, TransactCounter counter, ResultId id) =>
            new ItemSource(name, id,
                Item(name, "totalCount", TransactCounterModule.TotalCount(counter)),
                Item(name, "count", TransactCounterModule.Count(counter)),
                Item(name, "rate", TransactCounterModule.Rate(counter)));
    }

    /// <summary>The results of a run by name.</summary>
    public sealed class ResultSet
    {
        internal ResultSet(IEnumerable<ResultSource> sources)
        {
            Sources = sources.ToArray();
        }

        internal ResultSource[] Sources { get; }

        internal IEnumerable<ResultItem> Items => Sources.SelectMany(s => s.Items);
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ResultSetModule
    {
        public static ResultSet Empty { get; } = new ResultSet(Array.Empty<ResultSource>());

        /// <summary>The values that are numbers; the statistics give their means, counts and bounds.</summary>
        public static IEnumerable<ResultValue<double>> DoubleValues(ResultSet results)
        {
            foreach (ResultItem item in results.Items)
            {
                if (item.Type == typeof(double) || item.Type == typeof(int))
                {
                    yield return new ResultValue<double>(item.Name, item.Id, EventiveModule.Map(FuncConvert.FromFunc<object, double>(Convert.ToDouble), item.Data), item.Signal);
                }
                else if (Transform.StatsExpansion.IsStats(item.Type))
                {
                    foreach (ResultValue<double> value in Transform.StatsExpansion.Expand(item))
                        yield return value;
                }
            }
        }

        /// <summary>Every value as text.</summary>
        public static IEnumerable<ResultValue<string>> FormatStringValues(Experiments.ExperimentFormatInfo formatInfo, ResultSet results) =>
            results.Items.Select(item => new ResultValue<string>(item.Name, item.Id,
                EventiveModule.Map(FuncConvert.FromFunc<object, string>(x => formatInfo.Format(x)), item.Data), item.Signal));

        /// <summary>Runs the results in a run of the specs and writes their values at each integration time.</summary>
        public static void WriteInIntegTimes(TextWriter writer, Specs specs, Simulation<ResultSet> results)
        {
            Experiments.ExperimentFormatInfo format = new Experiments.ExperimentFormatInfo();
            SimulationModule.Run(specs, new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                ResultSet set = results.Invoke.Invoke(run);
                ResultValue<string>[] values = FormatStringValues(format, set).ToArray();
                EventiveModule.EnqueueWithNextPhasedIntegTimesByPriority(int.MinValue, new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
                {
                    if (p.Phase == 0)
                        IO.ResultTextWriter.Write(writer, p, values);
                    return null;
                }))).Invoke.Invoke(run.StartPoint);
                return null;
            })));
        }
    }

    /// <summary>A proxy of a named reference of the result model: each run creates the reference anew.</summary>
    public sealed class ResultRefProxy<T>
    {
        internal ResultRefProxy(string name, T initial)
        {
            Name = name;
            Initial = initial;
        }

        internal string Name { get; }

        internal T Initial { get; }

        /// <summary>The reference of the run in progress.</summary>
        public Ref<T> Ref { get; internal set; }
    }

    /// <summary>The results of a model by name: references written while the model runs, and its resources.</summary>
    public sealed class ResultModel
    {
        private readonly List<Action<Run>> preInit = new List<Action<Run>>();
        private readonly List<Func<ResultSource>> sources = new List<Func<ResultSource>>();
        private readonly List<Simulation<Unit>> actions = new List<Simulation<Unit>>();

        private ResultRefProxy<T> CreateRef<T>(T initial, string name)
        {
            ResultRefProxy<T> proxy = new ResultRefProxy<T>(name, initial);
            preInit.Add(run => proxy.Ref = new Ref<T>(initial));
            sources.Add(() => ResultSourceModule.FromRef(name, proxy.Ref, new ResultId(name)));
            return proxy;
        }

        private Lazy<X> CreateLazy<X>(Lazy<X> value, string name, Func<string, X, ResultSource> source)
        {
            sources.Add(() => source(name, value.Value));
            return value;
        }

        public ResultRefProxy<double> CreateDoubleRefByName(double initial, string name) => CreateRef(initial, name);

        public ResultRefProxy<SamplingStats<int>> CreateIntSamplingStatsRefByName(SamplingStats<int> initial, string name) => CreateRef(initial, name);

        public ResultRefProxy<SamplingStats<double>> CreateDoubleSamplingStatsRefByName(SamplingStats<double> initial, string name) => CreateRef(initial, name);

        public ResultRefProxy<TimingStats<int>> CreateIntTimingStatsRefByName(TimingStats<int> initial, string name) => CreateRef(initial, name);

        public ResultRefProxy<TimingStats<double>> CreateDoubleTimingStatsRefByName(TimingStats<double> initial, string name) => CreateRef(initial, name);

        public Lazy<Queue> CreateQueueRefByName(Lazy<Queue> value, string name) =>
            CreateLazy(value, name, (n, x) => ResultSourceModule.FromQueue(n, x, new ResultId(n)));

        public Lazy<Facility<FSharpMap<string, object>>> CreateDictionaryFacilityRefByName(Lazy<Facility<FSharpMap<string, object>>> value, string name) =>
            CreateLazy(value, name, (n, x) => ResultSourceModule.FromFacility(n, x, new ResultId(n)));

        public Lazy<Storage> CreateStorageRefByName(Lazy<Storage> value, string name) =>
            CreateLazy(value, name, (n, x) => ResultSourceModule.FromStorage(n, x, new ResultId(n)));

        public Lazy<LinkChain<FSharpMap<string, object>>> CreateDictionaryLinkChainRefByName(Lazy<LinkChain<FSharpMap<string, object>>> value, string name) =>
            CreateLazy(value, name, (n, x) => ResultSourceModule.FromLinkChain(n, x, new ResultId(n)));

        public Lazy<TransactCounter> CreateTransactCounterRefByName(Lazy<TransactCounter> value, string name) =>
            CreateLazy(value, name, (n, x) => ResultSourceModule.FromTransactCounter(n, x, new ResultId(n)));

        public Lazy<Ref<T>> CreateReferenceComputationRefByName<T>(Lazy<Ref<T>> value, string name) =>
            CreateLazy(value, name, (n, x) => ResultSourceModule.FromRef(n, x, new ResultId(n)));

        /// <summary>Adds an action that runs in each run once the references are made.</summary>
        public void AddAction(Simulation<Unit> action) => actions.Add(action);

        /// <summary>Makes the references of the run.</summary>
        public Simulation<Unit> PreInit() =>
            new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                foreach (Action<Run> action in preInit)
                    action(run);
                return null;
            }));

        /// <summary>Runs the actions and gives the results of the run by name.</summary>
        public Simulation<ResultSet> Init() =>
            new Simulation<ResultSet>(FuncConvert.FromFunc<Run, ResultSet>(run =>
            {
                foreach (Simulation<Unit> action in actions)
                    action.Invoke.Invoke(run);
                return new ResultSet(sources.Select(f => f()).ToArray());
            }));
    }
}

namespace Simulation.Qualeto.Results.Transform
{
    /// <summary>The numbers that statistics stand for among the double values: count, mean, deviation and bounds.</summary>
    internal static class StatsExpansion
    {
        private static readonly string[] Properties = { "count", "mean", "deviation", "minimum", "maximum" };

        internal static bool IsStats(Type type) =>
            type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(SamplingStats<>) || type.GetGenericTypeDefinition() == typeof(TimingStats<>));

        internal static IEnumerable<ResultValue<double>> Expand(ResultItem item) =>
            Properties.Select(p => new ResultValue<double>(item.Name + "." + p, item.Id,
                EventiveModule.Map(FuncConvert.FromFunc<object, double>(x => Property(x, p)), item.Data), item.Signal));

        private static double Property(object stats, string property)
        {
            switch (stats)
            {
                case SamplingStats<int> s:
                    return Pick(property, s.Count, s.Mean, s.Deviation, s.Minimum, s.Maximum);
                case SamplingStats<double> s:
                    return Pick(property, s.Count, s.Mean, s.Deviation, s.Minimum, s.Maximum);
                case TimingStats<int> s:
                    return Pick(property, s.Count, s.Mean, s.Deviation, s.Minimum, s.Maximum);
                case TimingStats<double> s:
                    return Pick(property, s.Count, s.Mean, s.Deviation, s.Minimum, s.Maximum);
                default:
                    return double.NaN;
            }
        }

        private static double Pick(string property, double count, double mean, double deviation, double minimum, double maximum) =>
            property == "count" ? count : property == "mean" ? mean : property == "deviation" ? deviation : property == "minimum" ? minimum : maximum;
    }
}

namespace Simulation.Qualeto.Results.IO
{
    /// <summary>Writes the values of the results at a point as text.</summary>
    internal static class ResultTextWriter
    {
        internal static void Write(TextWriter writer, Point p, IEnumerable<ResultValue<string>> values)
        {
            writer.WriteLine("t = " + Locale.ResultCulture.Format(p.Time));
            foreach (ResultValue<string> value in values)
                writer.WriteLine("  " + value.Name + " = " + value.Data.Invoke.Invoke(p));
            writer.WriteLine();
        }
    }
}

namespace Simulation.Qualeto.Results.Locale
{
    /// <summary>The culture that results are written in when no format says otherwise.</summary>
    internal static class ResultCulture
    {
        internal static CultureInfo Default => CultureInfo.InvariantCulture;

        internal static string Format(object value) =>
            value is IFormattable formattable ? formattable.ToString(null, Default) : value?.ToString() ?? "";
    }
}
