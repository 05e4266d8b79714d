namespace Model
{
    using System;
    using System.Collections;

    /// <summary>It represents a keyed collection that notifies about changed items.</summary>
    [System.Reflection.DefaultMember("Item")]
    public class ItemNotifier
    {

        // Fields

        /// <summary>
        /// Private indexer collection data. 
        /// </summary>
        IDictionary items = new Hashtable();

        // Constructors
        public ItemNotifier()
        {
        }


        // Event handlers

        private LinkHandler itemChanged;

        /// <summary>
        /// Adds a handler of the item changing event.
        /// </summary>
        public void AddItemChanged(LinkHandler value)
        {
            // Adds without a lock: CompareExchange swaps in the combined list only if the field
            // still holds the list it was built from, and returns what it found. If another thread
            // changed the field meanwhile, the loop rebuilds from that newer value.
            LinkHandler handler2;
            LinkHandler handler = this.itemChanged;
            do
            {
                handler2 = handler;
                LinkHandler handler3 = (LinkHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<LinkHandler>(ref this.itemChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Removes a handler of the item changing event.
        /// </summary>
        public void RemoveItemChanged(LinkHandler value)
        {
            // Same retry scheme as adding. Removing a handler that was never added leaves the list
            // as it was.
            LinkHandler handler2;
            LinkHandler handler = this.itemChanged;
            do
            {
                handler2 = handler;
                LinkHandler handler3 = (LinkHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<LinkHandler>(ref this.itemChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        // Methods

        /// <summary>Raises the item changing event.</summary>
        /// <param name="k">Event arguments.</param>
        protected virtual void OnItemChanged(ItemEventArgs k)
        {
            // Copying to a local first means a concurrent removal cannot null the field between
            // the check and the call.
            LinkHandler handler2 = this.itemChanged;
            if (handler2 != null)
            {
                handler2(this, k);
            }
        }
    }

}
