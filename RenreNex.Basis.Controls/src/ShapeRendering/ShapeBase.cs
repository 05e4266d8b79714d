using App.Diagrams.Links;

namespace ShapeRendering
{
	/// <summary>
	/// A resizable shape with a style (the view that draws it) and a plan (the handles that edit
	/// it), both made by the subclass.
	/// </summary>
	public abstract class ShapeBase : ResizableShape
	{
		protected ShapeBase(string name) : base(name)
		{
		}

		/// <summary>
		/// Create the view that draws the shape.
		/// </summary>
		protected virtual ViewHandle CreateStyle()
		{
			return base.CreateAdorner();
		}

		/// <summary>
		/// The plan of the shape: the handles that edit it, or null.
		/// </summary>
		protected virtual IPlan CreatePlan
		{
			get { return null; }
		}

		protected override ViewHandle CreateAdorner()
		{
			return CreateStyle();
		}

		protected override IHandleSet GetHandleSet()
		{
			return CreatePlan as IHandleSet ?? base.GetHandleSet();
		}
	}

	/// <summary>
	/// The plan by which a shape is edited.
	/// </summary>
	public interface IPlan
	{
	}

	/// <summary>
	/// A set of the parameters of a shape.
	/// </summary>
	public interface IParameterSet
	{
	}

	/// <summary>
	/// Something the user may modify.
	/// </summary>
	public interface IModifiable
	{
	}
}
