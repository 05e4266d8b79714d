using System.Collections;

using Core;

namespace Nodes {
	/// <summary>
	/// The arguments of a notification about an item together with its node.
	/// </summary>
	public class OwnedItemEventArgs : NodeEventArgs {

		// The node of the item
		private INodeSource node;

		/// <summary>
		/// Get the node of the item.
		/// </summary>
		public new INodeSource Node() {
			// Hides the base Node accessor; callers typed as NodeEventArgs get the base member
			// instead.
			return node;
		}

		/// <summary>
		/// Create an instance of the OwnedItemEventArgs class.
		/// </summary>
		public OwnedItemEventArgs(INodeSource i, IStorageProvider j) : base(j) {
			node=i;
		}

	}

	/// <summary>
	/// The arguments of a notification about several items together with their node.
	/// </summary>
	public class OwnedItemsEventArgs: CollectionEventArgs {

		// The node of the items
		private INodeSource source;

		/// <summary>
		/// Get the node of the items.
		/// </summary>
		public new INodeSource Items() {
			// Hides the base Items accessor and returns the node, not the collection; callers
			// typed as CollectionEventArgs get the base member.
			return source;
		}

		/// <summary>
		/// Create an instance of the OwnedItemsEventArgs class.
		/// </summary>
		public OwnedItemsEventArgs(INodeSource i, ICollection j) : base(j) {
			source=i;
		}

	}
}
