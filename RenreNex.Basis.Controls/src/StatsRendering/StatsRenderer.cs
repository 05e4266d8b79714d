using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Point = Simulation.Qualeto.Point;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace StatsRendering
{
	/// <summary>
	/// Renders the statistics of the last values of every run: each run adds the values it has at
	/// its stop time, and the view lists the statistics of every variable after the last run.
	/// </summary>
	internal sealed class StatsRenderer : IExperimentRenderer
	{
		private readonly Charts.StatsProvider provider;
		private readonly ExperimentFormatInfo formatInfo;
		private readonly FSharpRef<string[]> names;
		private readonly FSharpRef<SamplingStats<double>[]> builders;
		private readonly object syncRoot;

		internal StatsRenderer(Charts.StatsProvider provider, ExperimentFormatInfo formatInfo, FSharpRef<string[]> names, FSharpRef<SamplingStats<double>[]> builders, object syncRoot)
		{
			this.provider = provider;
			this.formatInfo = formatInfo;
			this.names = names;
			this.builders = builders;
			this.syncRoot = syncRoot;
		}

		void IExperimentRenderer.BeginRendering()
		{
		}

		/// <summary>
		/// The results pass through the transform and the reducer; the first run names the
		/// variables, and at the stop time every value is added to its statistics.
		/// </summary>
		Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signals, ResultSet results)
		{
			return new Eventive<IDisposable>(FuncConvert.FromFunc<Point, IDisposable>(point =>
			{
				Charts.StatsProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<Charts.StatsProvider>(provider.selfRef.contents);
				ResultSet set = owner.Reducer.Invoke(owner.Transform.Invoke(results));
				ResultValue<double>[] values = System.Linq.Enumerable.ToArray(ResultSetModule.DoubleValues(set));
				lock (syncRoot)
				{
					if (names.contents.Length == 0 && values.Length > 0)
					{
						string[] valueNames = new string[values.Length];
						SamplingStats<double>[] stats = new SamplingStats<double>[values.Length];
						for (int i = 0; i < values.Length; i++)
						{
							valueNames[i] = values[i].Name;
							stats[i] = SamplingStatsModule.EmptyDoubles;
						}
						builders.contents = stats;
						names.contents = valueNames;
					}
				}
				FSharpFunc<double, Eventive<Unit>> handler = FuncConvert.FromFunc<double, Eventive<Unit>>(t =>
					new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
					{
						lock (syncRoot)
						{
							int count = Math.Min(values.Length, builders.contents.Length);
							for (int i = 0; i < count; i++)
								builders.contents[i] = builders.contents[i].Add(values[i].Data.Invoke.Invoke(p));
						}
						return null;
					})));
				return signals.SignalInStopTime.Subscribe(handler).Invoke.Invoke(point);
			}));
		}

		/// <summary>
		/// Shows the title, the subtitle when there is one, and a box of statistics for every
		/// variable; the panel is rebuilt on the UI thread.
		/// </summary>
		void IExperimentRenderer.EndRendering()
		{
			Dispatcher.UIThread.InvokeAsync(new Action(Render));
		}

		private void Render()
		{
			Charts.StatsProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<Charts.StatsProvider>(provider.selfRef.contents);
			IFormatProvider format = formatInfo;
			provider.hostPanel.Children.Clear();
			TextBlock title = new TextBlock();
			title.FontWeight = FontWeight.Bold;
			title.Text = owner.Title;
			title.HorizontalAlignment = HorizontalAlignment.Center;
			title.Margin = new Thickness(0.0, 20.0, 0.0, 10.0);
			provider.hostPanel.Children.Add(title);
			if (!string.Equals(owner.Subtitle, ""))
			{
				TextBlock subtitle = new TextBlock();
				subtitle.Text = owner.Subtitle;
				subtitle.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
				provider.hostPanel.Children.Add(subtitle);
			}
			string[] valueNames;
			SamplingStats<double>[] stats;
			lock (syncRoot)
			{
				valueNames = names.contents;
				stats = builders.contents;
			}
			for (int i = 0; i < valueNames.Length && i < stats.Length; i++)
			{
				SamplingStats<double> s = stats[i];
				TextBlock caption = new TextBlock();
				caption.FontWeight = FontWeight.Medium;
				caption.Text = valueNames[i];
				caption.HorizontalAlignment = HorizontalAlignment.Center;
				caption.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
				TextBox box = new TextBox();
				box.IsReadOnly = true;
				box.Width = owner.Size;
				box.Text = string.Format(format, "count = {0}\nmean = {1}\ndeviation = {2}\nminimum = {3}\nmaximum = {4}",
					s.Count, s.Mean, s.Deviation, s.Minimum, s.Maximum);
				box.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
				box.HorizontalAlignment = HorizontalAlignment.Left;
				provider.hostPanel.Children.Add(caption);
				provider.hostPanel.Children.Add(box);
			}
		}
	}
}
