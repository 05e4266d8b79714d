/*
 * Abstract base for integer collections read by position through ValueAt. It supplies ICollection
 * defaults that report no synchronization and use the object itself as SyncRoot, and a CopyTo that
 * enumerates the items into consecutive array slots starting at index.
 */
namespace App.Adapters
{
	[global::System.Reflection.DefaultMember("Item")]
	public abstract class IndexedCollectionBase2 : global::System.Collections.ICollection, global::System.Collections.IEnumerable
	{
		public abstract global::System.Collections.IEnumerator GetEnumerator();

		public abstract int Count
		{
			get;
		}

		public virtual bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public virtual object SyncRoot
		{
			get
			{
				return this;
			}
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public abstract int ValueAt(int index);

		public virtual void CopyTo(global::System.Array array, int index)
		{
			foreach (var item in this)
			{
				array.SetValue(item, index++);
			}
		}
	}
}
