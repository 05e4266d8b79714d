/*
 * Connects the chart builders to the experiment rendering protocol. Each simulation run gets a
 * RenderSimulation step that fills its plot slot, and when rendering ends the header job is queued
 * asynchronously on the WPF panel's dispatcher.
 */
namespace Charts
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using OxyPlot;
    using OxyPlot.Legends;
    using OxyPlot.Series;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Experiments;
    using Simulation.Qualeto.Results;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class ExperimentChartRenderer : IExperimentRenderer
        {
            public ReportHost Host;
            public ExperimentFormatInfo FormatInfo;
            public int Mode;
            /// <summary>
            /// Shared with every RenderSimulation and with the ChartRenderJob. Each run index maps
            /// to a ref cell that PlotModelAssigner later sets to Some model.
            /// </summary>
            public FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> Plots;

            void IExperimentRenderer.BeginRendering()
            {
            }

            Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signals, ResultSet results)
            {
                return new Eventive<IDisposable>(new RenderSimulation(Host, Plots, signals, results));
            }

            void IExperimentRenderer.EndRendering()
            {
                DispatcherOperation operation = Host.panel.Dispatcher.BeginInvoke(new Action(new ChartRenderJob(Host, FormatInfo, Mode, Plots).RenderHeader));
            }
        }
    }
}
