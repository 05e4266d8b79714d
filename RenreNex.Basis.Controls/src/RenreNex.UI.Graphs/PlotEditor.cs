using System;
using System.Globalization;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;

using App.Selection;
using Collections;
using Commands;
using App.Diagrams.Descriptors;
using RenreNex.UI.Documents;
using RenreNex.UI.Parameters;
using RenreNex.UI.Projects;
using GraphNode = App.Diagrams.Nodes.GraphNode;

namespace RenreNex.UI.Graphs
{
	/// <summary>
	/// The editor of the chart selected on the current page: its plot type, title, marks, grid,
	/// the variables of the page it plots and its axes, each of which scales itself or keeps the
	/// minimum and maximum given.
	/// The edits go into the chart's style and axes at once and are kept by Apply or OK; Cancel
	/// puts them back as they were. Without a selected chart it says so.
	/// </summary>
	public class PlotEditor : DiagramEditor
	{
		private static readonly ResourceManager resources = new ResourceManager(typeof(PlotEditor));
		private static readonly string noSelectedPlotText = resources.GetString("noSelectedPlotText");
		private static readonly string titleText = resources.GetString("titleText");
		private static readonly string showMarksText = resources.GetString("showMarksText");
		private static readonly string showGridText = resources.GetString("showGridText");
		private static readonly string xAxisText = resources.GetString("xAxisText");
		private static readonly string yAxisText = resources.GetString("yAxisText");
		private static readonly string autoScaleText = resources.GetString("autoScaleText");
		private static readonly string minimumText = resources.GetString("minimumText");
		private static readonly string maximumText = resources.GetString("maximumText");

		private IGraphicStyle editing;
		private GraphNode editingGraph;
		private AxisValues axesOnEdit;
		private PlotValues valuesOnEdit;
		private StackPanel yAxesPanel;

		protected override string GetTitle(object element)
		{
			DesignElement designElement = element as DesignElement;
			if (designElement != null)
			{
				return designElement.GetName();
			}
			NodeDescriptor descriptor = element as NodeDescriptor;
			return descriptor == null ? "" : descriptor.GetName();
		}

		/// <summary>
		/// The controls of the chart's style; edits not yet applied are dropped first.
		/// </summary>
		protected override Control CreateContent(object element)
		{
			if (editing != null)
			{
				editing.PlotTypeChanged -= OnStyleChanged;
				FollowVariables(false);
				// The axes are let go first: rows built for the axes that the cancel makes again
				// would write their defaults over the values put back.
				if (editingGraph != null)
				{
					FollowAxes(false);
				}
				editing.CancelEdit();
				editing = null;
				if (editingGraph != null)
				{
					axesOnEdit.Restore(editingGraph);
					editingGraph = null;
				}
			}
			IGraphicStyle style = element is IStyleProvider ? ((IStyleProvider)element).GetStyle() : element as IGraphicStyle;
			if (style == null)
			{
				TextBlock text = new TextBlock();
				text.Text = noSelectedPlotText;
				return text;
			}
			editing = style;
			style.BeginEdit();
			style.PlotTypeChanged += OnStyleChanged;

			PlotTypeBox typeBox = new PlotTypeBox();
			typeBox.Model = style;
			TextBox title = new TextBox();
			title.Text = style.Title;
			title.TextChanged += (sender, e) => EditText(title.Text, style.Title, () => style.Title = title.Text);
			CheckBox marks = new CheckBox();
			marks.Content = showMarksText;
			marks.IsChecked = style.ShowMarks;
			marks.IsCheckedChanged += (sender, e) => Edit(() => style.ShowMarks = marks.IsChecked == true);
			CheckBox grid = new CheckBox();
			grid.Content = showGridText;
			grid.IsChecked = style.ShowGrid;
			grid.IsCheckedChanged += (sender, e) => Edit(() => style.ShowGrid = grid.IsChecked == true);

			ParameterEditBox variables = new ParameterEditBox();
			variables.SetSource(style.Source);
			if (GetPage() != null)
			{
				variables.SetGroup(ParameterGroup.Of(GetPage().GetDocument()));
			}
			FollowVariables(true);

			StackPanel titlePanel = new StackPanel();
			titlePanel.Orientation = Orientation.Horizontal;
			titlePanel.Children.Add(new Label { Content = titleText });
			titlePanel.Children.Add(title);
			StackPanel panel = new StackPanel();
			panel.Children.Add(typeBox);
			panel.Children.Add(titlePanel);
			panel.Children.Add(marks);
			panel.Children.Add(grid);
			panel.Children.Add(variables);
			DesignElement designElement = element as DesignElement;
			editingGraph = designElement == null ? null : designElement.GetGraph();
			if (editingGraph != null)
			{
				axesOnEdit = new AxisValues(editingGraph);
				panel.Children.Add(CreateAxis(xAxisText, editingGraph.GetXAxis()));
				yAxesPanel = new StackPanel();
				panel.Children.Add(yAxesPanel);
				ShowYAxes();
				FollowAxes(true);
			}
			valuesOnEdit = new PlotValues(style, editingGraph);
			return panel;
		}

