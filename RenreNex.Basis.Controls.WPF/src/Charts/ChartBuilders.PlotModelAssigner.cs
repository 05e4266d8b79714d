/*
 * Publishes a finished PlotModel by writing it into a shared ref cell at a Point, then runs the
 * no-op Zero step and returns its Unit.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using System;
    using System.Diagnostics;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class PlotModelAssigner : FSharpFunc<Point, Unit>
        {
            public FSharpRef<FSharpOption<PlotModel>> Plot;
            public PlotModel Model;

            [DebuggerNonUserCode]
            internal PlotModelAssigner(FSharpRef<FSharpOption<PlotModel>> plot, PlotModel model)
            {
                Plot = plot;
                Model = model;
            }

            public override Unit Invoke(Point point)
            {
                // Any earlier model in the slot is overwritten. The ref cell is shared through the
                // Plots map, so every holder of the map sees the new model.
                Plot.contents = FSharpOption<PlotModel>.Some(Model);
                Eventive<Unit> eventive = EventiveWorkflow.eventive.Zero();
                return eventive.Invoke.Invoke(point);
            }
        }
    }
}
