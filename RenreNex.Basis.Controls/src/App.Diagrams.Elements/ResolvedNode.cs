/*
 * A computed node that opens its accessor's connection list after the base connect step and closes
 * it after the base disconnect step. It keeps the accessor only between those two steps, so a
 * disconnect without an accessor does nothing.
 */
using App.Diagrams.Descriptors;
using App.Diagrams.Links;
using Collections;
using Domain;

namespace App.Diagrams.Elements
{
	public abstract class ResolvedNode : ComputedNode
	{
		private ConnectionAccessor accessor;

		public ResolvedNode (string name) : base (name)
		{
		}

		protected override void OnConnect (ModelChangedArgs e)
		{
			base.OnConnect (e);
			accessor = base.GetAccessor ();
			if (accessor != null) {
                accessor.GetConnection().Open ();
			}
		}

		protected override void OnDisconnect (ModelChangedArgs e)
		{
			base.OnDisconnect (e);
			if (accessor != null) {
                accessor.GetConnection().Close ();
				accessor = null;
			}
		}
	}
}
