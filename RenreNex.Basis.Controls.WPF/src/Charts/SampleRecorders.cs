/*
 * Signal handlers that record, at each signalled point, the value of every source into per-source
 * storage shared with their creator. Two pairs work the same way: a factory, given any signal
 * argument, returns a computation that loops over all sources and runs a recording step for each
 * index. The update classes each record one index, one into a SamplingStats<double> array, the
 * other into an array of List<double>. The arrays are held in FSharpRef cells, and the update
 * classes write them only under the Sync object.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace Charts
{
    /// <summary>
    /// Adds the value of one source at the point to its statistics: a number as one sample,
    /// statistics merged in.
    /// </summary>
    [Serializable]
    internal sealed class SampleStatsUpdate : FSharpFunc<Point, Unit>
    {
        public FSharpRef<SamplingStats<double>[]> Stats;
        public object Sync;
        public int Index;
        /// <summary>
        /// Index must be below the array's length, or the write throws IndexOutOfRangeException.
        /// </summary>
        public Eventive<FSharpChoice<double, SamplingStats<double>>> Source;

        internal SampleStatsUpdate(FSharpRef<SamplingStats<double>[]> stats, object sync, int index, Eventive<FSharpChoice<double, SamplingStats<double>>> source)
        {
            Stats = stats;
            Sync = sync;
            Index = index;
            Source = source;
        }

        public override Unit Invoke(Point point)
        {
            // The source is evaluated before taking the lock, so only the array update is
            // serialized.
            FSharpChoice<double, SamplingStats<double>> value = Source.Invoke.Invoke(point);
            lock (Sync)
            {
                // The array is read from the cell inside the lock, so an array put into the cell
                // later is picked up.
                SamplingStats<double>[] stats = Stats.contents;
                // Add and Append return a value that is stored back into the slot; the lock keeps
                // two updates of one slot from losing either.
                if (value.IsChoice1Of2)
                {
                    stats[Index] = stats[Index].Add(((FSharpChoice<double, SamplingStats<double>>.Choice1Of2)value).Item);
                }
                else
                {
                    stats[Index] = stats[Index].Append(((FSharpChoice<double, SamplingStats<double>>.Choice2Of2)value).Item);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A signal handler that adds every source's value to its statistics.
    /// </summary>
    [Serializable]
    internal sealed class SampleStatsFactory<T> : FSharpFunc<T, Eventive<Unit>>
    {
        public FSharpRef<SamplingStats<double>[]> Stats;
        public object Sync;
        public Eventive<FSharpChoice<double, SamplingStats<double>>>[] Sources;

        internal SampleStatsFactory(FSharpRef<SamplingStats<double>[]> stats, object sync, Eventive<FSharpChoice<double, SamplingStats<double>>>[] sources)
        {
            Stats = stats;
            Sync = sync;
            Sources = sources;
        }

        public override Eventive<Unit> Invoke(T arg)
        {
            // The signal argument is ignored; every signal gives the same per-point recording.
            return new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(point =>
            {
                // Sources are recorded in index order; with no sources the computation does
                // nothing.
                for (int i = 0; i < Sources.Length; i++)
                {
                    // Each step is built from the shared cell, lock and source index i, then run
                    // at the same point.
                    ExperimentStats.RecordSamples(Stats, Sync, Sources, i).Invoke.Invoke(point);
                }
                return null;
            }));
        }
    }

    /// <summary>
    /// Appends the value of one source at the point to its list.
    /// </summary>
    [Serializable]
    internal sealed class ListValueUpdate : FSharpFunc<Point, Unit>
    {
        public FSharpRef<List<double>[]> Values;
        public object Sync;
        public int Index;
        public Eventive<double> Source;

        internal ListValueUpdate(FSharpRef<List<double>[]> values, object sync, int index, Eventive<double> source)
        {
            Values = values;
            Sync = sync;
            Index = index;
            Source = source;
        }

        public override Unit Invoke(Point point)
        {
            double value = Source.Invoke.Invoke(point);
            // Appends to the shared list take the Sync lock so concurrent appends cannot
            // interleave.
            lock (Sync)
            {
                Values.contents[Index].Add(value);
            }
            return null;
        }
    }

    /// <summary>
    /// A signal handler that appends every source's value to its list.
    /// </summary>
    [Serializable]
    internal sealed class ListValueFactory<T> : FSharpFunc<T, Eventive<Unit>>
    {
        public FSharpRef<List<double>[]> Values;
        public object Sync;
        public Eventive<double>[] Sources;

        internal ListValueFactory(FSharpRef<List<double>[]> values, object sync, Eventive<double>[] sources)
        {
            Values = values;
            Sync = sync;
            Sources = sources;
        }

        public override Eventive<Unit> Invoke(T arg)
        {
            return new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(point =>
            {
                // Same loop as the statistics factory, appending each source's value in index
                // order.
                for (int i = 0; i < Sources.Length; i++)
                {
                    BarChartBuilder.AppendValues(Values, Sync, Sources, i).Invoke.Invoke(point);
                }
                return null;
            }));
        }
    }
}
