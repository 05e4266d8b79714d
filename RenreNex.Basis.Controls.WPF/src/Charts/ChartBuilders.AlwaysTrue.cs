/*
 * A reusable function of a simulation Point that ignores its argument and returns true;
 * EventiveFilter wraps the shared Instance in an Eventive.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto;
    using System;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class AlwaysTrue : FSharpFunc<Point, bool>
        {
            internal AlwaysTrue()
            {
            }

            public override bool Invoke(Point point)
            {
                return true;
            }

            internal static readonly AlwaysTrue Instance = new AlwaysTrue();
        }
    }
}
