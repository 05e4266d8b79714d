/*
 * Turns per-series arrays of sampling statistics into OxyPlot series for a deviation chart: a line
 * through the means and a band from mean minus to mean plus three standard deviations. It also
 * wraps sampling callbacks as Eventive computations that share one statistics cell and one lock
 * object. In the statistics cell, contents[index] holds one series with one SamplingStats per time
 * point. Colors come from the view's palette and are chosen by series index. Points whose values
 * are NaN or infinite are left out of the series.
 */
using System;

namespace Charts
{
  internal static class DeviationSeriesFactory
  {
    /// <summary>
    /// Picks the source at index and packs it, with the shared statistics cell, lock object and run
    /// number, into an Eventive; an index outside sources throws IndexOutOfRangeException.
    /// </summary>
    internal static global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> CreateSampleEvent(global::Microsoft.FSharp.Core.FSharpRef<global::Simulation.Qualeto.SamplingStats<double>[][]> statistics, object syncRoot, global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] sources, int run, int index)
    {
      global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>> source = sources[index];
      return new global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>(new global::Charts.DeviationChartFunctions.SampleEventFunc(statistics, syncRoot, run, index, source));
    }

    /// <summary>
    /// The handler holds the same statistics cell and lock object, plus the whole sources array
    /// rather than a single entry.
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpFunc<T, global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit>> CreateSampleHandler<T>(global::Microsoft.FSharp.Core.FSharpRef<global::Simulation.Qualeto.SamplingStats<double>[][]> statistics, object syncRoot, global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.FSharpChoice<double, global::Simulation.Qualeto.SamplingStats<double>>>[] sources)
    {
      return new global::Charts.DeviationChartFunctions.SampleHandler<T>(statistics, syncRoot, sources);
    }

    /// <summary>
    /// Only ordinary numbers pass: 2.5 gives true, while NaN and both infinities give false.
    /// </summary>
    internal static bool IsFinite(double value)
    {
      if (!double.IsNaN(value))
      {
        return !double.IsInfinity(value);
      }
      return false;
    }

    internal static global::OxyPlot.OxyColor GetPaletteColor(global::Charts.DeviationChartView view, int index)
    {
      global::OxyPlot.OxyColor[] palette = global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::Charts.DeviationChartView>(view.Self.contents).Palette();
      // The index wraps around, so with a 10-colour palette series 12 gets colour 2; an empty
      // palette makes the modulo throw DivideByZeroException.
      return palette[index % palette.Length];
    }

    internal static global::OxyPlot.OxyColor GetFillColor(global::Charts.DeviationChartView view, int index)
    {
      global::OxyPlot.OxyColor color = GetPaletteColor(view, index);
      // Keeps the series' RGB but sets alpha to 100 of 255, about 39% opacity.
      return global::OxyPlot.OxyColor.FromArgb((byte)100, color.R, color.G, color.B);
    }

    internal static global::OxyPlot.Series.LineSeries CreateMeanSeries(global::Charts.DeviationChartView view, int count, double[] times, global::Microsoft.FSharp.Core.FSharpRef<string[]> names, global::Microsoft.FSharp.Core.FSharpRef<global::Simulation.Qualeto.SamplingStats<double>[][]> statistics, int index)
    {
      string name = names.contents[index];
      global::Simulation.Qualeto.SamplingStats<double>[] stats = statistics.contents[index];
      if ((object)stats == null)
      {
        throw new global::System.ArgumentNullException("array");
      }
      double[] means = new double[stats.Length];
      for (int i = 0; i < means.Length; i++)
      {
        means[i] = stats[i].Mean;
      }
      global::OxyPlot.Series.LineSeries series = new global::OxyPlot.Series.LineSeries();
      series.Color = GetPaletteColor(view, index);
      // Series get titles only when there are at most 10 names, so with 11 series none is titled.
      if (names.contents.Length <= 10)
      {
        series.Title = name;
      }
      // Runs to count, not to the stats length, so times and means must each hold at least count
      // entries.
      for (int i = 0; i < count; i++)
      {
        if (IsFinite(means[i]))
        {
          series.Points.Add(new global::OxyPlot.DataPoint(times[i], means[i]));
        }
      }
      return series;
    }

    internal static global::OxyPlot.Series.AreaSeries CreateRangeSeries(global::Charts.DeviationChartView view, int count, double[] times, global::Microsoft.FSharp.Core.FSharpRef<string[]> names, global::Microsoft.FSharp.Core.FSharpRef<global::Simulation.Qualeto.SamplingStats<double>[][]> statistics, int index)
    {
      global::Simulation.Qualeto.SamplingStats<double>[] lowerStats = statistics.contents[index];
      if ((object)lowerStats == null)
      {
        throw new global::System.ArgumentNullException("array");
      }
      double[] lower = new double[lowerStats.Length];
      for (int i = 0; i < lower.Length; i++)
      {
        global::Simulation.Qualeto.SamplingStats<double> stat = lowerStats[i];
        // For mean 10 and variance 4 the lower edge is 10 − 3·2 = 4; a negative variance gives NaN
        // here.
        lower[i] = stat.Mean - 3.0 * global::System.Math.Sqrt(stat.Variance);
      }
      global::Simulation.Qualeto.SamplingStats<double>[] upperStats = statistics.contents[index];
      if ((object)upperStats == null)
      {
        throw new global::System.ArgumentNullException("array");
      }
      double[] upper = new double[upperStats.Length];
      for (int i = 0; i < upper.Length; i++)
      {
        global::Simulation.Qualeto.SamplingStats<double> stat = upperStats[i];
        // With the same numbers the upper edge is 10 + 3·2 = 16.
        upper[i] = stat.Mean + 3.0 * global::System.Math.Sqrt(stat.Variance);
      }
      global::OxyPlot.Series.AreaSeries series = new global::OxyPlot.Series.AreaSeries();
      series.Color = GetFillColor(view, index);
      // Outline and fill share the same translucent colour.
      series.Fill = GetFillColor(view, index);
      for (int i = 0; i < count; i++)
      {
        // Both edges must be finite, which keeps Points and Points2 the same length and paired by
        // time.
        if (IsFinite(lower[i]) && IsFinite(upper[i]))
        {
          series.Points.Add(new global::OxyPlot.DataPoint(times[i], lower[i]));
          series.Points2.Add(new global::OxyPlot.DataPoint(times[i], upper[i]));
        }
      }
      return series;
    }
  }
}
