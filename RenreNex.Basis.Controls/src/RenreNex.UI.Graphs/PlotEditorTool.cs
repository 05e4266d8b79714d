using System;
using Avalonia.Controls;
using Avalonia.Layout;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Graphs
{
	/// <summary>
	/// The pane of the plot editor beside the pages, where the editors have no windows of their
	/// own.
	/// </summary>
	public class PlotEditorTool : UserControl
	{
		private readonly PlotEditor editor;

		public PlotEditorTool()
		{
			editor = new PlotEditor();
			editor.VerticalAlignment = VerticalAlignment.Stretch;
			editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			Content = editor;
		}

		/// <summary>
		/// The editor shown in the pane.
		/// </summary>
		public PlotEditor DiagramEditor
		{
			get
			{
				return editor;
			}
		}
	}
}
