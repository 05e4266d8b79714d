using System.Resources;
using System.Windows;
using System.Windows.Controls;

using App.Tree;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// Shows the arguments.
	/// </summary>
	public class ArgumentView : UserControl
	{
		private static string argumentsText =
			new ResourceManager(typeof(ArgumentView)).GetString("argumentsText");

		/// <summary>
		/// The view adds no arguments itself; the owner fills the list through Editor.
		/// </summary>
		private LexemeListControl editor;

		public ArgumentView()
		{
			editor = new LexemeListControl();
			editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			Label label = new Label();
			label.Content = argumentsText;
			StackPanel s = new StackPanel();
			s.Children.Add(label);
			s.Children.Add(editor);
			Content = s;
		}

		/// <summary>
		/// Returns the list of the arguments.
		/// </summary>
		public LexemeListControl Editor
		{
			get { return editor; }
		}
	}
}
