/*
 * Turns the array of sources into one computation that updates every item of the shared statistics
 * array, with each update built from the same reference cell and lock object; the argument of
 * Invoke is not used.
 */
using System;

using Microsoft.FSharp.Core;

using Simulation.Qualeto;

namespace App.Reporting
{
    /// <summary>
    /// Ignores its argument and gives the update of every item of the shared statistics array.
    /// </summary>
    [Serializable]
    internal sealed class StatsUpdateFactory<T> : FSharpFunc<T, Eventive<Unit>>
    {
        public FSharpRef<SamplingStats<double>[]> Stats;
        public object LockObj;
        public Eventive<FSharpChoice<double, SamplingStats<double>>>[] Arm;

        internal StatsUpdateFactory(FSharpRef<SamplingStats<double>[]> stats, object lockobj, Eventive<FSharpChoice<double, SamplingStats<double>>>[] arm)
        {
            this.Stats = stats;
            this.LockObj = lockobj;
            this.Arm = arm;
        }

        public override Eventive<Unit> Invoke(T arg)
        {
            // One update is built per source, each given its own index i; with no sources the
            // array is empty.
            Eventive<Unit>[] updates = new Eventive<Unit>[this.Arm.Length];
            for (int i = 0; i < updates.Length; i++)
            {
                updates[i] = ExperimentStatsHelpers.BuildStatsUpdate(this.Stats, this.LockObj, this.Arm, i);
            }
            // The updates are joined into one computation, and Map discards its array of Unit
            // results.
            return EventiveModule.Map(FuncConvert.FromFunc<Unit[], Unit>(xs => null), EventiveModule.OfArray(updates));
        }
    }
}
