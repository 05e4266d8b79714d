/*
 * Renders experiment results as OxyPlot line charts inside a WPF panel. The point and series
 * helpers change the shared PlotModel objects and return an empty Eventive step, so they can be
 * chained in simulation workflows. Plot models sit in a map of references keyed by zero-based run
 * index. The layout methods wrap each present model in a fixed-size view and append it to the host
 * panel, under a centred title for each run.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using OxyPlot;
using OxyPlot.Wpf;

namespace Charts
{
   internal static class ExperimentPlotting
   {
      /// <summary>
      /// The index wraps around the palette, so with five colors index 7 gets color 2.
      /// </summary>
      internal static OxyColor GetPaletteColor(ReportHost host, int i)
      {
         var colors = LanguagePrimitives.IntrinsicFunctions.CheckThis(host.self.contents).GetColors();
         return colors[i % colors.Length];
      }

      internal static Eventive<Unit> AddDataPoint(double[] v, double[] t, OxyPlot.Series.LineSeries line, int i)
      {
         line.Points.Add(new DataPoint(t[i], v[i]));
         return EventiveWorkflow.eventive.Zero();
      }

      internal static Eventive<Unit> AddSeries(PlotModel plotModel, OxyPlot.Series.LineSeries lineSeries)
      {
         plotModel.Series.Add(lineSeries);
         return EventiveWorkflow.eventive.Zero();
      }

      /// <summary>
      /// An F# None arrives as null, so nothing is added; disabling the view keeps it from taking
      /// mouse input.
      /// </summary>
      internal static void AddPlotView(ReportHost host, FSharpOption<PlotModel> plotModel)
      {
         if (plotModel != null)
         {
            PlotModel v;
            v = plotModel.Value;
            var plotView = new PlotView();
            plotView.Model = v;
            plotView.IsEnabled = false;
            plotView.Width = LanguagePrimitives.IntrinsicFunctions.CheckThis(host.self.contents).GetPlotWidth();
            plotView.Height = LanguagePrimitives.IntrinsicFunctions.CheckThis(host.self.contents).GetPlotHeight();
            plotView.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            var index = host.panel.Children.Add(plotView);
         }
      }

      internal static void AddFirstRunPlot(ReportHost host, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plotModels, Unit u)
      {
         // The indexer throws if the map has no key 0.
         var plotModelRef = plotModels[0];
         AddPlotView(host, plotModelRef.contents);
      }

      internal static void AddRunSections(ReportHost host, ExperimentFormatInfo info, int runCount, FSharpMap<int, FSharpRef<FSharpOption<PlotModel>>> plotModels, Unit u)
      {
         // Runs are numbered from 1 for display while the map is keyed from 0, so run 2 of 3 fills
         // the placeholders with 2 and 3 and reads model key 1.
         for (var runIndex = 1; runIndex <= runCount; runIndex++)
         {
            var x = LanguagePrimitives.IntrinsicFunctions.CheckThis(host.self.contents).GetRunTitleFormat();
            var y = x.Replace("$RUN_INDEX", Convert.ToString(runIndex, info));
            var z = y.Replace("$RUN_COUNT", Convert.ToString(runCount, info));
            // The title is substituted last, so placeholder text inside the title itself is left
            // as it is.
            var z2 = z.Replace("$TITLE", LanguagePrimitives.IntrinsicFunctions.CheckThis(host.self.contents).GetTitle());
            var tb = new System.Windows.Controls.TextBlock();
            tb.FontWeight = System.Windows.FontWeights.Medium;
            tb.Text = z2;
            tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            tb.Margin = new System.Windows.Thickness(0.0, 10.0, 0.0, 10.0);
            var i = host.panel.Children.Add(tb);
            var plotModelRef = plotModels[runIndex - 1];
            AddPlotView(host, plotModelRef.contents);
         }
      }
   }
}
