using Core;
using Wrappers;

namespace EditActions
{
    /// <summary>
    /// A paired layout item that carries a flag which, once cleared, stays cleared.
    /// </summary>
    public class ToggleItem : PairedLayout
    {
        /// <summary>
        /// Starts set, so a new item reports true until some assignment of false clears it.
        /// </summary>
        private bool busy = true;

        /// <summary>
        /// Specifies the flag; setting it can only clear it.
        /// </summary>
        public new bool Node
        {
            get { return busy; }
            // Assigning true leaves the flag as it is and assigning false clears it, so once false
            // it never returns to true on this item.
            set { busy &= value; }
        }

        /// <summary>
        /// Creates a new item.
        /// </summary>
        /// <param name="provider">the storage provider</param>
        /// <param name="index">the index</param>
        /// <param name="first">the first name</param>
        /// <param name="second">the second name</param>
        public ToggleItem(IStorageProvider provider,
            int index,
            VersionedName first,
            VersionedName second) : base(provider, index, first, second)
        {
        }
    }
}
