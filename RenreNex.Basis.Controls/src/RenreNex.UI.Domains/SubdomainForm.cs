using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Domains
{
	/// <summary>
	/// The window of the subdomain editor on the desktop.
	/// </summary>
	public class SubdomainForm : Window
	{
		private static readonly string subdomainFormText;

		private readonly SubdomainEditor editor;

		static SubdomainForm()
		{
			subdomainFormText = new ResourceManager(typeof(SubdomainForm)).GetString("subdomainFormText");
		}

		public SubdomainForm()
		{
			editor = new SubdomainEditor();
			editor.VerticalAlignment = VerticalAlignment.Stretch;
			editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			ShowInTaskbar = false;
			Title = subdomainFormText;
			Content = editor;
		}

		/// <summary>
		/// The editor shown in the window.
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
