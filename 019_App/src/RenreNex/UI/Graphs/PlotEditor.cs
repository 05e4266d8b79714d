using System;
using System.Resources;
using Avalonia.Controls;

using App.Selection;
using RenreNex.UI.Projects;

namespace RenreNex.UI.Graphs
{
	/// <summary>
	/// The editor of the chart selected on the current page. Without a selected chart it says so.
	/// </summary>
	public class PlotEditor : DiagramEditor
	{
		private static readonly string noSelectedPlotText =
			new ResourceManager(typeof(PlotEditor)).GetString("noSelectedPlotText");

		protected override string GetTitle(object element)
		{
			NodeDescriptor descriptor = element as NodeDescriptor;
			return descriptor == null ? "" : descriptor.GetName();
		}

		protected override Control CreateContent(object element)
		{
			TextBlock text = new TextBlock();
			text.Text = element == null ? noSelectedPlotText : element.ToString();
			return text;
		}
	}
}
