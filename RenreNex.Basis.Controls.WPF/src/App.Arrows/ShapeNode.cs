namespace App.Arrows
{
	/// <summary>
	/// A drawn element with a shape: its layout is the state the kind of shape makes, and it may
	/// be locked against editing.
	/// </summary>
	public abstract class ShapeNode : GraphicElement
	{
		/// <summary>
		/// Creates the shape with the given name.
		/// </summary>
		protected ShapeNode(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Creates the state the shape is laid out by; the drawn element's offset layout unless
		/// the kind of shape has its own.
		/// </summary>
		protected virtual ElementState CreateModel()
		{
			return base.CreateAdornerContext();
		}

		/// <summary>
		/// The layout of the shape is its state, where the state is a layout.
		/// </summary>
		protected override ElementLayout CreateAdornerContext()
		{
			return CreateModel() as ElementLayout ?? base.CreateAdornerContext();
		}

		/// <summary>
		/// Gets whether the shape is locked against editing.
		/// </summary>
		protected virtual bool IsLocked
		{
			get { return false; }
		}
	}
}
