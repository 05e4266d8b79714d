/*
 * Stacks a localized caption above an empty LexemeEditor that stretches horizontally. Other code
 * fills and reads that editor through ArgumentPicker.
 */
using System.Resources;

using Avalonia.Controls;
using Avalonia.Layout;

using App;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// Shows the arguments.
	/// </summary>
	public class ArgumentView: UserControl
	{
		private static string argumentsText = 
			new ResourceManager(typeof(ArgumentView)).GetString("argumentsText");

		/// <summary>
		/// Created once in the constructor, so ArgumentPicker always returns this same instance.
		/// </summary>
		private LexemeEditor argumentPicker;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ArgumentView()
		{
			argumentPicker = new LexemeEditor();
			argumentPicker.HorizontalAlignment = HorizontalAlignment.Stretch;
			Label label = new Label();
			label.Content = argumentsText;
			StackPanel s = new StackPanel();
			s.Children.Add(label);
			s.Children.Add(argumentPicker);
			Content = s;
		}

		/// <summary>
		/// Return the argument picker.
		/// </summary>
		public LexemeEditor ArgumentPicker {
			get {
				return argumentPicker;
			}
		}
	}
}
