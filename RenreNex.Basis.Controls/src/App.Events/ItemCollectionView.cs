/*
 * Presents a collection of ModelElement objects as a collection of their records. Count and the
 * synchronization members forward to the wrapped collection, while CopyTo and enumeration call
 * GetRecord on each element at read time. Nothing is cached, so changes to the wrapped collection
 * show up immediately.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace App.Events
{
    // Represents a collection that yields the records of the ModelElement values.
    public class ItemCollectionView : ICollection, IEnumerable
    {
        // The wrapped collection.
        private ICollection inner;

        // Create the collection.
        private ItemCollectionView(ICollection inner)
        {
            this.inner = inner;
        }

        // Create the collection.
        public static ItemCollectionView Wrap(ICollection inner) => new ItemCollectionView(inner);

        // Return the wrapped collection.
        public ICollection GetInner() => inner;

        public bool IsSynchronized
        {
            get
            {
                // The wrapped collection's synchronization settings are passed through unchanged.
                return inner.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return inner.SyncRoot;
            }
        }

        public int Count
        {
            get
            {
                return inner.Count;
            }
        }

        public void CopyTo(Array array, int index)
        {
            // Every element must be a ModelElement, otherwise the cast throws. For three elements
            // and index 2, the records land in array slots 2, 3 and 4.
            foreach (ModelElement element in inner)
            {
                // SetValue throws IndexOutOfRangeException once index runs past the array's end.
                array.SetValue(element.GetRecord(), index++);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new ItemEnumerator(inner.GetEnumerator());
        }

        // Represents the enumerator.
        private class ItemEnumerator : IEnumerator
        {
            // The wrapped enumerator.
            private IEnumerator inner;

            // Create the enumerator.
            public ItemEnumerator(IEnumerator inner)
            {
                this.inner = inner;
            }

            public void Reset()
            {
                inner.Reset();
            }

            public bool MoveNext()
            {
                return inner.MoveNext();
            }

            public object Current
            {
                get
                {
                    // The record is computed again on every read of Current.
                    return ((ModelElement)inner.Current).GetRecord();
                }
            }
        }
    }
}
