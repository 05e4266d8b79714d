/*
 * Adds what one source yields at a simulation point to one item of a statistics array that other
 * updates share through a reference cell and a common lock object. A single number is added as one
 * sample, and a whole SamplingStats is merged in with Append.
 */
using System;

using Microsoft.FSharp.Core;

using Simulation.Qualeto;

namespace App.Reporting
{
    /// <summary>
    /// Adds the value or the statistics of one source, as read at the current point, to its item of
    /// the shared statistics array.
    /// </summary>
    [Serializable]
    internal sealed class StatsUpdateClosure : FSharpFunc<Point, Unit>
    {
        public FSharpRef<SamplingStats<double>[]> Stats;
        public object LockObj;
        public int Index;
        public Eventive<FSharpChoice<double, SamplingStats<double>>> Source;

        internal StatsUpdateClosure(FSharpRef<SamplingStats<double>[]> stats, object lockobj, int index, Eventive<FSharpChoice<double, SamplingStats<double>>> source)
        {
            this.Stats = stats;
            this.LockObj = lockobj;
            this.Index = index;
            this.Source = source;
        }

        public override Unit Invoke(Point p)
        {
            // The source is read before the lock is taken, so only the update of the array is held
            // under it.
            FSharpChoice<double, SamplingStats<double>> x = this.Source.Invoke.Invoke(p);
            lock (this.LockObj)
            {
                // The cell is read inside the lock on each call, so the array it holds at that
                // moment is the one updated.
                SamplingStats<double>[] stats = this.Stats.contents;
                if (x is FSharpChoice<double, SamplingStats<double>>.Choice1Of2 value)
                {
                    stats[this.Index] = stats[this.Index].Add(value.Item);
                }
                else
                {
                    stats[this.Index] = stats[this.Index].Append(((FSharpChoice<double, SamplingStats<double>>.Choice2Of2)x).Item);
                }
            }
            return null;
        }
    }
}
