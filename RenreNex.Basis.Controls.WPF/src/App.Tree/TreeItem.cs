using System;
using App.Panels;

namespace App.Tree
{
    /// <summary>
    /// Represents an item of the tree which can be displayed in a control.
    /// </summary>
    public abstract class TreeItem : System.IDisposable
    {
        /// <summary>
        /// True if the object is disposed.
        /// </summary>
        private bool disposed;
        
        /// <summary>
        /// The control that contains the item.
        /// </summary>
        private TreeHostControl ownerTree;

        /// <summary>
        /// The panel that contains the item.
        /// </summary>
        private ItemPanel parentPanel;

        /// <summary>
        /// True if the item is selected.
        /// </summary>
        private bool selected;

        /// <summary>
        /// Handlers invoked before the owner control changes.
        /// </summary>
        private EventHandler parentChanged;

        /// <summary>
        /// Handlers invoked after the owner control changes.
        /// </summary>
        private EventHandler selectionChanged;

        /// <summary>
        /// Handlers invoked after the parent panel changes.
        /// </summary>
        private EventHandler expansionChanged;

        /// <summary>
        /// Handlers invoked after the selected state changes.
        /// </summary>
        private EventHandler visibilityChanged;

        /// <summary>
        /// Handlers invoked when the layout update is requested.
        /// </summary>
        private EventHandler layoutChanged;

        /// <summary>
        /// Handlers invoked when the current state of an item in the subtree changes.
        /// </summary>
        private ElementChangedHandler containerChanged;

        /// <summary>
        /// Gets the list of children used for adding child items.
        /// </summary>
        public abstract TreeItemCollection GetChildren();

        /// <summary>
        /// Gets the list of children.
        /// </summary>
        public abstract TreeItemCollection GetChildCollection();

        /// <summary>
        /// Gets a UIElement form of the item.
        /// </summary>
        public abstract System.Windows.UIElement GetView();

        /// <summary>
        /// Applies the foreground brush.
        /// </summary>
        public abstract void ApplyForeground(System.Windows.Media.Brush brush);

        /// <summary>
        /// Applies the background brush.
        /// </summary>
        public abstract void ApplyBackground(System.Windows.Media.Brush brush);

        /// <summary>
        /// The index in the parent panel.
        /// </summary>
        private int indexInParent = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeItem" /> class.
        /// </summary>
        protected TreeItem()
        {
        }

        /// <summary>
        /// Disposing.
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing, so ReleaseResources runs at most once.
            if (!this.disposed)
            {
                // The flag is set only after ReleaseResources returns. If it throws, a later
                // Dispose call tries again.
                this.ReleaseResources(true);
                this.disposed = true;
            }
        }

        /// <summary>
        /// Releases the resources.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing)
        {
        }

        /// <summary>
        /// Returns the control where the item is placed.
        /// </summary>
        public TreeHostControl GetOwnerTree()
        {
            return this.ownerTree;
        }

        /// <summary>
        /// Returns the panel that contains the item.
        /// </summary>
        public TreeItem GetParentPanel()
        {
            return this.parentPanel;
        }

        /// <summary>
        /// Returns the next item.
        /// </summary>
        public TreeItem GetNextSibling()
        {
            // An item with no parent panel has no siblings.
            if (this.parentPanel == null)
            {
                return null;
            }
            // This depends on the stored index. ItemPanel updates the indexes of the items after a
            // change only in its RaiseLayoutChanged, so the result matches the list only after the
            // layout pass.
            if (this.indexInParent + 1 < this.parentPanel.GetChildren().Count)
            {
                return this.parentPanel.GetChildren()[this.indexInParent + 1];
            }
            return null;
        }

        /// <summary>
        /// Returns the previous item.
        /// </summary>
        public TreeItem GetPreviousSibling()
        {
            if (this.parentPanel == null)
            {
                return null;
            }
            // An index of 0, or -1 for an item that is not in a panel, gives no previous sibling.
            if (this.indexInParent - 1 >= 0)
            {
                return this.parentPanel.GetChildren()[this.indexInParent - 1];
            }
            return null;
        }

