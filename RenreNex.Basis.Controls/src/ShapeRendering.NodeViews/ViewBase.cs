using App.Diagrams.Bases.NodeViews;

namespace ShapeRendering.NodeViews
{
	/// <summary>
	/// The view of a node, made by the node from itself; the nodes tell their views apart by
	/// priority. Its source tells when it is shown on the canvas and taken off.
	/// </summary>
	public abstract class ViewBase : NodeViewBase
	{
		private readonly ViewSource source = new ViewSource();

		protected ViewBase(object node) : base(node)
		{
		}

		public ViewSource S()
		{
			return source;
		}

		/// <summary>
		/// The view is shown on the canvas.
		/// </summary>
		public void Show()
		{
			source.Show(this);
		}

		/// <summary>
		/// The view is taken off the canvas.
		/// </summary>
		public void Hide()
		{
			source.Hide(this);
		}
	}
}
