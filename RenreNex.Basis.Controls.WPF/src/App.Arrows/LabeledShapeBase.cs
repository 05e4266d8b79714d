namespace App.Arrows
{
	/// <summary>
	/// A shape that shows a label, which may be rotated with the shape unless the kind of shape
	/// keeps it upright.
	/// </summary>
	public abstract class LabeledShapeBase : ShapeNode
	{
		protected LabeledShapeBase(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns whether the label turns with the shape.
		/// </summary>
		protected virtual bool AllowsRotation()
		{
			return true;
		}

		/// <summary>
		/// The view of the shape and its label.
		/// </summary>
		protected class LabeledShapeView : ShapeView
		{
			private readonly LabeledShapeBase shape;

			public LabeledShapeView(LabeledShapeBase shape)
				: base(shape)
			{
				this.shape = shape;
			}
		}

		/// <summary>
		/// Draws the shape and its label.
		/// </summary>
		protected class LabeledShapeRenderer : GraphicElement.HandleDecorator
		{
			public LabeledShapeRenderer(LabeledShapeBase shape)
				: base(shape)
			{
			}
		}
	}
}