		/// <summary>
		/// The edits are kept: the style's edit ends and a new one begins.
		/// </summary>
		protected override void Apply()
		{
			if (editing != null)
			{
				editing.EndEdit();
				editing.BeginEdit();
			}
			if (editingGraph != null)
			{
				axesOnEdit = new AxisValues(editingGraph);
			}
			PlotValues applied = new PlotValues(editing, editingGraph);
			if (GetPage() != null && editing != null && !applied.Equals(valuesOnEdit))
			{
				global::Documents.ChangeLog changes = GetPage().GetDocument().Changes();
				changes.Record(valuesOnEdit.Restore(changes));
				changes.Flush();
			}
			valuesOnEdit = applied;
		}

		private void Edit(Action change)
		{
			change();
			SetModified(true);
		}

		private void OnStyleChanged(object sender, EventArgs e)
		{
			SetModified(true);
		}

		/// <summary>
		/// A row of an axis: whether it scales itself, and its minimum and maximum.
		/// </summary>
		private Control CreateAxis(string name, IShapeProperties axis)
		{
			CheckBox autoScale = new CheckBox();
			autoScale.Content = autoScaleText;
			autoScale.IsChecked = axis.IsVisible;
			TextBox minimum = new TextBox();
			minimum.Text = axis.Opacity.ToString(CultureInfo.CurrentCulture);
			minimum.IsEnabled = !axis.IsVisible;
			TextBox maximum = new TextBox();
			maximum.Text = axis.MaxValue.ToString(CultureInfo.CurrentCulture);
			maximum.IsEnabled = !axis.IsVisible;
			autoScale.IsCheckedChanged += (sender, e) => Edit(() =>
			{
				axis.IsVisible = autoScale.IsChecked == true;
				minimum.IsEnabled = maximum.IsEnabled = !axis.IsVisible;
			});
			minimum.TextChanged += (sender, e) => EditNumber(minimum.Text, axis.Opacity, value => axis.Opacity = value);
			maximum.TextChanged += (sender, e) => EditNumber(maximum.Text, axis.MaxValue, value => axis.MaxValue = value);
			StackPanel row = new StackPanel();
			row.Orientation = Orientation.Horizontal;
			row.Children.Add(new Label { Content = name });
			row.Children.Add(autoScale);
			row.Children.Add(new Label { Content = minimumText });
			row.Children.Add(minimum);
			row.Children.Add(new Label { Content = maximumText });
			row.Children.Add(maximum);
			return row;
		}

		/// <summary>
		/// A text that is not a number, or is the value shown, leaves the value as it is.
		/// </summary>
		private void EditNumber(string text, double shown, Action<double> change)
		{
			double value;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && value != shown)
			{
				Edit(() => change(value));
			}
		}

		/// <summary>
		/// The change that showing a text tells afterwards is no edit.
		/// </summary>
		private void EditText(string text, string shown, Action change)
		{
			if (text != shown)
			{
				Edit(change);
			}
		}

		/// <summary>
		/// A row for each y axis of the graph, which has one for each variable it plots.
		/// </summary>
		private void ShowYAxes()
		{
			yAxesPanel.Children.Clear();
			ISegmentList axes = editingGraph.GetYAxes();
			for (int i = 0; i < axes.Count; i++)
			{
				yAxesPanel.Children.Add(CreateAxis(string.Format(CultureInfo.CurrentCulture, yAxisText, i + 1), axes[i]));
			}
		}

		private void OnYAxesChanged(object sender, EventArgs e)
		{
			ShowYAxes();
		}

