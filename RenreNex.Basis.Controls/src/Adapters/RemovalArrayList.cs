using System;
using System.Collections;

namespace Adapters
{
    /// <summary>
    /// An array list that removes a batch of items in one pass, closing each run of removed
    /// positions at once instead of shifting the tail once per item.
    /// </summary>
    [Serializable]
    public class RemovalArrayList : ArrayList
    {
        public RemovalArrayList()
        {
        }

        public RemovalArrayList(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Removes every element that is in the given items.
        /// </summary>
        public void RemoveMatchingRuns(ICollection items)
        {
            Hashtable removed = new Hashtable();
            foreach (object item in items)
            {
                if (item != null)
                {
                    removed[item] = item;
                }
            }
            int index = 0;
            while (index < Count)
            {
                int start = index;
                while (index < Count && this[index] != null && removed.ContainsKey(this[index]))
                {
                    index++;
                }
                if (index > start)
                {
                    RemoveRange(start, index - start);
                    index = start;
                }
                else
                {
                    index++;
                }
            }
        }
    }
}
