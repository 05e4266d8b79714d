using System;
using App.Panels;

namespace App.Tree
{
    /// <summary>
    /// Represents a control that displays a tree of items.
    /// </summary>
    public partial class TreeHostControl : System.Windows.Controls.UserControl
    {

        private TreeItem rootItem;

        private EventHandler selectionChanged;
        private EventHandler contentChanged;

        private int suspendCount;
        private TreeItem currentItem;

        private EventHandler expansionChanged;
        private EventHandler focusChanged;

        /// <summary>
        /// Creates a control.
        /// </summary>
        public TreeHostControl()
        {
            // The root panel is linked to this control before any item is added. InsertItem then
            // passes this control on as the owner of every item added below it.
            rootItem = new ItemPanel();
            rootItem.SetOwnerTree(this);
            this.asm = this.CreateRootItem();
            // The synchronizer's clear and add requests rebuild the root panel. Its selection and
            // content changes are passed on as this control's events.
            this.asm.C(new EventHandler(this.OnClearRequested));
            this.asm.D(new EventHandler(this.OnAddRequested));
            ((Bindings.ITreeContentHolder)this.asm).A(new EventHandler(this.OnSynchronizerSelectionChanged));
            this.asm.B(new EventHandler(this.OnSynchronizerContentChanged));
            
            // The root panel's view is wrapped in a scroll viewer, so a tall or wide tree scrolls
            // instead of being clipped.
            System.Windows.Controls.ScrollViewer viewer = new System.Windows.Controls.ScrollViewer();
            viewer.Content = rootItem.GetView();
            viewer.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
            viewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
            this.Content = viewer;
        }

        /// <summary>
        /// Creates the synchronizer of the control.
        /// </summary>
        protected virtual NodeSynchronizer CreateRootItem()
        {
            return new NodeSynchronizer();
        }

        /// <summary>
        /// Removes all items from the root panel.
        /// </summary>
        private void OnClearRequested(object sender, EventArgs e)
        {
            // A root panel that is already empty is left alone. Clear suspends and resumes
            // updates, so it makes one layout request at most.
            if (rootItem.GetChildCollection().Count > 0)
            {
                rootItem.GetChildCollection().Clear();
            }
        }

        /// <summary>
        /// Adds the current view of the synchronizer to the root panel.
        /// </summary>
        private void OnAddRequested(object sender, EventArgs e)
        {
            // A null current view is skipped, so the root panel never receives a null child.
            if (this.asm.GetCurrentView() != null)
            {
                rootItem.GetChildCollection().Add2(this.asm.GetCurrentView());
            }
        }

        /// <summary>
        /// Returns the content.
        /// </summary>
        public App.Panels.TreeHostContent GetContent()
        {
            return ((Bindings.ITreeContentHolder)this.asm).A();
        }

        /// <summary>
        /// Sets the content.
        /// </summary>
        public void SetContent(App.Panels.TreeHostContent content)
        {
            ((Bindings.ITreeContentHolder)this.asm).A(content);
        }

        /// <summary>
        /// Passes on the selection change of the synchronizer.
        /// </summary>
        private void OnSynchronizerSelectionChanged(object sender, EventArgs e)
        {
            this.RaiseSelectionChanged(e);
        }

        /// <summary>
        /// Passes on the content change of the synchronizer.
        /// </summary>
        private void OnSynchronizerContentChanged(object sender, EventArgs e)
        {
            this.RaiseContentChanged(e);
        }

