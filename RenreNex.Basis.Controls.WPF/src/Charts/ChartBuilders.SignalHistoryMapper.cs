/*
 * Maps one result value to an Eventive that creates a signal history for it. SeriesBuilder maps it
 * over every value of a run.
 */
namespace Charts
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Results;
    using System;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class SignalHistoryMapper : FSharpFunc<ResultValue<double>, Eventive<SignalHistory<double>>>
        {
            public ReportHost Host;
            public PredefinedSignalSet Signals;

            internal SignalHistoryMapper(ReportHost host, PredefinedSignalSet signals)
            {
                Host = host;
                Signals = signals;
            }

            public override Eventive<SignalHistory<double>> Invoke(ResultValue<double> value)
            {
                FSharpFunc<Unit, Eventive<double>> supplier = new ResultValueSupplier(Host, value);
                // The value's signal first goes through ResultSignalModule.Purify with the
                // predefined signals. It is then mapped with ResultValueSupplier via MapC, and the
                // resulting signal is given to SignalHistoryModule.Create.
                return SignalHistoryModule.Create<double>(SignalModule.MapC<Unit, double>(supplier, ResultSignalModule.Purify(Signals, value.Signal)));
            }
        }
    }
}
