using App.Diagrams.Links;

namespace ShapeRendering
{
	/// <summary>
	/// A view that adapts an element to the canvas.
	/// </summary>
	public class ViewAdapter : ViewHandle
	{
		public ViewAdapter(object owner) : base(owner)
		{
		}

		/// <summary>
		/// A view drawn over the element.
		/// </summary>
		public class Overlay : ViewAdapter
		{
			public Overlay(object owner) : base(owner)
			{
			}
		}
	}

	/// <summary>
	/// The display of a shape.
	/// </summary>
	public class ShapeDisplay
	{
		/// <summary>
		/// The view that draws a shape.
		/// </summary>
		public class Renderer : ViewHandle
		{
			public Renderer(object owner) : base(owner)
			{
			}
		}
	}
}
