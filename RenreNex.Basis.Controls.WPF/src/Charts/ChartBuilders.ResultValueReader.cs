/*
 * Reads one result value at a Point, gated by the boolean Eventive that c() on the report host
 * yields. ResultValueSupplier creates a new reader each time it is called.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;
    using static Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class ResultValueReader : FSharpFunc<Point, double>
        {
            public ReportHost Host;
            public ResultValue<double> Value;

            internal ResultValueReader(ReportHost host, ResultValue<double> value)
            {
                Host = host;
                Value = value;
            }

            public override double Invoke(Point point)
            {
                Eventive<double> eventive;
                // The condition is fetched from the host on each Invoke rather than stored.
                // ConditionalValue returns NaN wherever it is false.
                Eventive<bool> condition = CheckThis<ReportHost>(Host.self.contents).c();
                eventive = new Eventive<double>(new ConditionalValue(Value, condition));
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
