using System;
using System.Collections.Generic;
using System.Collections;

namespace App.Events
{
    // Represents an event argument with a collection.
    public class CollectionEventArgs : EventArgs
    {
        // The collection.
        private ICollection collection;

        // Return the collection.
        public ICollection GetCollection() => collection;

        // Create an event argument.
        public CollectionEventArgs(ICollection collection)
        {
            // The collection is stored as passed, without a copy.
            this.collection = collection;
        }
    }
}
