namespace App.Diagrams.Bases.H
{
	/// <summary>
	/// A view of a node; among the views that can show a node, the one with the highest priority
	/// is taken.
	/// </summary>
	public abstract class NodeViewBase
	{
		private readonly object node;

		protected NodeViewBase(object node)
		{
			this.node = node;
		}

		public object Node
		{
			get { return node; }
		}

		public virtual int GetPriority()
		{
			return 0;
		}
	}
}
