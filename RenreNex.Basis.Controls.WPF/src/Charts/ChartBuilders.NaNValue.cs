/*
 * A shared function of a Point that always returns double.NaN. ConditionalValue uses it as the
 * value wherever its condition is false.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto;
    using System;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class NaNValue : FSharpFunc<Point, double>
        {
            internal NaNValue()
            {
            }

            public override double Invoke(Point point)
            {
                return double.NaN;
            }

            internal static readonly NaNValue Instance = new NaNValue();
        }
    }
}
