using Core;
using Nodes;

namespace Wrappers {
	/// <summary>
	/// Base class for items that report the list owning them.
	/// </summary>
	public abstract class ItemBase: StorageNodeBase, INodeSource, IStorageProvider {

		/// <summary>
		/// Get the list that owns the item.
		/// </summary>
		public abstract IRecordList GetOwner();

	}
}
