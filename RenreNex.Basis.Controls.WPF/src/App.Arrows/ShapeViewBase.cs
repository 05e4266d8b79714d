namespace App.Arrows
{
	/// <summary>
	/// The state of a shape's view: the layer the shape is drawn on.
	/// </summary>
	public abstract class ShapeViewBase : ShapeView
	{
		/// <summary>
		/// Returns the layer the shape is drawn on; 0 is the lowest.
		/// </summary>
		public virtual int GetLayerIndex()
		{
			return 0;
		}
	}
}
