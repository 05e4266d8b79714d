/*
 * Helpers to colour series and put chart views in the panel. The palette and plot size come from
 * the chart settings reached through the view's self-reference cell; AddFirstRunPlot shows run 0
 * alone, while AddRunSections shows a heading and a chart for each run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using OxyPlot;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using FontWeights = System.Windows.FontWeights;
using OxyPlot.Wpf;
using Simulation.Qualeto.Experiments;

namespace Charts
{
    /// <summary>
    /// The XY chart's colours and its chart views in the panel.
    /// </summary>
    internal static class SeriesColors
    {
        internal static OxyColor GetPaletteColor(ExperimentControl view, int i)
        {
            OxyColor[] colors = LanguagePrimitives.IntrinsicFunctions.CheckThis(view.Self.contents).Colors();
            // Colours repeat once the series outnumber them: with 3 colours, series 4 gets colour
            // 1. An empty palette makes the modulo throw.
            return colors[i % colors.Length];
        }

        internal static void AddPlotView(ExperimentControl view, FSharpOption<PlotModel> plotModel)
        {
            // An F# None option is null, so a run without a model adds nothing.
            if (plotModel != null)
            {
                ExperimentControl owner = LanguagePrimitives.IntrinsicFunctions.CheckThis(view.Self.contents);
                PlotView plotView = new PlotView();
                plotView.Model = plotModel.Value;
                // Disabling the view leaves the chart display-only, without mouse interaction.
                plotView.IsEnabled = false;
                plotView.Width = owner.PlotWidth();
                plotView.Height = owner.PlotHeight();
                plotView.HorizontalAlignment = HorizontalAlignment.Left;
                view.Panel.Children.Add(plotView);
            }
        }

        internal static void AddFirstRunPlot(ExperimentControl view, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots, Unit u)
        {
            // Only run 0 is shown, with no heading.
            AddPlotView(view, plots[0].contents);
        }

        internal static void AddRunSections(ExperimentControl view, ExperimentFormatInfo info, int runCount, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plots, Unit u)
        {
            ExperimentControl owner = LanguagePrimitives.IntrinsicFunctions.CheckThis(view.Self.contents);
            for (int runIndex = 1; runIndex <= runCount; runIndex++)
            {
                TextBlock heading = new TextBlock();
                heading.FontWeight = FontWeights.Medium;
                // $TITLE is replaced last. With the default format and title, the second of three
                // runs reads "XY Chart / Run 2 of 3".
                heading.Text = owner.RunTitleFormat()
                    .Replace("$RUN_INDEX", Convert.ToString(runIndex, info))
                    .Replace("$RUN_COUNT", Convert.ToString(runCount, info))
                    .Replace("$TITLE", owner.Title());
                heading.HorizontalAlignment = HorizontalAlignment.Center;
                heading.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                view.Panel.Children.Add(heading);
                // Run numbers start at 1 and the map is keyed from 0.
                AddPlotView(view, plots[runIndex - 1].contents);
            }
        }
    }
}
