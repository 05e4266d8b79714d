namespace App.Axes
{
	/// <summary>
	/// The view through which an element is adapted to its canvas.
	/// </summary>
	public class ViewAdapter : App.Series.WPFCommand.ViewBase
	{
		public ViewAdapter(App.Series.WPFCommand element)
			: base(element)
		{
		}
	}
}
