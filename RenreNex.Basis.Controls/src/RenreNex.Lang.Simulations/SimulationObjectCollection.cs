using System;
using System.Collections;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a collection of objects with identifiers and names.
	/// </summary>
	[Serializable]
	public abstract class SimulationObjectCollection: ICollection
	{
		/// <summary>
		/// Holds the singe objects.
		/// </summary>
		protected IList objects;

		/// <summary>
		/// Create a new collection of objects with the specified ordered array.
		/// </summary>
	    protected SimulationObjectCollection (IList objects)
		{
			// The list is kept, not copied; later edits by the caller show through this
			// collection.
			this.objects = objects;
		}

		/// <summary>
		/// Return the count in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return this.objects.Count;
			}
		}

		/// <summary>
		/// Return whether the collection is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				// No locking is done here; callers who share the collection have to lock SyncRoot
				// themselves.
				return false;
			}
		}

		/// <summary>
		/// Return the sync root.
		/// </summary>
		public Object SyncRoot
		{
			get
			{
				// The lock target is the wrapped list itself.
				return this.objects;
			}
		}

		/// <summary>
		/// Copy this collection to the specified array.
		/// </summary>
		public void CopyTo (Array array, int index)
		{
			this.objects.CopyTo (array, index);
		}

		/// <summary>
		/// Return an object with the specified index.
		/// </summary>
		public SimulationObject this [int index]
		{
			get
			{
				return (SimulationObject) this.objects [index];
			}
		}

		/// <summary>
		/// Return an index for the specified object identifier or -1.
		/// </summary>
		public int IndexById (long id)
		{
			for (int i = 0; i < this.objects.Count; i++)
			{
				// Linear search that returns the first match, so with duplicate ids later entries
				// are not found.
				if (this [i].Id == id)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Return an index for the specified object name or -1.
		/// </summary>
		public int IndexByName (string name)
		{
			for (int i = 0; i < this.objects.Count; i++)
			{
				// The first matching name wins; the comparison is case-sensitive.
				if (this [i].Name == name)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Return an enumerator that can iterate through a collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.objects.GetEnumerator ();
		}

		/// <summary>
		/// Clone the objects.
		/// </summary>
		protected IList CloneObjects()
		{
			// Each element is cloned, so the copy holds no references to the source objects.
			IList objects = new ArrayList (this.objects.Count);
			// The foreach cast throws if an element is not a SimulationObject.
			foreach (SimulationObject obj in this.objects)
			{
				objects.Add (obj.Clone ());
			}

			return objects;
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public abstract Object Clone();

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			SimulationObjectCollection p = (o as SimulationObjectCollection);

			if (p != null) {
				IEnumerator xe = this.objects.GetEnumerator ();
				IEnumerator ye = p.objects.GetEnumerator ();

				// Elements compare pairwise in order, so the same objects in another order are not
				// equal.
				while (xe.MoveNext ())
				{
					if (ye.MoveNext ())
					{
						if (!Object.Equals (xe.Current, ye.Current))
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}

				// If the other list has elements left over, the lengths differ.
				if (ye.MoveNext ())
				{
					return false;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// This hashes the contents in order, so equal collections over different lists get
			// the same hash.
			int hash = 17;
			foreach (Object obj in this.objects)
			{
				hash = unchecked (hash * 31 + (obj == null ? 0 : obj.GetHashCode ()));
			}

			return hash;
		}
	}
}
