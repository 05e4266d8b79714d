/*
 * Builds a results table for each run of an experiment view, in two phases. During simulation,
 * each run formats its transformed results as strings once and subscribes to the stop-time signal.
 * When that signal fires, the run writes its name and value pairs into the slot of the shared rows
 * map keyed by its run index. After the runs, EndRendering queues Render on the UI thread. Render
 * clears the host panel and lays out the header, then a captioned two-column grid for each run
 * whose slot holds rows, then the footer.
 */
using System;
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

namespace TableRendering
{
	/// <summary>
	/// Renders a table for every run: the name and the value of each result at the end of the
	/// run, under a caption that names the run.
	/// </summary>
	internal sealed class TableRenderer : IExperimentRenderer
	{
		private readonly Charts.TableProvider provider;
		private readonly ExperimentFormatInfo formatInfo;
		private readonly int runCount;
		/// <summary>
		/// Keyed by run index. Render reads keys 0 to runCount - 1, so the map must hold a slot for
		/// each of them. Render skips any slot whose list is empty.
		/// </summary>
		private readonly FSharpMap<int, FSharpRef<FSharpList<Tuple<string, string>>>> rows;

		internal TableRenderer(Charts.TableProvider provider, ExperimentFormatInfo formatInfo, int runCount, FSharpMap<int, FSharpRef<FSharpList<Tuple<string, string>>>> rows)
		{
			this.provider = provider;
			this.formatInfo = formatInfo;
			this.runCount = runCount;
			this.rows = rows;
		}

		void IExperimentRenderer.BeginRendering()
		{
		}

		/// <summary>
		/// The results pass through both transforms; at the stop time the run writes its rows into
		/// its own slot, chosen by its run index.
		/// </summary>
		Eventive<IDisposable> IExperimentRenderer.Simulate(PredefinedSignalSet signals, ResultSet results)
		{
			return new Eventive<IDisposable>(FuncConvert.FromFunc<Point, IDisposable>(point =>
			{
				Charts.TableProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<Charts.TableProvider>(provider.selfRef.contents);
				// Transform runs first and PostTransform on its output. The value names and
				// formatters are fixed here, once per run, and reused by the stop-time handler.
				ResultSet set = owner.PostTransform.Invoke(owner.Transform.Invoke(results));
				ResultValue<string>[] values = System.Linq.Enumerable.ToArray(ResultSetModule.FormatStringValues(formatInfo, set));
				int runIndex = ParameterModule.RunIndex.Invoke.Invoke(point.Run);
				// The slot is looked up before subscribing, so a run index that is not in the map
				// throws KeyNotFoundException here rather than at stop time.
				FSharpRef<FSharpList<Tuple<string, string>>> slot = rows[runIndex];
				FSharpFunc<double, Eventive<Unit>> handler = FuncConvert.FromFunc<double, Eventive<Unit>>(t =>
					new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
					{
						FSharpList<Tuple<string, string>> list = FSharpList<Tuple<string, string>>.Empty;
						// Consing from the last value back keeps the original order. For values a,
						// b, c the loop builds (c), then (b, c), then (a, b, c).
						for (int i = values.Length - 1; i >= 0; i--)
							list = FSharpList<Tuple<string, string>>.Cons(Tuple.Create(values[i].Name, values[i].Data.Invoke.Invoke(p)), list);
						// This replaces any list already in the slot rather than appending to it.
						slot.contents = list;
						return null;
					})));
				// Subscribes at the current point. The subscription this returns becomes the
				// result of the Eventive.
				return signals.SignalInStopTime.Subscribe(handler).Invoke.Invoke(point);
			}));
		}

		/// <summary>
		/// Shows the header, a captioned table for every run that stored its rows, and the footer;
		/// the panel is rebuilt on the UI thread.
		/// </summary>
		void IExperimentRenderer.EndRendering()
		{
			// InvokeAsync only queues Render, so the panel can change after EndRendering has
			// returned.
			Dispatcher.UIThread.InvokeAsync(new Action(Render));
		}

		private void Render()
		{
			Charts.TableProvider owner = LanguagePrimitives.IntrinsicFunctions.CheckThis<Charts.TableProvider>(provider.selfRef.contents);
			provider.hostPanel.Children.Clear();
			TextBlock header = new TextBlock();
			header.FontWeight = FontWeight.Bold;
			header.Text = owner.Header;
			header.HorizontalAlignment = HorizontalAlignment.Center;
			header.Margin = new Thickness(0.0, 20.0, 0.0, 10.0);
			provider.hostPanel.Children.Add(header);
			for (int i = 0; i < runCount; i++)
			{
				FSharpList<Tuple<string, string>> list = rows[i].contents;
				if (list.IsEmpty)
					continue;
				TextBlock caption = new TextBlock();
				caption.FontWeight = FontWeight.Medium;
				// The placeholders are one-based for display. For slot 0 of 3 runs, $RUN_INDEX
				// becomes 1 and $RUN_COUNT becomes 3.
				caption.Text = owner.Caption
					.Replace("$RUN_INDEX", Convert.ToString(i + 1, formatInfo))
					.Replace("$RUN_COUNT", Convert.ToString(runCount, formatInfo));
				caption.HorizontalAlignment = HorizontalAlignment.Center;
				caption.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
				provider.hostPanel.Children.Add(caption);
				Grid grid = new Grid();
				// There are two Auto columns, with names in column 0 and values in column 1. Each
				// pair gets its own Auto row, numbered from 0.
				grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
				grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
				int row = 0;
				foreach (Tuple<string, string> pair in list)
				{
					grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
					TextBlock name = new TextBlock { Text = pair.Item1, Margin = new Thickness(10.0, 2.0, 10.0, 2.0) };
					TextBlock value = new TextBlock { Text = pair.Item2, Margin = new Thickness(10.0, 2.0, 10.0, 2.0) };
					Grid.SetRow(name, row);
					Grid.SetRow(value, row);
					Grid.SetColumn(value, 1);
					grid.Children.Add(name);
					grid.Children.Add(value);
					row++;
				}
				provider.hostPanel.Children.Add(grid);
			}
			// The header is always added, but the footer is added only when it is not the empty
			// string.
			if (!string.Equals(owner.Footer, ""))
			{
				TextBlock footer = new TextBlock();
				footer.Text = owner.Footer;
				footer.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
				provider.hostPanel.Children.Add(footer);
			}
		}
	}
}
