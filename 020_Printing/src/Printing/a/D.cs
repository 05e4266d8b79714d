using System;
using System.Collections.Generic;

namespace Printing.Settings {
    /// <summary>
    /// The named items of one kind of print settings.
    /// </summary>
    [Serializable]
    public class D {
        private readonly string name;
        private readonly Dictionary<string, b.k> items = new Dictionary<string, b.k>();

        public D(string name) {
            this.name = name;
        }

        /// <summary>
        /// Return the name of the kind.
        /// </summary>
        public string A() {
            return this.name;
        }

        /// <summary>
        /// Return the item with the specified name, or null.
        /// </summary>
        public b.k a(string itemName) {
            lock (this.items) {
                b.k item;
                return this.items.TryGetValue(itemName, out item) ? item : null;
            }
        }

        internal void Add(b.k item) {
            lock (this.items) {
                this.items[item.Name] = item;
            }
        }
    }
}
