/*
 * Builds the header of an experiment report on the host panel, then hands off to plot placement. A
 * job holds the host, format info, mode and plot map. RenderHeader clears the panel, adds a bold
 * centred title and, unless it is an empty string, a description. It then adds either the first
 * run's plot or one section per run, chosen by the mode. The plot map is passed on as the same
 * object, not rebuilt.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto.Experiments;
    using System;
    using Microsoft.FSharp.Collections;
    using OxyPlot;
    using System.Runtime.InteropServices;
    using System.Windows.Controls;

    internal static partial class ChartBuilders
    {
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ChartRenderJob
        {
            public ReportHost Host;

            public ExperimentFormatInfo FormatInfo;

            /// <summary>
            /// Selects the layout in RenderHeader: 1 means a single first-run plot, and any other
            /// value means per-run sections.
            /// </summary>
            public int Mode;

            /// <summary>
            /// Keyed by int; each entry is a mutable cell that is either empty or holds a plot
            /// model.
            /// </summary>
            public FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> Plots;

            public ChartRenderJob(ReportHost host, ExperimentFormatInfo formatInfo, int mode, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots)
            {
                this.Host = host;
                this.FormatInfo = formatInfo;
                this.Mode = mode;
                this.Plots = plots;
            }

            internal void RenderHeader()
            {
                // Clears the host panel so that content from a previous rendering is not left
                // behind.
                this.Host.panel.Children.Clear();
                TextBlock textBlock = new TextBlock();
                textBlock.FontWeight = global::System.Windows.FontWeights.Bold;
                textBlock.Text = (global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ReportHost>(this.Host.self.contents)).GetTitle();
                textBlock.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Center;
                // Thickness is left, top, right, bottom, so there are 20 units above the title and
                // 10 below.
                textBlock.Margin = new global::System.Windows.Thickness(0, 20, 0, 10);
                int num = this.Host.panel.Children.Add(textBlock);
                // This value is only tested here; the text shown is read from the host again when
                // the block is built.
                string text = (global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ReportHost>(this.Host.self.contents)).B();
                // The description is added when it is null or non-empty; only an empty string
                // skips it.
                if (text != null ? (text.Length != 0) : true)
                {
                    TextBlock textBlock2 = new TextBlock();
                    textBlock2.Text = (global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<ReportHost>(this.Host.self.contents)).B();
                    textBlock2.Margin = new global::System.Windows.Thickness(0, 10, 0, 10);
                    num = this.Host.panel.Children.Add(textBlock2);
                }
                // Mode 1 shows a single plot for the first run; any other mode adds one section
                // per run.
                if (this.Mode == 1)
                {
                    ExperimentPlotting.AddFirstRunPlot(this.Host, this.Plots, null);
                    return;
                }
                // Format info is passed only on this path; the first-run path does not take it.
                ExperimentPlotting.AddRunSections(this.Host, this.FormatInfo, this.Mode, this.Plots, null);
            }
        }
    }
}
