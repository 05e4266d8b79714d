using System;

namespace Printing {
    /// <summary>
    /// Print settings of one kind: they make new items and items based on the named ones.
    /// </summary>
    [Serializable]
    public abstract class PageSettings<T> where T : Items.PrintedItem, new() {
        [NonSerialized]
        private readonly Settings.PrintItemRegistry registry;

        protected PageSettings(Settings.PrintItemRegistry registry) {
            this.registry = registry;
        }

        /// <summary>
        /// Return the name of the kind.
        /// </summary>
        public abstract string GetName();

        /// <summary>
        /// Return the item with the specified name, or null.
        /// </summary>
        public abstract Items.PrintedItem Lookup(string name);

        /// <summary>
        /// Make a new item.
        /// </summary>
        public virtual Items.PrintedItem Create() {
            return new T();
        }

        /// <summary>
        /// Make an item with the specified name, in the format of the item named so if there is
        /// one; the new item is the one named so from then on.
        /// </summary>
        public virtual Items.PrintedItem CreateFrom(string name) {
            T item = new T();
            item.Name = name;
            Items.PrintedItem source = this.registry.Find(name);
            if (source != null) {
                source.bK().CopyTo(item.bK());
            }
            this.registry.Add(item);
            return item;
        }
    }
}
