using App.Diagrams.Links;

namespace ShapeRendering
{
	/// <summary>
	/// An element of a diagram drawn as a shape, with the adapter that puts it on the canvas.
	/// </summary>
	public abstract class ShapeElement : NodeBase
	{
		private ElementAdapter adapter;

		protected ShapeElement(string name) : base(name)
		{
		}

		/// <summary>
		/// The adapter of the element, as last made.
		/// </summary>
		protected ElementAdapter Adapter
		{
			get { return adapter; }
			set { adapter = value; }
		}

		/// <summary>
		/// The adapter of the element, made when the element has none.
		/// </summary>
		protected virtual ElementAdapter GetOrCreateAdapter
		{
			get { return adapter; }
		}

		public ElementAdapter GetAdapter()
		{
			return GetOrCreateAdapter;
		}
	}

	/// <summary>
	/// The adapter that puts an element on the canvas.
	/// </summary>
	public abstract class ElementAdapter
	{
	}
}