		private void FollowAxes(bool follow)
		{
			ISegmentList axes = editingGraph.GetYAxes();
			if (follow)
			{
				axes.ItemsChanged += OnYAxesChanged;
				axes.ItemMoved += OnYAxesChanged;
			}
			else
			{
				axes.ItemsChanged -= OnYAxesChanged;
				axes.ItemMoved -= OnYAxesChanged;
			}
		}

		private void FollowVariables(bool follow)
		{
			if (follow)
			{
				editing.Source.NodeInserted += OnStyleChanged;
				editing.Source.NodeRemoved += OnStyleChanged;
				editing.Source.NodesMoved += OnStyleChanged;
			}
			else
			{
				editing.Source.NodeInserted -= OnStyleChanged;
				editing.Source.NodeRemoved -= OnStyleChanged;
				editing.Source.NodesMoved -= OnStyleChanged;
			}
		}

		/// <summary>
		/// The settings of a chart that an applied edit changes: its plot type, title, marks, grid,
		/// the variables it plots and its axes. Putting them back records what puts the others
		/// back again, so an applied edit is a step of the page's change log.
		/// </summary>
		private sealed class PlotValues
		{
			private readonly IGraphicStyle style;
			private readonly GraphNode graph;
			private readonly DisplayMode plotType;
			private readonly string title;
			private readonly bool showMarks;
			private readonly bool showGrid;
			private readonly object[] variables;
			private readonly AxisValues axes;

			public PlotValues(IGraphicStyle style, GraphNode graph)
			{
				this.style = style;
				this.graph = graph;
				if (style != null)
				{
					plotType = style.PlotType;
					title = style.Title;
					showMarks = style.ShowMarks;
					showGrid = style.ShowGrid;
					variables = new object[style.Source.Count];
					style.Source.CopyTo(variables, 0);
				}
				axes = graph == null ? null : new AxisValues(graph);
			}

			public bool Equals(PlotValues other)
			{
				return other != null && plotType == other.plotType && title == other.title && showMarks == other.showMarks
					&& showGrid == other.showGrid && System.Linq.Enumerable.SequenceEqual(variables, other.variables)
					&& (axes == null ? other.axes == null : axes.Equals(other.axes));
			}

			public Action Restore(global::Documents.ChangeLog changes)
			{
				return () =>
				{
					changes.Record(new PlotValues(style, graph).Restore(changes));
					style.PlotType = plotType;
					style.Title = title;
					style.ShowMarks = showMarks;
					style.ShowGrid = showGrid;
					style.Source.Clear();
					foreach (object variable in variables)
					{
						style.Source.Add(variable);
					}
					if (graph != null)
					{
						axes.Restore(graph);
					}
				};
			}
		}

		/// <summary>
		/// The settings of the axes of a graph when an edit began, the y axes by their index.
		/// </summary>
		private sealed class AxisValues
		{
			private readonly bool[] autoScales;
			private readonly double[] minimums;
			private readonly double[] maximums;

			public AxisValues(GraphNode graph)
			{
				ISegmentList yAxes = graph.GetYAxes();
				autoScales = new bool[yAxes.Count + 1];
				minimums = new double[yAxes.Count + 1];
				maximums = new double[yAxes.Count + 1];
				for (int i = 0; i <= yAxes.Count; i++)
				{
					IShapeProperties axis = i == 0 ? graph.GetXAxis() : yAxes[i - 1];
					autoScales[i] = axis.IsVisible;
					minimums[i] = axis.Opacity;
					maximums[i] = axis.MaxValue;
				}
			}

			public bool Equals(AxisValues other)
			{
				return System.Linq.Enumerable.SequenceEqual(autoScales, other.autoScales)
					&& System.Linq.Enumerable.SequenceEqual(minimums, other.minimums)
					&& System.Linq.Enumerable.SequenceEqual(maximums, other.maximums);
			}

			public void Restore(GraphNode graph)
			{
				ISegmentList yAxes = graph.GetYAxes();
				for (int i = 0; i < autoScales.Length && i <= yAxes.Count; i++)
				{
					IShapeProperties axis = i == 0 ? graph.GetXAxis() : yAxes[i - 1];
					axis.IsVisible = autoScales[i];
					axis.Opacity = minimums[i];
					axis.MaxValue = maximums[i];
				}
			}
		}
	}
}
