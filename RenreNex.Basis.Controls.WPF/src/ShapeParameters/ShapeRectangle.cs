/*
 * Holds a shape's box as left, top, width and height plus corner radii; the other edges and the
 * centre are computed from those fields.
 */
namespace ShapeParameters
{
	/// <summary>
	/// The box of a shape with the radii of its corners.
	/// </summary>
	public struct ShapeRectangle
	{
		public double X;
		public double Y;
		public double Width;
		public double Height;
		public double RadiusX;
		public double RadiusY;

		public ShapeRectangle(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
			// The four-argument constructor sets both radii to 0.
			RadiusX = 0;
			RadiusY = 0;
		}

		public double Left
		{
			get { return X; }
			set { X = value; }
		}

		public double Top
		{
			get { return Y; }
			set { Y = value; }
		}

		public double Right
		{
			get { return X + Width; }
		}

		public double Bottom
		{
			get { return Y + Height; }
		}

		public double CenterX
		{
			// For example, X 10 and Width 40 give CenterX 30.
			get { return X + Width / 2; }
		}

		public double CenterY
		{
			get { return Y + Height / 2; }
		}
	}
}
