using Avalonia.Media;

namespace App
{
	/// <summary>
	/// Contains brushes for the diagram.
	/// </summary>
	public class Brushes2
	{
		/// <summary>
		/// Represents the brush which is used to color the highlighted element.
		/// </summary>
		public static SolidColorBrush LightBrush = new SolidColorBrush(Color.FromArgb (255, 227, 240, 251), 1);		
	}
}
