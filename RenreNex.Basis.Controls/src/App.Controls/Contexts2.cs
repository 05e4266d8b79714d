using System.Collections;
using System.Reflection;
using System.Collections.Specialized;
namespace App.Controls;
/// <summary>Represents an abstract parent node that keeps its children.</summary>
public abstract partial class Contexts2 : Events2
{
    private Contexts2.ChildCollection children;

    protected Contexts2(App.TreeNodes.TreeNode node) : base(node)
    {
        children = new Contexts2.ChildCollection(this);
    }
    public override App.TreeNodes.TreeItem CreateCopy()
    {
        return this;
    }
    /// <summary>Gets the children of this node.</summary>
    public override global::Nodes.IItemCollection CreateRenderState()
    {
        return children;
    }
    protected override void OnClosed()
    {
        base.OnClosed();
        if (this.IsAttached())
        {
            children.ActivateEntries();
            return;
        }
        children.DeactivateEntries();
    }
    protected override void OnEnabling()
    {
        throw new System.InvalidOperationException();
    }
    protected override void OnDeactivated()
    {
        throw new System.InvalidOperationException();
    }
    protected override void OnEnabled()
    {
        throw new System.InvalidOperationException();
    }
    protected override void OnDeactivatedAgain()
    {
        throw new System.InvalidOperationException();
    }
    /// <summary>Called before a child is added to this node.</summary>
    protected virtual void OnChildAdded(App.TreeNodes.CacheBase key, ElementNodeBase child)
    {
        children.AddEntry(key, child);
    }
    /// <summary>Called after a child has been added to this node.</summary>
    protected virtual void OnChildRemoved(App.TreeNodes.CacheBase key, ElementNodeBase child)
    {
        children.ReplaceEntry(key, child);
    }
    /// <summary>Called before a child is removed from this node.</summary>
    protected virtual void OnChildAttached(App.TreeNodes.CacheBase key, ElementNodeBase child)
    {
        children.UpdateEntry(key, child);
    }
    /// <summary>Called after a child has been removed from this node.</summary>
    protected virtual void OnChildDetached(App.TreeNodes.CacheBase key, ElementNodeBase child)
    {
        children.RemoveEntry(key, child);
    }
    internal void AddChild(App.TreeNodes.CacheBase key, ElementNodeBase child)
    {
        this.OnChildAdded(key, child);
    }
    internal void RemoveChild(App.TreeNodes.CacheBase key, ElementNodeBase child)
    {
        this.OnChildRemoved(key, child);
    }
    internal void AttachChild(App.TreeNodes.CacheBase key, ElementNodeBase child)
    {
        this.OnChildAttached(key, child);
    }
    internal void DetachChild(App.TreeNodes.CacheBase key, ElementNodeBase child)
    {
        this.OnChildDetached(key, child);
    }
    /// <summary>Represents a collection of children.</summary>
    [DefaultMember("Item")]
    protected partial class ChildCollection : global::Nodes.IItemCollection, App.TreeNodes.IChangeNotifier, System.Collections.ICollection, System.Collections.IEnumerable
    {
        private static System.Collections.IList emptyList;
        private Contexts2 owner;
        private System.Collections.IDictionary entries;
        private System.Collections.IDictionary handlers;

