using System;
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

namespace RenreNex.UI.Graphs
{
	/// <summary>
	/// The editor of the chart selected on the current page: its plot type, title, marks, grid and
	/// the variables of the page it plots.
	/// The edits go into the chart's style at once and are kept by Apply or OK; Cancel puts the
	/// style back as it was. Without a selected chart it says so.
	/// </summary>
	public class PlotEditor : DiagramEditor
	{
		private static readonly ResourceManager resources = new ResourceManager(typeof(PlotEditor));
		private static readonly string noSelectedPlotText = resources.GetString("noSelectedPlotText");
		private static readonly string titleText = resources.GetString("titleText");
		private static readonly string showMarksText = resources.GetString("showMarksText");
		private static readonly string showGridText = resources.GetString("showGridText");

		private IGraphicStyle editing;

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
				editing.CancelEdit();
				editing = null;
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
			title.TextChanged += (sender, e) => Edit(() => style.Title = title.Text);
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
	}
}
