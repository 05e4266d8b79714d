namespace App.Containers
{
	/// <summary>
	/// The shape layer of a drawn element: the thickness of the line it is drawn with.
	/// </summary>
	public abstract class ShapeLayerBase
	{
		/// <summary>
		/// Returns the thickness of the line, in whole units.
		/// </summary>
		public abstract int GetThickness();

		/// <summary>
		/// Returns the thickness of the stroke the line is drawn with.
		/// </summary>
		public double GetStrokeThickness()
		{
			return GetThickness();
		}

		/// <summary>
		/// Returns the width of the border the shape is drawn with: its line.
		/// </summary>
		public int GetBorderWidth()
		{
			return GetThickness();
		}
	}
}
