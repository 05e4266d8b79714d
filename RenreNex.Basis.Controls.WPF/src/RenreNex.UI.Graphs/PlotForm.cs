using System;
using System.ComponentModel;
using System.Resources;
using System.Windows;

namespace RenreNex.UI.Graphs
{
	/// <summary>
	/// The window of the plot editor. It cannot be closed while the editor holds edits not yet
	/// applied.
	/// </summary>
	public class PlotForm : Window
	{
		private static readonly string plotFormText;

		private readonly PlotEditor editor;

		static PlotForm()
		{
			plotFormText = new ResourceManager(typeof(PlotForm)).GetString("plotFormText");
		}

		public PlotForm()
		{
			editor = new PlotEditor();
			editor.VerticalAlignment = VerticalAlignment.Stretch;
			editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			ShowInTaskbar = false;
			Title = plotFormText;
			Content = editor;
			Closing += OnClosing;
		}

		/// <summary>
		/// Gets the editor shown in the window.
		/// </summary>
		public PlotEditor Editor
		{
			get { return editor; }
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			if (editor.IsActive())
			{
				e.Cancel = true;
			}
		}
	}
}
