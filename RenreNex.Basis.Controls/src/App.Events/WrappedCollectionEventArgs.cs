using System;
using System.Collections.Generic;
using System.Collections;

namespace App.Events
{
    // Represents an event argument with a collection.
    public class WrappedCollectionEventArgs : EventArgs
    {
        // The collection.
        private ICollection collection;

        // Return the collection.
        public ICollection GetCollection() => collection;

        // Create an event argument.
        public WrappedCollectionEventArgs(ICollection collection)
        {
            // The collection is stored as passed, without a copy.
            this.collection = collection;
        }

        // Create an event argument.
        public static WrappedCollectionEventArgs FromCollection(ICollection collection) => new WrappedCollectionEventArgs(collection);

        // Create an event argument with a view over the records.
        public static WrappedCollectionEventArgs FromWrappedCollection(ICollection collection) => new WrappedCollectionEventArgs(ItemCollectionView.Wrap(collection));

    }
}
