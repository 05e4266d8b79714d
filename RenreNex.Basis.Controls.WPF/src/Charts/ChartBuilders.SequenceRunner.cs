/*
 * Runs two Unit Eventive steps in order at the same Point and returns the second step's result.
 * PlotModelAssembler uses it to add series before storing the model.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class SequenceRunner : FSharpFunc<Point, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<Unit> First;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Eventive<Unit> Second;

            [DebuggerNonUserCode]
            internal SequenceRunner(Eventive<Unit> first, Eventive<Unit> second)
            {
                First = first;
                Second = second;
            }

            public override Unit Invoke(Point point)
            {
                // The first step's Unit result is discarded; only its effects matter, and they
                // complete before the second step starts.
                First.Invoke.Invoke(point);
                return Second.Invoke.Invoke(point);
            }
        }
    }
}
