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
		/// Returns the id of the node's state; its type code unless the state has an id of its
		/// own.
		/// </summary>
		public virtual int GetStateId()
		{
			return GetTypeCode();
		}

		/// <summary>
		/// The kind number of the node is the id of its state.
		/// </summary>
		public override int GetKind()
		{
			return GetStateId();
		}
	}
}
