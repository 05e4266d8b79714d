/*
 * Builds a plain-text table of result values for each run and shows it once the experiment ends.
 * The computation Simulate returns, when invoked at a point, writes a header of the X axis title
 * and result names into that run's StringBuilder, then subscribes to the integration-time signal
 * and appends a row of time and values whenever the stop signal holds. EndRendering posts Render
 * to the panel's dispatcher, which rebuilds the panel from the finished builders. The builders in
 * texts are the state the two phases share.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;
using Point = Simulation.Qualeto.Point;

namespace Charts
{
    /// <summary>
    /// Writes, for each run, a line of the values at every integration time while the stop
    /// signal holds, and shows each run's text in a read-only box of the report's panel.
    /// </summary>
    internal sealed class RunReportRenderer : IExperimentRenderer
    {
        private readonly RunReportProvider provider;
        private readonly ExperimentFormatInfo formatInfo;
        private readonly int runCount;
        /// <summary>
        /// One builder a run, keyed by run index; Render reads keys 0 to runCount - 1.
        /// </summary>
        private readonly FSharpMap<int, StringBuilder> texts;

        internal RunReportRenderer(RunReportProvider provider, ExperimentFormatInfo formatInfo, int runCount, FSharpMap<int, StringBuilder> texts)
        {
            this.provider = provider;
            this.formatInfo = formatInfo;
            this.runCount = runCount;
            this.texts = texts;
        }

        void IExperimentRenderer.BeginRendering()
        {
        }

        /// <summary>
        /// The column separator: a semicolon where the decimal separator is a comma.
        /// </summary>
        private string Separator()
        {
            // Falls back to a comma when the format provider supplies no NumberFormatInfo. With a
            // comma decimal separator, a row such as 1,5;2,25 keeps its columns apart, where a
            // comma separator would not.
            NumberFormatInfo number = formatInfo.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
            return number != null && number.NumberDecimalSeparator == "," ? ";" : ",";
        }

        Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signals, ResultSet results)
        {
            return new Eventive<IDisposable>(FuncConvert.FromFunc<Point, IDisposable>(point =>
            {
                // Selection happens per run: the primary transform first, then the secondary one
                // on its output.
                ResultSet selected = provider.SecondaryTransform.Invoke(provider.PrimaryTransform.Invoke(results));
                ResultValue<string>[] values = SeqModule.ToArray(ResultSetModule.FormatStringValues(formatInfo, selected));
                int runIndex = ParameterModule.RunIndex.Invoke.Invoke(point.Run);
                // The indexer throws if the run index has no builder in the map.
                StringBuilder text = texts[runIndex];
                // The header line written next is the X title, then each result name after a
                // separator, for example "t;A;B" with two results.
                string separator = Separator();
                text.Append(provider.XAxisTitle);
                foreach (ResultValue<string> value in values)
                {
                    text.Append(separator).Append(value.Name);
                }
                text.Append('\n');
                // Rows are written from the same values array as the header, so each column stays
                // under its name.
                FSharpFunc<double, Eventive<Unit>> handler = FuncConvert.FromFunc<double, Eventive<Unit>>(t =>
                    new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
                    {
                        // Times where the stop signal is false are skipped, not written as blank
                        // rows.
                        if (provider.StopSignal.Invoke.Invoke(p))
                        {
                            text.Append(Convert.ToString(t, formatInfo));
                            foreach (ResultValue<string> value in values)
                            {
                                text.Append(separator).Append(value.Data.Invoke.Invoke(p));
                            }
                            text.Append('\n');
                        }
                        // An F# unit result is represented by null.
                        return null;
                    })));
                // Subscribing happens at the given point; the returned disposable lets the caller
                // end the subscription.
                return signals.SignalInIntegTimes.Subscribe(handler).Invoke.Invoke(point);
            }));
        }

        void IExperimentRenderer.EndRendering()
        {
            // BeginInvoke queues Render on the panel's UI thread and returns at once, so the panel
            // is only touched from that thread.
            provider.plotPanel.Dispatcher.BeginInvoke(new Action(Render));
        }

        private void Render()
        {
            Panel panel = provider.plotPanel;
            // Any earlier report in the panel is removed first, so calling Render again does not
            // duplicate content.
            panel.Children.Clear();
            TextBlock title = new TextBlock();
            title.FontWeight = FontWeights.Bold;
            title.Text = provider.Title;
            title.HorizontalAlignment = HorizontalAlignment.Center;
            title.Margin = new Thickness(0.0, 20.0, 0.0, 10.0);
            panel.Children.Add(title);
            if (!string.IsNullOrEmpty(provider.Legend))
            {
                TextBlock legend = new TextBlock();
                legend.Text = provider.Legend;
                legend.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                panel.Children.Add(legend);
            }
            for (int i = 0; i < runCount; i++)
            {
                // With one run no caption is added; with three, the captions end in 1, 2 and 3
                // after the Y axis title.
                if (runCount > 1)
                {
                    TextBlock caption = new TextBlock();
                    caption.FontWeight = FontWeights.Medium;
                    caption.Text = provider.YAxisTitle + " " + Convert.ToString(i + 1, formatInfo);
                    caption.HorizontalAlignment = HorizontalAlignment.Center;
                    caption.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                    panel.Children.Add(caption);
                }
                TextBox box = new TextBox();
                box.IsReadOnly = true;
                box.Width = provider.Width;
                box.Height = provider.Height;
                // The box shows the builder's text as it is at the moment Render runs.
                box.Text = texts[i].ToString();
                box.HorizontalAlignment = HorizontalAlignment.Left;
                box.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
                panel.Children.Add(box);
            }
            if (!string.IsNullOrEmpty(provider.Footer))
            {
                TextBlock footer = new TextBlock();
                footer.Text = provider.Footer;
                footer.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                panel.Children.Add(footer);
            }
        }
    }
}
