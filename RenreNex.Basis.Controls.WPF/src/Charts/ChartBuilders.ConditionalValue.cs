/*
 * Reads a result value at a Point only when a boolean Eventive holds there, and otherwise yields
 * NaN. ResultValueReader builds it with the condition taken from the report host.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;
    using System.Runtime.CompilerServices;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class ConditionalValue : FSharpFunc<Point, double>
        {
            public ResultValue<double> Value;
            public Eventive<bool> Condition;

            internal ConditionalValue(ResultValue<double> value, Eventive<bool> condition)
            {
                Value = value;
                Condition = condition;
            }

            public override double Invoke(Point point)
            {
                bool enabled = Condition.Invoke.Invoke(point);
                Eventive<double> selected;
                // A false condition swaps in NaNValue, so the point carries NaN instead of the
                // value's data.
                if (enabled) { selected = Value.Data; } else { selected = new Eventive<double>(NaNValue.Instance); }
                Eventive<double> source = selected;
                return source.Invoke.Invoke(point);
            }
        }
    }
}
