using System;

using App.Diagrams.Links;

namespace ShapeRendering
{
	/// <summary>
	/// Draws the nodes of a page on the page's canvas.
	/// </summary>
	public static class CanvasRenderer
	{
		/// <summary>
		/// The view of a node on the canvas of its page: drawing it again renders the node's
		/// layers.
		/// </summary>
		public class LayerAdapter : ViewHandle
		{
			private readonly ElementNodeBase node;

			public LayerAdapter(ElementNodeBase node) : base(node)
			{
				this.node = node;
			}

			public override void OnRefresh(EventArgs e)
			{
				node.Render();
				base.OnRefresh(e);
			}
		}
	}
}
