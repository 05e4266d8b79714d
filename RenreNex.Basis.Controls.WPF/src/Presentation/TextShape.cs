using App.Layout;
using App.Panels;
using Model;

namespace Presentation {

	/// <summary>
	/// Represents a shape with an image item.
	/// </summary>
	public abstract class TextShape :
		ResizableNode, ILayoutHost {

		/// <summary>
		/// Updates the shape when the image item has been changed.
		/// </summary>
		protected virtual void OnImageChanged (
			Corner corner) {

			// Only image, title and enabled changes refresh the host; every other corner is
			// ignored. Unlike the labeled shape, this refresh ignores the lock.
			if (corner == Corner.Image || corner == Corner.Title || corner == Corner.Enabled) {
				GetHost ().Refresh ();
			}
		}

		private void HandleImageChanged (
			ImageItem item,
			Corner corner) {

			OnImageChanged (corner);
		}

		/// <summary>
		/// Gets the layout.
		/// </summary>
		public ImageItem GetLayout () {

			return GetImageItem ();
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected TextShape (
			string name)
			: base (name) {

			// The handler is attached once in the constructor and never removed here.
			GetImageItem ().AddChanged (new DragHandler (this.HandleImageChanged));
		}
	}
}
