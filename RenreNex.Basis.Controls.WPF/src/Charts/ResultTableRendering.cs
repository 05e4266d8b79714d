/*
 * Turns a results table's recorded name and value rows into WPF content in the view's panel. The
 * handler from CreateStopTimeHandler works on runValues, a map from zero-based run index to a cell
 * holding that run's rows. RenderSingleRun then shows run 0 as one bare table, while RenderRuns
 * shows each run under its own heading. AddTable is the shared step that builds one two-column
 * grid for either path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace Charts
{
    /// <summary>
    /// The results table's recording at the stop time and its tables in the panel.
    /// </summary>
    internal static class ResultTableRendering
    {
        /// <summary>
        /// The handler of the stop time signal: it records the values into the run's cell.
        /// </summary>
        internal static FSharpFunc<T, Eventive<Unit>> CreateStopTimeHandler<T>(FSharpMap<int, FSharpRef<FSharpList<Tuple<string, string>>>> runValues, ResultValue<string>[] values)
        {
            return new ResultTableFunctions.StopTimeHandler<T>(runValues, values);
        }

        /// <summary>
        /// Adds a two-column table of the names and values of one run.
        /// </summary>
        internal static void AddTable(ResultTableView view, FSharpList<Tuple<string, string>> rows)
        {
            // Both columns size to their content, so a long name widens the whole first column.
            // Each pair gets its own Auto row; an empty list still adds an empty grid to the
            // panel.
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            int row = 0;
            foreach (Tuple<string, string> pair in rows)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                TextBlock name = new TextBlock { Text = pair.Item1, Margin = new Thickness(10.0, 2.0, 10.0, 2.0) };
                TextBlock value = new TextBlock { Text = pair.Item2, Margin = new Thickness(10.0, 2.0, 10.0, 2.0) };
                Grid.SetRow(name, row);
                Grid.SetRow(value, row);
                // The name stays in column 0 by default; only the value has to be moved to column
                // 1.
                Grid.SetColumn(value, 1);
                grid.Children.Add(name);
                grid.Children.Add(value);
                row++;
            }
            grid.HorizontalAlignment = HorizontalAlignment.Left;
            view.Panel.Children.Add(grid);
        }

        internal static void RenderSingleRun(ResultTableView view, FSharpMap<int, FSharpRef<FSharpList<Tuple<string, string>>>> runValues, Unit u)
        {
            // Reads only key 0; the map indexer throws if that run has no cell.
            AddTable(view, runValues[0].contents);
        }

        internal static void RenderRuns(ResultTableView view, ExperimentFormatInfo info, int runCount, FSharpMap<int, FSharpRef<FSharpList<Tuple<string, string>>>> runValues, Unit u)
        {
            ResultTableView owner = LanguagePrimitives.IntrinsicFunctions.CheckThis(view.Self.contents);
            // Headings count runs from 1 while the map is keyed from 0, hence runIndex - 1 below.
            // With the format "Run $RUN_INDEX of $RUN_COUNT", the second of three runs reads "Run
            // 2 of 3".
            for (int runIndex = 1; runIndex <= runCount; runIndex++)
            {
                TextBlock heading = new TextBlock();
                heading.FontWeight = FontWeights.Medium;
                heading.Text = owner.RunTitleFormat()
                    .Replace("$RUN_INDEX", Convert.ToString(runIndex, info))
                    .Replace("$RUN_COUNT", Convert.ToString(runCount, info));
                heading.HorizontalAlignment = HorizontalAlignment.Center;
                heading.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                view.Panel.Children.Add(heading);
                AddTable(view, runValues[runIndex - 1].contents);
            }
        }
    }
}
