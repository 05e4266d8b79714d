namespace App.Arrows
{
	/// <summary>
	/// A shape that shows a label.
	/// </summary>
	public abstract class LabelShapeBase : ShapeNode
	{
		/// <summary>
		/// Creates the shape with the given name.
		/// </summary>
		protected LabelShapeBase(string name)
			: base(name)
		{
		}
	}
}
