/*
 * Turns one (result value, signal history) pair and its position in the list into an Eventive that
 * builds a LineSeries. LineSeriesBuilder passes it to ListModule.MapIndexed over the zipped values
 * and histories.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class IndexedSeriesMapper : OptimizedClosures.FSharpFunc<int, Tuple<ResultValue<double>, SignalHistory<double>>, Eventive<LineSeries>>
        {
            public ReportHost Host;
            public Microsoft.FSharp.Collections.FSharpList<Simulation.Qualeto.Results.ResultValue<double>> Values;

            [DebuggerNonUserCode]
            internal IndexedSeriesMapper(ReportHost host, Microsoft.FSharp.Collections.FSharpList<Simulation.Qualeto.Results.ResultValue<double>> values)
            {
                Host = host;
                Values = values;
            }

            /// <summary>
            /// As an optimized two-argument closure it takes both arguments in one call. The index
            /// is the pair's zero-based position and later picks the palette colour.
            /// </summary>
            public override Eventive<LineSeries> Invoke(int index, Tuple<ResultValue<double>, SignalHistory<double>> pair)
            {
                ResultValue<double> value = pair.Item1;
                SignalHistory<double> history = pair.Item2;
                return new Eventive<LineSeries>(new LineSeriesFactory(Host, Values, index, value, history));
            }
        }
    }
}
