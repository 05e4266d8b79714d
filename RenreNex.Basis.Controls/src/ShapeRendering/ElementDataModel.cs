using App.Selection;

namespace ShapeRendering
{
	/// <summary>
	/// The data that a view draws: its values, reported when they change or become invalid, and
	/// the heights that drawing them needs.
	/// </summary>
	public abstract class ElementDataModel
	{
		public abstract void AddValueChanged(ValueHandler handler);

		public abstract void RemoveValueChanged(ValueHandler handler);

		public abstract void AddValueInvalidated(ValueHandler handler);

		public abstract void RemoveValueInvalidated(ValueHandler handler);

		/// <summary>
		/// A state holding the current values.
		/// </summary>
		public abstract ViewState CreateState();

		/// <summary>
		/// The height the upper section of the drawing needs.
		/// </summary>
		public abstract int UpdateElementRequiredDrawingUpperSection();

		/// <summary>
		/// The height the reference section of the drawing needs.
		/// </summary>
		public abstract int UpdateElementRequiredReferenceDrawingHeight();
	}
}
