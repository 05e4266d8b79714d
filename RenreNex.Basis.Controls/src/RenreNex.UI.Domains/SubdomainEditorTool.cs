using System;
using Avalonia.Controls;
using Avalonia.Layout;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Domains
{
	/// <summary>
	/// The pane of the subdomain editor beside the pages, where the editors have no windows of their
	/// own.
	/// </summary>
	public class SubdomainEditorTool : UserControl
	{
		private readonly SubdomainEditor editor;

		public SubdomainEditorTool()
		{
			editor = new SubdomainEditor();
			editor.VerticalAlignment = VerticalAlignment.Stretch;
			editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			Content = editor;
		}

		/// <summary>
		/// The editor shown in the pane.
		/// </summary>
		public SubdomainEditor DiagramEditor
		{
			get
			{
				return editor;
			}
		}
	}
}
