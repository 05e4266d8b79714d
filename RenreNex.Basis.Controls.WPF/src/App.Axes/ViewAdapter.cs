namespace App.Axes
{
	/// <summary>
	/// The view through which an element is adapted to its canvas.
	/// </summary>
	public class ViewAdapter : LayoutHelper
	{
		public ViewAdapter(Presentation.ResizableBase element)
			: base(element)
		{
		}
	}
}
