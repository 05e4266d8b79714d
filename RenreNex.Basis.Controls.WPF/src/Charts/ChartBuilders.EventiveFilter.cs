/*
 * A shared boolean function of a Point that builds an Eventive around AlwaysTrue.Instance and runs
 * it at the given point, so its result is always true.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto;
    using System;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class EventiveFilter : FSharpFunc<Point, bool>
        {
            internal EventiveFilter()
            {
            }

            public override bool Invoke(Point point)
            {
                Eventive<bool> eventive = new Eventive<bool>(AlwaysTrue.Instance);
                return eventive.Invoke.Invoke(point);
            }

            internal static readonly EventiveFilter Instance = new EventiveFilter();
        }
    }
}
