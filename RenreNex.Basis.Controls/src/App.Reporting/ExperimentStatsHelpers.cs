/*
 * Wraps the pieces needed for experiment statistics updates into Eventive actions or an F#
 * function factory, passing along the shared stats reference, lock object and arm sources, and
 * reads a result's description from the format info.
 */
using Microsoft.FSharp.Core;

using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace App.Reporting
{
    internal static class ExperimentStatsHelpers
    {
        internal static Eventive<Unit> BuildStatsUpdate(FSharpRef<SamplingStats<double>[]> stats, object lockobj, Eventive<FSharpChoice<double, SamplingStats<double>>>[] arm, int i)
        {
            // The arm is picked by index up front, so an out-of-range i throws here rather than
            // when the action runs.
            Eventive<FSharpChoice<double, SamplingStats<double>>> source = arm[i];

            return new Eventive<Unit>(new StatsUpdateClosure(stats, lockobj, i, source));
        }

        internal static FSharpFunc<T, Eventive<Unit>> BuildStatsUpdateFunc<T>(FSharpRef<SamplingStats<double>[]> stats, object lockobj, Eventive<FSharpChoice<double, SamplingStats<double>>>[] arm)
        {
            return new StatsUpdateFactory<T>(stats, lockobj, arm);
        }

        internal static string GetResultDescription(ExperimentFormatInfo formatInfo, ResultId id)
        {
            FSharpOption<string> optDesc = formatInfo.ResultFormatInfo.GetDescription(id);

            // An F# None option is a null reference in C#, so a missing description gives an empty
            // string instead of throwing.
            if (optDesc is null)
            {
                return "";
            }
            else
            {
                return optDesc.Value;
            }
        }

    }
}