        /// <summary>
        /// Attaches a new handler of the selection change.
        /// </summary>
        public void AddSelectionChanged(EventHandler handler)
        {
            // This adds a handler without a lock. The new delegate is stored only if the field
            // still holds the value that was read, and otherwise the loop retries with the newer
            // value.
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
        /// Removes the specified handler of the selection change.
        /// </summary>
        public void RemoveSelectionChanged(EventHandler handler)
        {
            // This is the lock-free removal. Removing a handler that is not attached leaves the
            // list unchanged.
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
        /// Attaches a new handler of the content change.
        /// </summary>
        public void AddContentChanged(EventHandler handler)
        {
            // Same lock-free add pattern as for the selection change.
            EventHandler current;
            EventHandler previous;
            current = this.contentChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.contentChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Removes the specified handler of the content change.
        /// </summary>
        public void RemoveContentChanged(EventHandler handler)
        {
            // Same lock-free removal pattern as for the selection change.
            EventHandler current;
            EventHandler previous;
            current = this.contentChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.contentChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Invokes handlers of the selection change.
        /// </summary>
        protected virtual void RaiseSelectionChanged(EventArgs e)
        {
            // With no handlers attached the field is null, so raising the event does nothing.
            if ((object)this.selectionChanged != null)
            {
                this.selectionChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes handlers of the content change.
        /// </summary>
        protected virtual void RaiseContentChanged(EventArgs e)
        {
            if ((object)this.contentChanged != null)
            {
                this.contentChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Begins updating the tree.
        /// </summary>
        public virtual void BeginSuspend()
        {
            // This is a nesting counter. Every BeginSuspend must be paired with one EndSuspend, or
            // layout requests stay blocked.
            this.suspendCount++;
        }

        /// <summary>
        /// Finishes updating the tree.
        /// </summary>
        public virtual void EndSuspend()
        {
            // Only the call that brings the counter back to exactly zero flushes. Inner pairs of
            // nested calls do not.
            this.suspendCount--;
            if (this.suspendCount == 0)
            {
                this.FlushUpdates();
            }
        }

        /// <summary>
        /// Requests the layout update unless the updating is suspended.
        /// </summary>
        public virtual void FlushUpdates()
        {
            // While the counter is not zero, requests are dropped rather than queued. The single
            // flush in EndSuspend covers all of them.
            if (this.suspendCount == 0)
            {
                this.rootItem.RequestLayoutUpdate(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Makes the previous sibling of the current item current.
        /// </summary>
        public void SelectPrevious()
        {
            // With no current item, or at the first child, nothing changes.
            if (this.GetCurrentItem() != null && this.GetCurrentItem().GetPreviousSibling() != null)
            {
                this.SetCurrentItem(this.GetCurrentItem().GetPreviousSibling());
            }
        }

        /// <summary>
        /// Makes the next sibling of the current item current.
        /// </summary>
        public void SelectNext()
        {
            // With no current item, or at the last child, nothing changes.
            if (this.GetCurrentItem() != null && this.GetCurrentItem().GetNextSibling() != null)
            {
                this.SetCurrentItem(this.GetCurrentItem().GetNextSibling());
            }
        }

        /// <summary>
        /// Returns the current item.
        /// </summary>
        public TreeItem GetCurrentItem()
        {
            return this.currentItem;
        }

        /// <summary>
        /// Sets the new current item.
        /// </summary>
        public void SetCurrentItem(TreeItem item)
        {
            // Setting the item that is already current raises no events.
            if (this.currentItem == item)
            {
                return;
            }
            // This is raised before any state changes, so handlers still see the old current item.
            this.RaiseExpansionChanged(System.EventArgs.Empty);
            if (this.currentItem != null)
            {
                TreeItem previous;
                previous = this.currentItem;

                ItemEventArgs previousArgs;
                previousArgs = new ItemEventArgs(this.currentItem);
                // The handler is detached first. Otherwise a later owner change of the old item
                // would clear whatever item is current by then. A new delegate with the same
                // target and method compares equal, so the removal matches.
                this.currentItem.RemoveSelectionChanged(new EventHandler(this.OnCurrentItemOwnerChanged));
                this.currentItem.SetIsSelected(false);
                this.currentItem.OnStateChanged();
                // The field is cleared before the ancestors are notified, so their handlers see no
                // current item.
                this.currentItem = null;

                // The walk goes from the old item up through every parent panel to the root. For
                // example, an item in a panel under the root produces three notifications, and
                // each panel can drop its highlight.
                for (; previous != null; previous = previous.GetParentPanel())
                {
                    previous.NotifyContainerChanged(previousArgs);
                }
            }
            if (item != null)
            {
                this.currentItem = item;
                // While the item is current, a change of its owner control clears the current item
                // through OnCurrentItemOwnerChanged.
                this.currentItem.AddSelectionChanged(new EventHandler(this.OnCurrentItemOwnerChanged));
                this.currentItem.SetIsSelected(true);
                this.currentItem.OnStateChanged();

                TreeItem next;
                next = this.currentItem;

                ItemEventArgs nextArgs;
                nextArgs = new ItemEventArgs(this.currentItem);
                // Every ancestor up to the root is told about the new item, so panels on its
                // branch can show a highlight.
                for (; next != null; next = next.GetParentPanel())
                {
                    next.NotifyContainerChanged(nextArgs);
                }
            }
            // This is raised after all state changes, so handlers see the new current item, or
            // null.
            this.RaiseFocusChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Attaches a new handler that is invoked before the current item changes.
        /// </summary>
        public void AddExpansionChanged(EventHandler handler)
        {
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
        /// Removes the specified handler that is invoked before the current item changes.
        /// </summary>
        public void RemoveExpansionChanged(EventHandler handler)
        {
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
        /// Attaches a new handler that is invoked after the current item changes.
        /// </summary>
        public void AddFocusChanged(EventHandler handler)
        {
            EventHandler current;
            EventHandler previous;
            current = this.focusChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.focusChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Removes the specified handler that is invoked after the current item changes.
        /// </summary>
        public void RemoveFocusChanged(EventHandler handler)
        {
            EventHandler current;
            EventHandler previous;
            current = this.focusChanged;
            do
            {
                previous = current;
                EventHandler updated;
                updated = (EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.focusChanged, updated, previous);
            }
            while (current != (object)previous);
        }

        /// <summary>
        /// Invokes handlers that are called before the current item changes.
        /// </summary>
        protected virtual void RaiseExpansionChanged(EventArgs e)
        {
            if ((object)this.expansionChanged != null)
            {
                this.expansionChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Invokes handlers that are called after the current item changes.
        /// </summary>
        protected virtual void RaiseFocusChanged(EventArgs e)
        {
            if ((object)this.focusChanged != null)
            {
                this.focusChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Clears the current item when its owner control changes.
        /// </summary>
        private void OnCurrentItemOwnerChanged(object sender, EventArgs e)
        {
            // This clears the current item and raises the before and after events.
            this.SetCurrentItem(null);
        }

        /// <summary>
        /// Checks the parent of the specified item.
        /// </summary>
        public void ValidateItemParent(TreeItem item)
        {
            // The result of the cast is discarded.
            _ = item.GetParentPanel() as ItemPanel;
        }
    } 
}
