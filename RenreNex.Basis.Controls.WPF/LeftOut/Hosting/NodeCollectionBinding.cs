/*
 * Mirrors a tree of IGraphItem nodes as a tree of IPaintable objects. Each item keeps its
 * paintable in item.Bindings, with this binding object as the key, and every override below looks
 * the paintable up there before it changes a Children list. AddItem creates and registers a
 * paintable, and RemoveItem unregisters and disposes it. ReplaceItem(s) and DetachItem(s) only
 * insert or remove those paintables at the item's Index in the parent's Children, so an item must
 * be registered before it is placed.
 */
using System;
using System.Collections;

namespace Hosting
{
    /// <summary>
    /// Keeps the paintable children in step with the graph items.
    /// </summary>
    public partial class NodeCollectionBinding : GraphNodeBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NodeCollectionBinding()
        {
        }

        protected override void OnReset(EventArgs e)
        {
            base.OnReset(e);
            // The stored collection is cleared after the base reset, so GetCollection returns null
            // until the collection is set again.
            collection = null;
        }

        /// <summary>
        /// Gets the bound collection.
        /// </summary>
        public IPaintable GetCollection()
        {
            return collection;
        }

        /// <summary>
        /// The Children list is reached through the moved item's own paintable and its Parent, not
        /// through item.Parent, and the paintable is moved within that list.
        /// </summary>
        protected override void InsertAt(IGraphItem item, int oldIndex, int newIndex)
        {
            ((IPaintable)item.Bindings[this]).Parent.Children.Move(oldIndex, newIndex);
        }

        protected override void AddItem(IGraphItem item)
        {
            // The new paintable is only registered here; it joins a Children list later, through
            // ReplaceItem or ReplaceItems.
            IPaintable binding = this.CreateBinding(item);
            item.Bindings.Add(this, binding);
        }

        protected override void AddItems(IGraphItem item, ICollection items)
        {
            foreach (IGraphItem child in items)
            {
                AddItem(child);
            }
        }

        protected override void RemoveItem(IGraphItem item)
        {
            IPaintable binding = (IPaintable)item.Bindings[this];
            item.Bindings.Remove(this);
            // The entry is dropped from Bindings before disposal, so a later lookup under this key
            // cannot return the disposed paintable.
            binding.Dispose();
        }

        protected override void RemoveItems(IGraphItem item, ICollection items)
        {
            foreach (IGraphItem child in items)
            {
                RemoveItem(child);
            }
        }

        protected override void ReplaceItem(IGraphItem item)
        {
            // A root item has no parent paintable to insert into, so nothing happens for it.
            if (item.Parent != null)
            {
                IPaintable binding = (IPaintable)item.Bindings[this];
                ((IPaintable)item.Parent.Bindings[this]).Children.Insert(item.Index, binding);
            }
        }

        protected override void ReplaceItems(IGraphItem item, ICollection items)
        {
            IPaintable binding = (IPaintable)item.Bindings[this];
            var children = binding.Children;
            // Capacity is grown once, before the inserts. For example, with Count 5, Capacity 4
            // and 3 items it becomes Max(4, 8) = 8, while a Capacity of 16 is kept as it is.
            children.Capacity = Math.Max(children.Capacity, children.Count + items.Count);
            // When the paintable has an Updater, the BeginUpdate/EndUpdate pair brackets all the
            // inserts; without one, each insert goes straight through.
            if (binding.Updater != null)
            {
                binding.Updater.BeginUpdate();
            }
            foreach (IGraphItem child in items)
            {
                IPaintable childBinding = (IPaintable)child.Bindings[this];
                // Each child is placed at its own Index, so the order of the paintables follows
                // the order of the items.
                children.Insert(child.Index, childBinding);
            }
            if (binding.Updater != null)
            {
                binding.Updater.EndUpdate();
            }
        }

        protected override void DetachItem(IGraphItem item)
        {
            // As in ReplaceItem, root items are skipped.
            if (item.Parent != null)
            {
                ((IPaintable)item.Bindings[this]).Parent.Children.RemoveAt(item.Index);
            }
        }

        protected override void DetachItems(IGraphItem item, ICollection items)
        {
            IPaintable binding = (IPaintable)item.Bindings[this];
            var children = binding.Children;
            if (binding.Updater != null)
            {
                binding.Updater.BeginUpdate();
            }
            foreach (IGraphItem child in items)
            {
                // Each child's entry is removed at its Index, one at a time, in the order in which
                // items enumerates them.
                children.RemoveAt(child.Index);
            }
            if (binding.Updater != null)
            {
                binding.Updater.EndUpdate();
            }
        }
    }
}
