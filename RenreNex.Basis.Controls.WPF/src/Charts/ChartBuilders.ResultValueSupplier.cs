/*
 * For a fixed host and result value, produces a new Eventive that reads the value through
 * ResultValueReader. SignalHistoryMapper hands it to SignalModule.MapC.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;
    using System.Diagnostics;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class ResultValueSupplier : FSharpFunc<Unit, Eventive<double>>
        {
            public ReportHost Host;
            public ResultValue<double> Value;

            [DebuggerNonUserCode]
            internal ResultValueSupplier(ReportHost host, ResultValue<double> value)
            {
                Host = host;
                Value = value;
            }

            /// <summary>
            /// The Unit argument carries no data; each call returns a new Eventive wrapping a new
            /// reader.
            /// </summary>
            public override Eventive<double> Invoke(Unit unit)
            {
                return new Eventive<double>(new ResultValueReader(Host, Value));
            }
        }
    }
}
