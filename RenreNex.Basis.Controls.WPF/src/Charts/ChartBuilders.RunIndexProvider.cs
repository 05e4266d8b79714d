/*
 * Turns the RunIndex parameter into a function of a Point. RenderSimulation can then wrap it in an
 * Eventive, and SeriesBuilder reads the current run's index from it.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class RunIndexProvider : FSharpFunc<Point, int>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Parameter<int> RunIndex;

            [DebuggerNonUserCode]
            internal RunIndexProvider(Parameter<int> runIndex)
            {
                RunIndex = runIndex;
            }

            public override int Invoke(Point point)
            {
                // The Parameter is evaluated on the point's Run, not on the point itself.
                return RunIndex.Invoke.Invoke(point.Run);
            }
        }
    }
}
