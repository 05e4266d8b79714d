using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Layout;

using RenreNex.UI.Projects;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// The window of the equation editor on the desktop.
	/// </summary>
	public class EquationForm : Window
	{
		private static readonly string equationFormText;

		private readonly EquationEditor editor;

		static EquationForm()
		{
			equationFormText = new ResourceManager(typeof(EquationForm)).GetString("equationFormText");
		}

		public EquationForm()
		{
			editor = new EquationEditor();
			editor.VerticalAlignment = VerticalAlignment.Stretch;
			editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			ShowInTaskbar = false;
			Title = equationFormText;
			Content = editor;
		}

		/// <summary>
		/// The editor shown in the window.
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
