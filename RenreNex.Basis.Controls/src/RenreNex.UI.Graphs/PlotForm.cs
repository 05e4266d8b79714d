using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Graphs
{
	/// <summary>
	/// The window of the plot editor on the desktop.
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
		}

		/// <summary>
		/// The editor shown in the window.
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
