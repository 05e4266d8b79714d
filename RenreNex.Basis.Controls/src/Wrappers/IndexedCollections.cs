using System;
using System.Collections;
using App.Adapters;

namespace Wrappers
{
	// Provides a key and a value with a flag that can be changed
	public class EnabledKeyValueEventArgs : KeyValueEventArgs 
	{
		// indicates whether the item is enabled
		public new bool Key
        {
			// This hides the base string Key; through a KeyValueEventArgs reference the string key
			// is still returned.
			get { return this.accepted; }
        }

		// set whether the item is enabled
		public void SetEnabled(bool value)
		{
			// Handlers can clear the flag; it starts true.
			this.accepted = value;
		}
		
		private bool accepted = true;

		// Create a new instance
		public EnabledKeyValueEventArgs (string type, string str) : base(type, str)
		{
		}
	}
}

namespace App.Adapters
{
	// Represents a read-only collection of double values accessed by index.
	[System.Reflection.DefaultMember("Item")]
	public abstract class IndexedCollectionBase : System.Collections.ICollection, System.Collections.IEnumerable
    {
        #region Abstract methods

        // Returns the iterator for this collection
        public abstract System.Collections.IEnumerator GetEnumerator();

        // Return the value at the specified index
        public abstract double GetKey(int index);

        // Return the number of elements
        public abstract int Count { get; }

        #endregion

        #region System.Collections.ICollection

        // Indicates whether the acces to this collection is thread safe
        public virtual bool IsSynchronized
        {
            get { return false; }
        }

        // Indicates the object to synchronize to this collection
        public virtual object SyncRoot
        {
            get { return this; }
        }

        // Copyes this collection to the specified array starting at the specified index
        public virtual void CopyTo(Array array, int index)
        {
            // The base copy relies on the enumerator; indexes past the array end throw from
            // SetValue.
            foreach (object o in this)
            {
                array.SetValue(o, index++);
            }
        }

        #endregion
	}
}

namespace Wrappers
{
	// represents a native implementation of the collection based on the .NET array
	[System.Reflection.DefaultMember("Item")]
	public class DoubleArrayCollection : IndexedCollectionBase
	{
		public DoubleArrayCollection(double[] data)
		{
			this.data = data;
		}

		// Return the indicator of synchronization
		public override object SyncRoot
        {
			get 
            {
                // With data, the array itself is the lock object, shared by anyone holding it.
                return this.data == null ? this : this.data;
            }
		}

		// Return the number of points
		public override int Count 
        {
			get 
            {
                // A null array behaves as an empty collection.
                return this.data == null ? 0 : this.data.Length;
            }
		}
		
		// Return the value at the specified index
		public override double GetKey(int index)
		{
			// No null check: with a null array this throws rather than acting empty.
			return this.data[index];
		}

		// Copies this collection to the specified array starting at the specified index
		public override void CopyTo (Array array, int index)
		{
			// A null array copies nothing, matching a Count of zero.
			if (this.data != null) 
            {
				this.data.CopyTo(array, index);
			}
		}
		
		// Returns the iterator for this collection
		public override System.Collections.IEnumerator GetEnumerator()
		{
			if (this.data != null) 
			{
				return this.data.GetEnumerator();
			} 
			else 
			{
				// One shared empty list stands in for a missing array; it is never filled.
				return emptyEnumerable.GetEnumerator();
			}
		}

		// data for this implementation of the native collection
		private double[] data;

		// an empty enumerable used when there is no data
		static private System.Collections.IEnumerable emptyEnumerable = new ArrayList(1);
	}

}
