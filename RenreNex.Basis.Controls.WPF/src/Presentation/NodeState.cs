using App.Axes;

namespace Presentation
{
	/// <summary>
	/// The layout of a node as the state of the node's type: its type code is the kind number
	/// of the node.
	/// </summary>
	public abstract class NodeState : LayoutHelper
	{
		/// <summary>
		/// Returns the type code of the node; 0 when its type has none.
		/// </summary>
		public virtual int GetTypeCode()
		{
			return 0;
		}

		/// <summary>
		/// The kind number of the node is its type code.
		/// </summary>
		public override int GetKind()
		{
			return GetTypeCode();
		}
	}
}
