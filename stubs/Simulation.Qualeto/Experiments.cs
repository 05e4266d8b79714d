// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Results;

namespace Simulation.Qualeto.Experiments
{
    /// <summary>How results are described and written as text.</summary>
    public sealed class ResultFormatInfo
    {
        internal ResultFormatInfo(CultureInfo culture)
        {
            Culture = culture;
        }

        internal CultureInfo Culture { get; }

        /// <summary>The description of the result, when there is one.</summary>
        public FSharpOption<string> GetDescription(ResultId id)
        {
            if (id == null)
                return FSharpOption<string>.None;
            return id.Description != null ? FSharpOption<string>.Some(id.Description) : FSharpOption<string>.None;
        }
    }

    /// <summary>The formats of an experiment's output.</summary>
    public sealed class ExperimentFormatInfo : IFormatProvider
    {
        public ExperimentFormatInfo() : this(Results.Locale.ResultCulture.Default)
        {
        }

        public ExperimentFormatInfo(CultureInfo culture)
        {
            ResultFormatInfo = new ResultFormatInfo(culture);
        }

        public ResultFormatInfo ResultFormatInfo { get; }

        public object GetFormat(Type formatType) => ResultFormatInfo.Culture.GetFormat(formatType);

        /// <summary>The value as text in the culture of the format.</summary>
        internal string Format(object value) =>
            value is IFormattable formattable ? formattable.ToString(null, ResultFormatInfo.Culture) : value?.ToString() ?? "";
    }

    /// <summary>The place where the providers of an experiment put their output.</summary>
    public class ExperimentWriter
    {
    }

    /// <summary>What a provider renders in each run of the experiment.</summary>
    public interface IExperimentRenderer
    {
        void BeginRendering();

        /// <summary>Starts rendering a run at its start time; the result is disposed after the run.</summary>
        Eventive<IDisposable> Simulate(PredefinedSignalSet signals, ResultSet results);

        void EndRendering();
    }

    /// <summary>The experiment a renderer is made for, and the writer it renders to.</summary>
    public sealed class ExperimentContext<T>
    {
        internal ExperimentContext(Experiment experiment)
        {
            Experiment = experiment;
        }

        public Experiment Experiment { get; }
    }

    /// <summary>A provider of output of an experiment.</summary>
    public interface IExperimentProvider<T>
    {
        IExperimentRenderer CreateRenderer(ExperimentContext<T> context);
    }

    /// <summary>An experiment: the given number of runs of a model by the specs, with output by its providers.</summary>
    public sealed class Experiment
    {
        public Specs Specs { get; set; } = new Specs(0.0, 10.0, 0.01, Method.RungeKutta4, GeneratorType.SimpleGenerator);

        public int RunCount { get; set; } = 1;

        public ExperimentFormatInfo FormatInfo { get; set; } = new ExperimentFormatInfo();

        /// <summary>
        /// Runs the model RunCount times, one run after another, on another thread. Each provider's
        /// renderer sees every run: its simulation starts at the start time of the run with the
        /// run's signals and results, and what it gives is disposed once the run is over.
        /// </summary>
        public Task RunAsync<T>(IEnumerable<IExperimentProvider<T>> providers, Simulation<ResultSet> model, CancellationToken cancellationToken = default(CancellationToken))
        {
            IExperimentRenderer[] renderers = providers.Select(p => p.CreateRenderer(new ExperimentContext<T>(this))).ToArray();
            return Task.Run(() =>
            {
                foreach (IExperimentRenderer renderer in renderers)
                    renderer.BeginRendering();
                try
                {
                    for (int i = 0; i < RunCount; i++)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        RunOne(renderers, model, i, cancellationToken);
                    }
                }
                finally
                {
                    foreach (IExperimentRenderer renderer in renderers)
                        renderer.EndRendering();
                }
            }, cancellationToken);
        }

        private void RunOne(IExperimentRenderer[] renderers, Simulation<ResultSet> model, int index, CancellationToken cancellationToken)
        {
            Run run = new Run(Specs, index, RunCount);
            ResultSet results = model.Invoke.Invoke(run);
            PredefinedSignalSet signals = new PredefinedSignalSet();
            signals.Schedule(run);
            List<IDisposable> disposables = new List<IDisposable>();
            foreach (IExperimentRenderer renderer in renderers)
                disposables.Add(renderer.Simulate(signals, results).Invoke.Invoke(run.StartPoint));
            run.EventQueue.Cancellation = cancellationToken;
            try
            {
                run.RunToStop();
            }
            finally
            {
                foreach (IDisposable d in disposables)
                    d?.Dispose();
            }
        }
    }

    /// <summary>The rules for the number of bins of a histogram.</summary>
    public sealed class BinningStrategy
    {
        internal BinningStrategy(Func<int, double, double, int> bins)
        {
            Bins = bins;
        }

        /// <summary>The number of bins for the count of values and their range.</summary>
        internal Func<int, double, double, int> Bins { get; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class BinningStrategyModule
    {
        /// <summary>Sturges' rule: 1 + log2 n bins.</summary>
        public static BinningStrategy Sturges { get; } = new BinningStrategy((n, min, max) => (int)Math.Ceiling(Math.Log(Math.Max(n, 1), 2) + 1));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class HistogramModule
    {
        /// <summary>
        /// Puts the values of each series into common bins: for each bin its centre and the count
        /// of each series' values in it.
        /// </summary>
        public static Tuple<double, int[]>[] Create(BinningStrategy strategy, double[][] series)
        {
            double[] all = series.SelectMany(s => s).Where(x => !double.IsNaN(x)).ToArray();
            if (all.Length == 0)
                return Array.Empty<Tuple<double, int[]>>();
            double min = all.Min();
            double max = all.Max();
            int bins = Math.Max(1, strategy.Bins(all.Length, min, max));
            double width = max > min ? (max - min) / bins : 1.0;
            Tuple<double, int[]>[] result = new Tuple<double, int[]>[bins];
            for (int b = 0; b < bins; b++)
                result[b] = Tuple.Create(min + (b + 0.5) * width, new int[series.Length]);
            for (int s = 0; s < series.Length; s++)
            {
                foreach (double x in series[s])
                {
                    if (double.IsNaN(x))
                        continue;
                    int b = Math.Min(bins - 1, (int)Math.Floor((x - min) / width));
                    result[b].Item2[s]++;
                }
            }
            return result;
        }
    }
}
