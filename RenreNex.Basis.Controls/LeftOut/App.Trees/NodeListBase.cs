/*
 * A list node that is its own store and exposes a NodeListStore as its parent list, which holds
 * proxy items filed by NodeVisitor. Items reach the store through the internal Notify methods,
 * which call virtual handlers that in turn call Attach, MarkAttached, MarkDetaching and Detach on
 * the store. Items follow the list's active state: they are activated or deactivated on attach or
 * detach while the list is active, and all together when that state changes. The list node itself
 * cannot be reparented or moved.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using App.Core;
using Runtime;

namespace App.Trees
{
    public abstract partial class NodeListBase : NodeBase
    {
        protected NodeListBase(ElementKey element)
            : base(element)
        {
            nodeList = new NodeListBase.NodeListStore(this);
        }

        public override ElementFactory Store
        {
            get { return this; }
        }

        public override INodeList Parent
        {
            get { return nodeList; }
        }

        protected override void OnActiveChanged()
        {
            base.OnActiveChanged();
            // Base runs first, so NodeBase's binding update happens before the items are activated
            // or deactivated.
            if (IsActive())
            {
                nodeList.ActivateAll();
                return;
            }
            nodeList.DeactivateAll();
        }

        protected override void OnParentChanging()
        {
            throw new InvalidOperationException();
        }

        protected override void OnParentChanged()
        {
            // Overriding without calling base also skips NodeBase's binding reset.
            throw new InvalidOperationException();
        }

        protected override void OnPositionChanging()
        {
            throw new InvalidOperationException();
        }

        protected override void OnPositionChanged()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Virtual step between the internal Notify call and the store, so an override can run code
        /// around the store update or replace it.
        /// </summary>
        protected virtual void OnItemAttaching(NodeVisitor visitor, ProxyNodeBase item)
        {
            nodeList.Attach(visitor, (ElementFactory)item);
        }

        protected virtual void OnItemAttached(NodeVisitor visitor, ProxyNodeBase item)
        {
            nodeList.MarkAttached(visitor, (ElementFactory)item);
        }

        protected virtual void OnItemDetaching(NodeVisitor visitor, ProxyNodeBase item)
        {
            nodeList.MarkDetaching(visitor, (ElementFactory)item);
        }

        protected virtual void OnItemDetached(NodeVisitor visitor, ProxyNodeBase item)
        {
            nodeList.Detach(visitor, (ElementFactory)item);
        }

        /// <summary>
        /// ProxyNodeBase calls this from its OnAttaching, passing its owner visitor and itself.
        /// </summary>
        internal void NotifyAttaching(NodeVisitor visitor, ProxyNodeBase item)
        {
            this.OnItemAttaching(visitor, item);
        }

        internal void NotifyAttached(NodeVisitor visitor, ProxyNodeBase item)
        {
            this.OnItemAttached(visitor, item);
        }

        internal void NotifyDetaching(NodeVisitor visitor, ProxyNodeBase item)
        {
            this.OnItemDetaching(visitor, item);
        }

        internal void NotifyDetached(NodeVisitor visitor, ProxyNodeBase item)
        {
            this.OnItemDetached(visitor, item);
        }

        protected partial class NodeListStore : INodeList, INodeCollection, ICollection, IEnumerable
        {
            /// <summary>
            /// The map and the handler list start null and are created on the first attach or the
            /// first subscription.
            /// </summary>
            public NodeListStore(NodeListBase owner)
            {
                this.owner = owner;
                nodeMap = null;
                changeHandlers = null;
            }

            public bool IsSynchronized
            {
                get { return false; }
            }

            public object SyncRoot
            {
                // The owning list node serves as the lock object, and IsSynchronized is false, so
                // the collection does no locking itself.
                get { return owner; }
            }

            public int Count
            {
                get
                {
                    // A store that never had an item attached has no map and counts zero.
                    if (nodeMap == null)
                    {
                        return 0;
                    }
                    return nodeMap.Count;
                }
            }

            public void CopyTo(Array array, int index)
            {
                if (nodeMap != null)
                {
                    nodeMap.Values.CopyTo(array, index);
                }
            }

            public IEnumerator GetEnumerator()
            {
                if (nodeMap == null)
                {
                    // One shared empty list serves every store that has no map yet.
                    return emptyList.GetEnumerator();
                }
                return nodeMap.Values.GetEnumerator();
            }

            public ElementFactory this[NodeVisitor visitor]
            {
                get
                {
                    // A missing visitor gives null rather than an exception, since
                    // HybridDictionary's indexer returns null for an absent key.
                    if (nodeMap == null)
                    {
                        return null;
                    }
                    return (ElementFactory)nodeMap[visitor];
                }
            }

            public bool Contains(NodeVisitor visitor)
            {
                return nodeMap != null && nodeMap.Contains(visitor);
            }

            public bool Contains(ElementFactory item)
            {
                // Looks up the slot for the item's own branch visitor and compares references. A
                // different item filed under that visitor does not count.
                return nodeMap != null && (object)item == nodeMap[item.Source().Branch().Visitor()];
            }

            public ElementFactory Get(NodeVisitor visitor)
            {
                ElementFactory item = this[visitor];
                // Unlike the indexer, Get treats a missing visitor as an error.
                if (item == null)
                {
                    throw new ArgumentException();
                }
                return item;
            }

            public event NodeListHandler Adding
            {
                // Adding, Added, Removing and Removed discard their subscribers and are never
                // raised.
                add { }
                remove { }
            }

            public event NodeListHandler Added
            {
                add { }
                remove { }
            }

            public event NodeListHandler Removing
            {
                add { }
                remove { }
            }

            public event NodeListHandler Removed
            {
                add { }
                remove { }
            }

            public event NodeListEventHandler Attaching
            {
                // EventList.Add returns the list to keep, and changeHandlers starts null, so the
                // result is stored back.
                add { changeHandlers = EventList.Add(changeHandlers, EventList.AttachingKey, value); }
                remove { EventList.Remove(changeHandlers, EventList.AttachingKey, value); }
            }

            public event NodeListEventHandler Attached
            {
                add { changeHandlers = EventList.Add(changeHandlers, EventList.AttachedKey, value); }
                remove { EventList.Remove(changeHandlers, EventList.AttachedKey, value); }
            }

            public event NodeListEventHandler Detaching
            {
                add { changeHandlers = EventList.Add(changeHandlers, EventList.DetachingKey, value); }
                remove { EventList.Remove(changeHandlers, EventList.DetachingKey, value); }
            }

            public event NodeListEventHandler Detached
            {
                add { changeHandlers = EventList.Add(changeHandlers, EventList.DetachedKey, value); }
                remove { EventList.Remove(changeHandlers, EventList.DetachedKey, value); }
            }

            protected virtual void RaiseAttaching(ElementFactory item)
            {
                // Handlers registered under the Attaching key receive this store and the item.
                EventList.Raise(changeHandlers, EventList.AttachingKey, this, item);
            }

            protected virtual void RaiseAttached(ElementFactory item)
            {
                EventList.Raise(changeHandlers, EventList.AttachedKey, this, item);
            }

            protected virtual void RaiseDetaching(ElementFactory item)
            {
                EventList.Raise(changeHandlers, EventList.DetachingKey, this, item);
            }

            protected virtual void RaiseDetached(ElementFactory item)
            {
                EventList.Raise(changeHandlers, EventList.DetachedKey, this, item);
            }

            internal void Attach(NodeVisitor visitor, ElementFactory item)
            {
                // Attaching is raised before the item is activated and stored, so handlers see the
                // map without it. A visitor already in the map makes Add throw ArgumentException
                // after those steps have run.
                this.RaiseAttaching(item);
                if (nodeMap == null)
                {
                    nodeMap = new HybridDictionary();
                }
                // Only an active list activates a new item; otherwise ActivateAll does it later.
                if (owner.IsActive())
                {
                    item.Activate();
                }
                nodeMap.Add(visitor, item);
            }

            internal void MarkAttached(NodeVisitor visitor, ElementFactory item)
            {
                // Attached and Detaching only raise events; the map changes only in Attach and
                // Detach.
                this.RaiseAttached(item);
            }

            internal void MarkDetaching(NodeVisitor visitor, ElementFactory item)
            {
                this.RaiseDetaching(item);
            }

            internal void Detach(NodeVisitor visitor, ElementFactory item)
            {
                // Deactivates only when the list is active, matching Attach, then removes the
                // visitor's slot. Detached is raised even when no map exists.
                if (nodeMap != null)
                {
                    if (owner.IsActive())
                    {
                        item.Deactivate();
                    }
                    nodeMap.Remove(visitor);
                }
                this.RaiseDetached(item);
            }

            internal void ActivateAll()
            {
                if (nodeMap != null)
                {
                    // The map's values are enumerated directly, so an Activate that adds or
                    // removes entries of this map would make the enumerator throw
                    // InvalidOperationException.
                    foreach (object item in nodeMap.Values)
                    {
                        ((ElementFactory)item).Activate();
                    }
                }
            }

            internal void DeactivateAll()
            {
                if (nodeMap != null)
                {
                    foreach (object item in nodeMap.Values)
                    {
                        ((ElementFactory)item).Deactivate();
                    }
                }
            }

            static NodeListStore()
            {
                // Capacity one keeps the shared empty list small; in this class it is only
                // enumerated.
                emptyList = new ArrayList(1);
            }
        }
    }
}
