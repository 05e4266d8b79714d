/*
 * Subscribes the overlay to a shape's changes on attach, copying the shape's range at once, and
 * unsubscribes on detach.
 */
using Adapters;
using ShapeRendering;

namespace App.Diagrams.Links
{
	public abstract partial class OverlayControlBase
	{
		protected OverlayControlBase() : this(string.Empty)
		{
		}

		/// <summary>
		/// The overlay follows the changes of its source.
		/// </summary>
		protected override void Attach(ShapeElement source)
		{
			base.Attach(source);
			source.AddChanged(new RectangleChangedHandler(HandleValueChanged));
			Reload();
		}

		protected override void Detach(ShapeElement source)
		{
			base.Detach(source);
			if (source != null)
			{
				// An equal delegate over the same method and instance removes the one Attach
				// added.
				source.RemoveChanged(new RectangleChangedHandler(HandleValueChanged));
			}
		}
	}
}