        static ChildCollection()
        {
            emptyList = new System.Collections.ArrayList(1);
        }
        public ChildCollection(Contexts2 owner)
        {
            this.owner = owner;
            entries = null;
            handlers = null;
        }
        /// <summary>Gets a flag indicating whether this collection is synchronized.</summary>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        /// <summary>Gets the object that can be used to synchronize access to this collection.</summary>
        public object SyncRoot
        {
            get
            {
                return owner;
            }
        }
        /// <summary>Gets the count of items in this collection.</summary>
        public int Count
        {
            get
            {
                if (entries == null)
                {
                    return 0;
                }
                return entries.Count;
            }
        }
        /// <summary>
        /// Copies to the specified array starting with the specified index.
        /// </summary>
        /// <param name="array">The specified array.</param>
        /// <param name="index">The specified index.</param>
        public void CopyTo(System.Array array, int index)
        {
            if (entries != null)
            {
                entries.Values.CopyTo(array, index);
            }
        }
        /// <summary>Gets an enumerator for this collection.</summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (entries == null)
            {
                return emptyList.GetEnumerator();
            }
            return entries.Values.GetEnumerator();
        }
        /// <summary>Gets a child for the specified key.</summary>
        /// <param name="key">The specified key.</param>
        /// <returns>Returns the child that has the specified key, or null.</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public App.TreeNodes.TreeItem GetEntry(global::App.TreeNodes.CacheBase key)
        {
            if (entries == null)
            {
                return null;
            }
            return ((App.TreeNodes.TreeItem)entries[key]);
        }
        /// <summary>Returns true if contains a child with the specified key.</summary>
        /// <param name="key">The specified key.</param>
        public bool ContainsKey(App.TreeNodes.CacheBase key)
        {
            return (entries != null && entries.Contains(key));
        }
        /// <summary>Returns true if contains the specified child.</summary>
        /// <param name="item">The specified child.</param>
        public bool Matches(App.TreeNodes.TreeItem item)
        {
            return (entries != null && item == entries[((ViewLink)item.GetOwner()).GetViewDataItem()]);
        }
        /// <summary>Gets a child for the specified key.</summary>
        /// <param name="key">The specified key.</param>
        /// <returns>Returns the child that has the specified key.</returns>
        /// <exception cref="System.ArgumentException">Occurs when there is no child defined for the specified key.</exception>
        public App.TreeNodes.TreeItem GetOrThrow(global::App.TreeNodes.CacheBase key)
        {
            App.TreeNodes.TreeItem item = this.GetEntry(key);
            if (item == null)
            {
                throw new System.ArgumentException();
            }
            return item;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AttachOnStart(App.TreeNodes.ResizeHandler handler)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void DetachOnStart(App.TreeNodes.ResizeHandler handler)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AttachOnStop(App.TreeNodes.ResizeHandler handler)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void DetachOnStop(App.TreeNodes.ResizeHandler handler)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AttachOnPause(App.TreeNodes.ResizeHandler handler)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void DetachOnPause(App.TreeNodes.ResizeHandler handler)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AttachOnResume(App.TreeNodes.ResizeHandler handler)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void DetachOnResume(App.TreeNodes.ResizeHandler handler)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AttachOnOpen(App.TreeNodes.ItemAddedHandler handler)
        {
            handlers = App.TreeNodes.NavigationEvents2.AddHandler(handlers, App.TreeNodes.NavigationEvents2.ActivatedKey, handler);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void DetachOnOpen(App.TreeNodes.ItemAddedHandler handler)
        {
            App.TreeNodes.NavigationEvents2.RemoveHandler(handlers, App.TreeNodes.NavigationEvents2.ActivatedKey, handler);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AttachOnClose(App.TreeNodes.ItemAddedHandler handler)
        {
            handlers = App.TreeNodes.NavigationEvents2.AddHandler(handlers, App.TreeNodes.NavigationEvents2.DeactivatedKey, handler);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void DetachOnClose(App.TreeNodes.ItemAddedHandler handler)
        {
            App.TreeNodes.NavigationEvents2.RemoveHandler(handlers, App.TreeNodes.NavigationEvents2.DeactivatedKey, handler);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AttachOnSave(App.TreeNodes.ItemAddedHandler handler)
        {
            handlers = App.TreeNodes.NavigationEvents2.AddHandler(handlers, App.TreeNodes.NavigationEvents2.UnloadedKey, handler);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void DetachOnSave(App.TreeNodes.ItemAddedHandler handler)
        {
            App.TreeNodes.NavigationEvents2.RemoveHandler(handlers, App.TreeNodes.NavigationEvents2.UnloadedKey, handler);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AttachOnLoad(App.TreeNodes.ItemAddedHandler handler)
        {
            handlers = App.TreeNodes.NavigationEvents2.AddHandler(handlers, App.TreeNodes.NavigationEvents2.ChangedKey, handler);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void DetachOnLoad(App.TreeNodes.ItemAddedHandler handler)
        {
            App.TreeNodes.NavigationEvents2.RemoveHandler(handlers, App.TreeNodes.NavigationEvents2.ChangedKey, handler);
        }

        /// <summary>Notifies the listeners before the specified child is added.</summary>
        protected virtual void RaiseItemAdded(App.TreeNodes.TreeItem item)
        {
            App.TreeNodes.NavigationEvents2.RaiseEvent(handlers, App.TreeNodes.NavigationEvents2.ActivatedKey, this, item);
        }

        /// <summary>Notifies the listeners after the specified child has been added.</summary>
        protected virtual void RaiseItemRemoved(App.TreeNodes.TreeItem item)
        {
            App.TreeNodes.NavigationEvents2.RaiseEvent(handlers, App.TreeNodes.NavigationEvents2.DeactivatedKey, this, item);
        }

        /// <summary>Notifies the listeners before the specified child is removed.</summary>
        protected virtual void RaiseItemChanged(App.TreeNodes.TreeItem item)
        {
            App.TreeNodes.NavigationEvents2.RaiseEvent(handlers, App.TreeNodes.NavigationEvents2.UnloadedKey, this, item);
        }

        /// <summary>Notifies the listeners after the specified child has been removed.</summary>
        protected virtual void RaiseCountChanged(App.TreeNodes.TreeItem item)
        {
            App.TreeNodes.NavigationEvents2.RaiseEvent(handlers, App.TreeNodes.NavigationEvents2.ChangedKey, this, item);
        }

        /// <summary>Adds the specified child.</summary>
        internal void AddEntry(App.TreeNodes.CacheBase key, App.TreeNodes.TreeItem item)
        {
            this.RaiseItemAdded(item);
            if (entries == null)
            {
                entries = new System.Collections.Specialized.HybridDictionary();
            }
            if (owner.IsAttached())
            {
                item.SetAttached(true);
            }
            entries.Add(key, item);
        }
        internal void ReplaceEntry(App.TreeNodes.CacheBase key, App.TreeNodes.TreeItem item)
        {
            this.RaiseItemRemoved(item);
        }
        internal void UpdateEntry(App.TreeNodes.CacheBase key, App.TreeNodes.TreeItem item)
        {
            this.RaiseItemChanged(item);
        }
        /// <summary>Removes the specified child.</summary>
        internal void RemoveEntry(App.TreeNodes.CacheBase key, App.TreeNodes.TreeItem item)
        {
            if (entries != null)
            {
                if (owner.IsAttached())
                {
                    item.SetAttached(false);
                }
                entries.Remove(key);
            }
            this.RaiseCountChanged(item);
        }
        /// <summary>
        /// Attaches all children of the parent node.
        /// </summary>
        internal void ActivateEntries()
        {
            if (entries != null)
            {
                foreach (App.TreeNodes.TreeItem item in entries.Values)
                {
                    item.SetAttached(true);
                }
            }
        }
        /// <summary>
        /// Detaches all children of the parent node.
        /// </summary>
        internal void DeactivateEntries()
        {
            if (entries != null)
            {
                foreach (App.TreeNodes.TreeItem item in entries.Values)
                {
                    item.SetAttached(false);
                }
            }
        }
    }
}
