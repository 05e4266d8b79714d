namespace App.Arrows
{
	/// <summary>
	/// The view of a shape: the state it is shown by, drawn again when the shape changes.
	/// </summary>
	public class ShapeView : ElementState
	{
		private readonly object shape;
		private int version;

		/// <summary>
		/// Creates the view of no shape yet.
		/// </summary>
		protected ShapeView()
		{
		}

		/// <summary>
		/// Creates the view of the shape.
		/// </summary>
		public ShapeView(object shape)
		{
			this.shape = shape;
		}

		/// <summary>
		/// Returns the shape the view shows.
		/// </summary>
		public object GetShape()
		{
			return shape;
		}

		/// <summary>
		/// Draws the view again.
		/// </summary>
		public virtual void Refresh()
		{
			version++;
		}
	}
}
