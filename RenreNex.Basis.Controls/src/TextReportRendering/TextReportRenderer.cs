using System;
using System.Globalization;
using System.IO;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Point = Simulation.Qualeto.Point;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace TextReportRendering
{
	/// <summary>
	/// Renders a text report of every run: a line at each integration time while the stop
	/// condition holds, with the time and the values of the results. The reports are shown after
	/// the last run, and written to the output path when the provider names one.
	/// </summary>
	internal sealed class TextReportRenderer : IExperimentRenderer
	{
		private readonly Charts.TextReportProvider provider;
		private readonly ExperimentFormatInfo formatInfo;
		private readonly int runCount;
		private readonly FSharpMap<int, StringBuilder> buffers;

		internal TextReportRenderer(Charts.TextReportProvider provider, ExperimentFormatInfo formatInfo, int runCount, FSharpMap<int, StringBuilder> buffers)
		{
			this.provider = provider;
			this.formatInfo = formatInfo;
			this.runCount = runCount;
			this.buffers = buffers;
		}

		void IExperimentRenderer.BeginRendering()
		{
		}

		/// <summary>
		/// The values are separated by a comma, or by a semicolon where the culture's decimal mark
		/// is a comma, so that no number is split in two.
		/// </summary>
		private string Separator()
		{
			NumberFormatInfo number = formatInfo.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
			return number != null && number.NumberDecimalSeparator == "," ? ";" : ",";
		}

		Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signals, ResultSet results)
		{
			return new Eventive<IDisposable>(FuncConvert.FromFunc<Point, IDisposable>(point =>
			{
				Charts.TextReportProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<Charts.TextReportProvider>(provider.Owner.contents);
				ResultSet set = owner.PostTransform.Invoke(owner.PreTransform.Invoke(results));
				ResultValue<string>[] values = System.Linq.Enumerable.ToArray(ResultSetModule.FormatStringValues(formatInfo, set));
				int runIndex = ParameterModule.RunIndex.Invoke.Invoke(point.Run);
				StringBuilder buffer = buffers[runIndex];
				string separator = Separator();
				buffer.Append(owner.XLabel);
				foreach (ResultValue<string> value in values)
					buffer.Append(separator).Append(value.Name);
				buffer.Append('\n');
				FSharpFunc<double, Eventive<Unit>> handler = FuncConvert.FromFunc<double, Eventive<Unit>>(t =>
					new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
					{
						if (owner.StopCondition.Invoke.Invoke(p))
						{
							buffer.Append(Convert.ToString(t, formatInfo));
							foreach (ResultValue<string> value in values)
								buffer.Append(separator).Append(value.Data.Invoke.Invoke(p));
							buffer.Append('\n');
						}
						return null;
					})));
				return signals.SignalInIntegTimes.Subscribe(handler).Invoke.Invoke(point);
			}));
		}

		/// <summary>
		/// Writes the reports to the output path when there is one, and shows the title, the
		/// description and a box for every run on the UI thread.
		/// </summary>
		void IExperimentRenderer.EndRendering()
		{
			Charts.TextReportProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<Charts.TextReportProvider>(provider.Owner.contents);
			if (!string.IsNullOrEmpty(owner.OutputPath))
			{
				StringBuilder all = new StringBuilder();
				for (int i = 0; i < runCount; i++)
					all.Append(buffers[i].ToString());
				File.WriteAllText(owner.OutputPath, all.ToString());
			}
			Dispatcher.UIThread.InvokeAsync(new Action(Render));
		}

		private void Render()
		{
			Charts.TextReportProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<Charts.TextReportProvider>(provider.Owner.contents);
			provider.Canvas.Children.Clear();
			TextBlock title = new TextBlock();
			title.FontWeight = FontWeight.Bold;
			title.Text = owner.Title;
			title.HorizontalAlignment = HorizontalAlignment.Center;
			title.Margin = new Thickness(0.0, 20.0, 0.0, 10.0);
			provider.Canvas.Children.Add(title);
			if (!string.Equals(owner.Description, ""))
			{
				TextBlock description = new TextBlock();
				description.Text = owner.Description;
				description.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
				provider.Canvas.Children.Add(description);
			}
			for (int i = 0; i < runCount; i++)
			{
				if (runCount > 1)
				{
					TextBlock caption = new TextBlock();
					caption.FontWeight = FontWeight.Medium;
					caption.Text = owner.YLabel + " " + Convert.ToString(i + 1, formatInfo);
					caption.HorizontalAlignment = HorizontalAlignment.Center;
					caption.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
					provider.Canvas.Children.Add(caption);
				}
				// A line an item, so that only the lines in view are laid out of a report that has a
				// line for each integration time.
				ListBox box = new ListBox();
				box.Width = owner.Width;
				box.Height = owner.Height;
				box.ItemsSource = buffers[i].ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
				box.HorizontalAlignment = HorizontalAlignment.Left;
				box.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
				provider.Canvas.Children.Add(box);
			}
		}
	}
}
