namespace App.Containers
{
	/// <summary>
	/// The shape layer of a drawn element: the shape layer of the library, whose border is the
	/// line the element is drawn with.
	/// </summary>
	public abstract class ShapeLayerBase : Flows.ShapeElement
	{
		/// <summary>
		/// Returns the thickness of the line: the width of the border.
		/// </summary>
		public virtual int GetThickness()
		{
			return GetBorderWidth();
		}

		/// <summary>
		/// Returns the thickness of the stroke the line is drawn with.
		/// </summary>
		public double GetStrokeThickness()
		{
			return GetThickness();
		}
	}
}
