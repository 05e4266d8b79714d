using Presentation;

namespace App.Axes
{
	/// <summary>
	/// The layout of a node of a given kind. Every kind of node reports its own kind number, so
	/// the layouts of different kinds can be told apart.
	/// </summary>
	public abstract class LayoutHelper : ViewBase
	{
		/// <summary>
		/// Creates the layout of a node that lays itself out.
		/// </summary>
		protected LayoutHelper()
		{
		}

		/// <summary>
		/// Creates the layout of the node.
		/// </summary>
		protected LayoutHelper(ResizableBase node)
			: base(node)
		{
		}

		/// <summary>
		/// Returns the kind number of the node whose layout this is; 0 when the node has no kind
		/// of its own.
		/// </summary>
		public virtual int GetKind()
		{
			return 0;
		}
	}
}
