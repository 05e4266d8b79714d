using System;
using System.Collections;

namespace App.Core
{
    /// <summary>
    /// Collection changed event argument.
    /// </summary>
    public class CollectionEventArgs : EventArgs
    {
        /// <summary>
        /// The collection is stored as passed, null included, and handlers receive that same
        /// reference rather than a copy.
        /// </summary>
        private ICollection collection;

        /// <summary>
        /// Gets the collection.
        /// </summary>
        public ICollection Collection()
        {
            return this.collection;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionEventArgs(ICollection value)
        {
            this.collection = value;
        }
    }
}
