using System;
using System.Collections.Generic;

namespace Printing.Settings {
    /// <summary>
    /// The named items of one kind of print settings.
    /// </summary>
    [Serializable]
    public class PrintItemRegistry {
        private readonly string name;
        private readonly Dictionary<string, Items.PrintedItem> items = new Dictionary<string, Items.PrintedItem>();

        public PrintItemRegistry(string name) {
            this.name = name;
        }

        /// <summary>
        /// Return the name of the kind.
        /// </summary>
        public string GetName() {
            return this.name;
        }

        /// <summary>
        /// Return the item with the specified name, or null.
        /// </summary>
        public Items.PrintedItem Find(string itemName) {
            lock (this.items) {
                Items.PrintedItem item;
                return this.items.TryGetValue(itemName, out item) ? item : null;
            }
        }

        internal void Add(Items.PrintedItem item) {
            lock (this.items) {
                this.items[item.Name] = item;
            }
        }
    }
}
