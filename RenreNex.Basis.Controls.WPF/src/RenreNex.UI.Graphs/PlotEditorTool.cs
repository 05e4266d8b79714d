using System.Windows;
using System.Windows.Controls;

namespace RenreNex.UI.Graphs
{
	/// <summary>
	/// The pane of the plot editor docked beside the pages.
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
		/// Gets the editor shown in the pane.
		/// </summary>
		public PlotEditor Editor
		{
			get { return editor; }
		}
	}
}
