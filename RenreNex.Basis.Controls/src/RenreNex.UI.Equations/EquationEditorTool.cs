using System;
using Avalonia.Controls;
using Avalonia.Layout;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// The pane of the equation editor beside the pages, where the editors have no windows of their
	/// own.
	/// </summary>
	public class EquationEditorTool : UserControl
	{
		private readonly EquationEditor editor;

		public EquationEditorTool()
		{
			editor = new EquationEditor();
			editor.VerticalAlignment = VerticalAlignment.Stretch;
			editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			Content = editor;
		}

		/// <summary>
		/// The editor shown in the pane.
		/// </summary>
		public EquationEditor DiagramEditor
		{
			get
			{
				return editor;
			}
		}
	}
}
