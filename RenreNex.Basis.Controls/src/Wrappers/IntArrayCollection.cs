/*
 * Exposes an int array through IndexedCollectionBase2 without copying it. A null array behaves as
 * an empty collection: Count is 0, CopyTo does nothing and enumeration runs over a static empty
 * ArrayList. When an array is present, it serves as SyncRoot, and CopyTo and enumeration go
 * straight to it.
 */
namespace Wrappers
{
	[global::System.Reflection.DefaultMember("Item")]
	public class IntArrayCollection : global::App.Adapters.IndexedCollectionBase2
	{
		public IntArrayCollection(int[] values)
		{
			this.values = values;
		}

		public override object SyncRoot
		{
			get
			{
				if (values == null)
				{
					return this;
				}
				else
				{
					return values;
				}
			}
		}

		public override int Count
		{
			get
			{
				if (values == null)
				{
					return 0;
				}
				return values.Length;
			}
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public override int ValueAt(int index)
		{
			return values[index];
		}

		public override void CopyTo(global::System.Array array, int index)
		{
			if (values != null)
			{
				values.CopyTo(array, index);
			}
		}

		public override global::System.Collections.IEnumerator GetEnumerator()
		{
			if (values == null)
			{
				return EmptyValues.GetEnumerator();
			}
			else
			{
				return values.GetEnumerator();
			}
		}

		private int[] values;

		private static global::System.Collections.IEnumerable EmptyValues = new global::System.Collections.ArrayList(1);
	}
}