        /// <summary>
        /// Returns true if the item is selected.
        /// </summary>
        public bool IsSelected()
        {
            return this.selected;
        }

        /// <summary>
        /// Makes the item current in its control, or sets the selected state when there is no control.
        /// </summary>
        public void SetSelected(bool value)
        {
            // With an owner control, the item is always made current through the control, whatever
            // the value. Without one, only the flag is set.
            if (ownerTree != null)
            {
                this.ownerTree.SetCurrentItem(this);
            }
            else
            {
                this.SetIsSelected(value);
            }
        }

        /// <summary>
        /// Called when the state of the item changes.
        /// </summary>
        public virtual void OnStateChanged()
        {
        }

        /// <summary>
        /// Attaches a new handler invoked before the owner control changes.
        /// </summary>
        public void AddParentChanged(EventHandler handler)
        {
            // This adds the handler lock-free with the compare-and-swap retry loop.
            EventHandler current;
            EventHandler previous;
            current = this.parentChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.parentChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Removes the specified handler invoked before the owner control changes.
        /// </summary>
        public void RemoveParentChanged(EventHandler handler)
        {
            // This removes the handler lock-free. A handler that is not attached leaves the list
            // unchanged.
            EventHandler current;
            EventHandler previous;
            current = this.parentChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.parentChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Attaches a new handler invoked after the owner control changes.
        /// </summary>
        public void AddSelectionChanged(EventHandler handler)
        {
            // Same lock-free add pattern.
            EventHandler current;
            EventHandler previous;
            current = this.selectionChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.selectionChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Removes the specified handler invoked after the owner control changes.
        /// </summary>
        public void RemoveSelectionChanged(EventHandler handler)
        {
            // Same lock-free removal. TreeHostControl uses this to detach from the item that was
            // current.
            EventHandler current;
            EventHandler previous;
            current = this.selectionChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.selectionChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Attaches a new handler invoked after the parent panel changes.
        /// </summary>
        public void AddExpansionChanged(EventHandler handler)
        {
            // Same lock-free add pattern.
            EventHandler current;
            EventHandler previous;
            current = this.expansionChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.expansionChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Removes the specified handler invoked after the parent panel changes.
        /// </summary>
        public void RemoveExpansionChanged(EventHandler handler)
        {
            // Same lock-free removal pattern.
            EventHandler current;
            EventHandler previous;
            current = this.expansionChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.expansionChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Attaches a new handler invoked after the selected state changes.
        /// </summary>
        public void AddVisibilityChanged(EventHandler handler)
        {
            // Same lock-free add pattern.
            EventHandler current;
            EventHandler previous;
            current = this.visibilityChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.visibilityChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Removes the specified handler invoked after the selected state changes.
        /// </summary>
        public void RemoveVisibilityChanged(EventHandler handler)
        {
            // Same lock-free removal pattern.
            EventHandler current;
            EventHandler previous;
            current = this.visibilityChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.visibilityChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Attaches a new handler invoked when the layout update is requested.
        /// </summary>
        public void AddLayoutChanged(EventHandler handler)
        {
            // Same lock-free add pattern.
            EventHandler current;
            EventHandler previous;
            current = this.layoutChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.layoutChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Removes the specified handler invoked when the layout update is requested.
        /// </summary>
        public void RemoveLayoutChanged(EventHandler handler)
        {
            // Same lock-free removal pattern.
            EventHandler current;
            EventHandler previous;
            current = this.layoutChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.layoutChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Attaches a new handler of state changes in the subtree.
        /// </summary>
        public void AddContainerChanged(ElementChangedHandler handler)
        {
            // Same lock-free add pattern for the subtree handler type.
            ElementChangedHandler current;
            ElementChangedHandler previous;
            current = this.containerChanged;
            do
            {
                previous = current;
                ElementChangedHandler updated;
                updated = (ElementChangedHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.containerChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Removes the specified handler of state changes in the subtree.
        /// </summary>
        public void RemoveContainerChanged(ElementChangedHandler handler)
        {
            // Same lock-free removal pattern for the subtree handler type.
            ElementChangedHandler current;
            ElementChangedHandler previous;
            current = this.containerChanged;
            do
            {
                previous = current;
                ElementChangedHandler updated;
                updated = (ElementChangedHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.containerChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Invokes handlers that are called before the owner control changes.
        /// </summary>
        protected virtual void RaiseParentChanged(EventArgs e)
        {
            // With no handlers the field is null, and nothing is invoked.
            if ((object)this.parentChanged != null)
            {
                this.parentChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes handlers that are called after the owner control changes.
        /// </summary>
        protected virtual void RaiseSelectionChanged(EventArgs e)
        {
            // ItemPanel overrides this to pass the new owner on to its children after the handlers
            // run.
            if ((object)this.selectionChanged != null)
            {
                this.selectionChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes handlers that are called after the parent panel changes.
        /// </summary>
        protected virtual void RaiseExpansionChanged(EventArgs e)
        {
            if ((object)this.expansionChanged != null)
            {
                this.expansionChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes handlers that are called after the selected state changes.
        /// </summary>
        protected virtual void RaiseVisibilityChanged(EventArgs e)
        {
            if ((object)this.visibilityChanged != null)
            {
                this.visibilityChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes handlers that are called when the layout update is requested.
        /// </summary>
        protected virtual void RaiseLayoutChanged(EventArgs e)
        {
            // ItemPanel overrides this to reindex its pending children before the handlers run.
            if ((object)this.layoutChanged != null)
            {
                this.layoutChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes handlers of state changes in the subtree.
        /// </summary>
        protected virtual void RaiseContainerChanged(ItemEventArgs e)
        {
            if ((object)this.containerChanged != null)
            {
                this.containerChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Links the item with the specified control.
        /// </summary>
        internal void SetOwnerTree(TreeHostControl tree)
        {
            // An unchanged owner raises neither event, which also stops the recursion through
            // child panels.
            if (ownerTree == tree)
            {
                return;
            }
            // The before-event sees the old owner and the after-event sees the new one. That order
            // has to stay.
            this.RaiseParentChanged(System.EventArgs.Empty);
            this.ownerTree = tree;
            this.RaiseSelectionChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Links the item with the specified panel.
        /// </summary>
        internal void SetParentPanel(ItemPanel panel)
        {
            // An unchanged panel raises no event.
            if (parentPanel == panel)
            {
                return;
            }
            // Only an after-event exists for the parent panel, so handlers see the new panel.
            this.parentPanel = panel;
            this.RaiseExpansionChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Sets the index in the parent panel.
        /// </summary>
        internal void SetIndexInParent(int index)
        {
            this.indexInParent = index;
        }

        /// <summary>
        /// Sets the selected state.
        /// </summary>
        internal void SetIsSelected(bool value)
        {
            // Only a real change raises the event. Repeated calls with the same value are silent.
            if (this.selected != value)
            {
                this.selected = value;
                this.RaiseVisibilityChanged(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Requests the layout update.
        /// </summary>
        internal void RequestLayoutUpdate(EventArgs e)
        {
            this.RaiseLayoutChanged(e);
        }

        /// <summary>
        /// Notifies about a state change in the subtree.
        /// </summary>
        internal void NotifyContainerChanged(ItemEventArgs e)
        {
            this.RaiseContainerChanged(e);
        }

        /// <summary>
        /// Returns the panel that contains the item.
        /// </summary>
        internal ItemPanel GetHostPanel()
        {
            // This gives the same field as GetParentPanel, typed as ItemPanel for internal
            // reindexing.
            return this.parentPanel;
        }

        /// <summary>
        /// Returns the index of the item in the parent panel.
        /// </summary>
        internal int GetIndexInParent()
        {
            return this.indexInParent;
        }

    }
}
