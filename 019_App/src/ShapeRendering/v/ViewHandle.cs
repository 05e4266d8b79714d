namespace ShapeRendering.v
{
	/// <summary>
	/// A view that an element makes of itself; among the views of an element, the one with the
	/// highest priority is taken.
	/// </summary>
	public abstract class ViewHandle
	{
		private readonly object owner;

		protected ViewHandle(object owner)
		{
			this.owner = owner;
		}

		public object Owner
		{
			get { return owner; }
		}

		public virtual int GetPriority()
		{
			return 0;
		}
	}
}
