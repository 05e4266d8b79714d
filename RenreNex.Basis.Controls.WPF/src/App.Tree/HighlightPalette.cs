namespace App.Tree
{
    /// <summary>
    /// Contains the brush used for highlighting.
    /// </summary>
    public class HighlightPalette
    {
        /// <summary>
        /// Creates a palette.
        /// </summary>
        public HighlightPalette()
        {
        }

        /// <summary>
        /// The highlighting brush.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush HighlightBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 227, 240, 251));
    }
}
