namespace App.Series
{
    /// <summary>
    /// Represents a plain caption.
    /// </summary>
    public class PlainCaption : InteractivePlot
    {
        /// <summary>
        /// Adds no state; all behaviour comes from InteractivePlot.
        /// </summary>
        public PlainCaption()
        {
        }
    }
}
