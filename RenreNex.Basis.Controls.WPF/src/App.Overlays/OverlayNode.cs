using Presentation;

namespace App.Overlays
{
	/// <summary>
	/// A node drawn over the diagram, over the nodes it stands for.
	/// </summary>
	public abstract class OverlayNode : Captions.RectangleBase
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected OverlayNode(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Gets whether the node may be shown again as a reflection of itself elsewhere on the
		/// diagram; false unless a kind of node says so.
		/// </summary>
		public virtual bool IsReflectable
		{
			get { return false; }
		}
	}
}
