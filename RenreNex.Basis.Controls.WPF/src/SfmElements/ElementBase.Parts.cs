using App.Axes;
using App.Panels;
using Model;

namespace SfmElements
{
	public abstract partial class ElementBase
	{
		private readonly ShapePart layer;
		private SelectionStore store;

		/// <summary>
		/// Creates the layer the element is drawn on; none for an element drawn on its view alone.
		/// </summary>
		protected virtual ShapePart CreateLayer()
		{
			return null;
		}

		/// <summary>
		/// Returns the layer the element is drawn on.
		/// </summary>
		public ShapePart GetLayer()
		{
			return layer;
		}

		/// <summary>
		/// Returns the store of the selection the element belongs to; null for none.
		/// </summary>
		protected virtual SelectionStore GetStore()
		{
			return store;
		}

		/// <summary>
		/// The view of the element's label.
		/// </summary>
		protected class ElementLabelView : ViewBase
		{
			public ElementLabelView(ElementBase element)
				: base(element)
			{
			}

			/// <summary>
			/// Returns whether the label shows as selected.
			/// </summary>
			public virtual bool IsSelectedView()
			{
				return false;
			}
		}
	}
}
