namespace Presentation
{
	/// <summary>
	/// A shape that links two elements: a node shape whose ends are connected, which may be
	/// resized only where its kind allows it.
	/// </summary>
	public abstract class LinkShapeBase : NodeShape
	{
		protected LinkShapeBase(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns whether the link has resize handles.
		/// </summary>
		protected virtual bool AllowsResize()
		{
			return true;
		}

		/// <summary>
		/// The link is resized only where its kind gives it resize handles.
		/// </summary>
		protected override bool AllowResize()
		{
			return AllowsResize() && base.AllowResize();
		}

		/// <summary>
		/// Takes both ends of the link off the elements they are connected to.
		/// </summary>
		protected void DetachLinks()
		{
			SetSource(null);
			SetTarget(null);
		}
	}
}
