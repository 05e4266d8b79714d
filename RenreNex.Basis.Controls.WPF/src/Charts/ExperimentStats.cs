/*
 * Builds event actions that feed simulation samples into shared per-source arrays guarded by a
 * lock object, and turns histogram bins into OxyPlot bar series. ExperimentStats and
 * BarChartBuilder each pair a per-index updater with a generic factory that takes the whole source
 * array, so both take the same shared reference, lock object and sources. DescribeResult supplies
 * chart labels; BuildBarSeries draws one series per index across all bins.
 */
using Microsoft.FSharp.Core;
using OxyPlot;
using OxyPlot.Series;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;
using System;
using System.Collections.Generic;

namespace Charts
{
    internal static class ExperimentStats
    {
        /// <summary>
        /// Picks the source at index and wraps it, with the shared stats reference and lock, in an
        /// Eventive run by SampleStatsUpdate; index must fall within sources.
        /// </summary>
        internal static Eventive<Unit> RecordSamples(FSharpRef<SamplingStats<double>[]> stats, object sync, Eventive<FSharpChoice<double, SamplingStats<double>>>[] sources, int index)
        {
            Eventive<FSharpChoice<double, SamplingStats<double>>> source = sources[index];
            return new Eventive<Unit>(new SampleStatsUpdate(stats, sync, index, source));
        }

        internal static FSharpFunc<T, Eventive<Unit>> RecordSamplesFor<T>(FSharpRef<SamplingStats<double>[]> stats, object sync, Eventive<FSharpChoice<double, SamplingStats<double>>>[] sources)
        {
            return new SampleStatsFactory<T>(stats, sync, sources);
        }

        internal static string DescribeResult(ExperimentFormatInfo formatInfo, ResultId id)
        {
            FSharpOption<string> description = formatInfo.ResultFormatInfo.GetDescription(id);
            // A null option is None, so a result with no description yields an empty string.
            if (description != null)
            {
                return description.Value;
            }

            return "";
        }
    }

    internal static class BarChartBuilder
    {
        /// <summary>
        /// Same pattern as RecordSamples, but for plain double sources and list accumulators.
        /// </summary>
        internal static Eventive<Unit> AppendValues(FSharpRef<List<double>[]> values, object sync, Eventive<double>[] sources, int index)
        {
            Eventive<double> source = sources[index];
            return new Eventive<Unit>(new ListValueUpdate(values, sync, index, source));
        }

        internal static FSharpFunc<T, Eventive<Unit>> AppendValuesFor<T>(FSharpRef<List<double>[]> values, object sync, Eventive<double>[] sources)
        {
            return new ListValueFactory<T>(values, sync, sources);
        }

        internal static OxyColor GetPaletteColor(ColorPalette palette, int index)
        {
            OxyColor[] colors = LanguagePrimitives.IntrinsicFunctions.CheckThis<ColorPalette>(palette.cf.contents).E();
            // Wraps the index modulo the palette size, so with 5 colors index 7 gets colors[2].
            return colors[index % colors.Length];
        }

        internal static RectangleBarSeries BuildBarSeries(ColorPalette palette, FSharpRef<string[]> titles, Tuple<double, int[]>[] bins, double width, FSharpRef<int> count, int index)
        {
            string title = titles.contents[index];
            RectangleBarSeries series = new RectangleBarSeries();
            series.FillColor = GetPaletteColor(palette, index);
            // Titles are set only when there are at most 10 series, so larger charts show no
            // legend entries.
            if (titles.contents.Length <= 10)
            {
                series.Title = title;
            }

            int i = 0;
            for (; i < bins.Length; i = i + 1)
            {
                Tuple<double, int[]> bin = bins[i];
                double x = bin.Item1;
                int[] counts = bin.Item2;
                RectangleBarItem item = new RectangleBarItem();
                // Each bin is split into count equal slots centred on x; with x=10, width=2,
                // count=4, index=1 the bar spans 9.5 to 10.
                double x0 = x - width / 2d + index * width / count.contents;
                double x1 = x0 + width / count.contents;
                item.X0 = x0;
                item.X1 = x1;
                item.Y0 = 0d;
                // Height is this series' tally in the bin, so each counts array needs at least
                // index+1 entries.
                item.Y1 = counts[index];
                series.Items.Add(item);
            }

            return series;
        }
    }
}
