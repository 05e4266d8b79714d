using System;
using System.Linq;

namespace App.Events
{
    // Represents an event argument with a single wrapped collection.
    public class ItemEventArgs3 : EventArgs
    {
        // The wrapped collection.
        private WrappedCollection item;

        // Return the wrapped collection.
        public WrappedCollection GetItem() => item;

        // Create an event argument.
        public ItemEventArgs3(WrappedCollection item)
        {
            // The reference is kept as passed, so handlers see the same collection the raiser
            // holds and may find it changed later.
            this.item = item;
        }

        // Create an event argument.
        public static ItemEventArgs3 FromItem(WrappedCollection item) => new ItemEventArgs3(item);

        // Create an event argument from the record of the element.
        public static ItemEventArgs3 FromNode(ModelElement element) => new ItemEventArgs3(element.GetRecord());

    }
}
