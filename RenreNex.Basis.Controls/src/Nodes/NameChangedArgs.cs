using Core;

namespace Nodes
{
	/// <summary>
	/// The event arguments which contain the component together with its old and new names.
	/// </summary>
	public class NameChangedArgs : NodeEventArgs
	{
		public NameChangedArgs(IStorageProvider node, VersionedName oldName, VersionedName newName) : base(node)
		{
			this.oldName = oldName;
			this.newName = newName;
		}

		private VersionedName oldName;
		private VersionedName newName;

		/// <summary>
		/// This hides the base Node() and returns the old name rather than the component; use the
		/// base-class cast to reach the component.
		/// </summary>
		public new VersionedName Node()
		{
			return oldName;
		}

		public VersionedName NewName()
		{
			return newName;
		}
	}
}
