/*
 * Holds one TreeItem as a fixed state plus an optional pending state, and exposes four
 * notifications (loading, loaded, saving, saved) that code in the same assembly triggers through
 * the internal Raise methods. Because setting the pending state and raising are internal, only
 * assembly code such as PageItem moves a node forward. A null pending state means none is set, and
 * the queries then fall back to the fixed state or report false. Subscription goes through
 * explicit Add and Remove methods, each updating its handler field without locks.
 */
using System;
using System.Collections.Generic;
using Core;

namespace App.TreeNodes
{
    public class PageNode
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor; Domain, Tracker and the IsDirty fallback all read through
        /// it.
        /// </summary>
        protected readonly TreeItem state;

        private EventHandler loading = null;
        private EventHandler loaded = null;
        private EventHandler saving = null;
        private EventHandler saved = null;

        /// <summary>
        /// Null means no pending state; only SetPendingState changes it.
        /// </summary>
        private TreeItem pendingState = null;

        #endregion

        #region Constructors

        public PageNode(TreeItem variableEntry)
        {
            this.state = variableEntry;
            this.pendingState = null;
        }

        #endregion

        #region Properties

        public TreeItem State()
        {
            return this.state;
        }

        public IStorageProvider Domain()
        {
            return this.state.GetContext();
        }

        /// <summary>
        /// Goes from the state's owner to its style on every call, and nothing is stored on the
        /// node.
        /// </summary>
        public ItemNode Tracker()
        {
            return this.state.GetOwner().CreateStyle();
        }

        public TreeItem PendingState()
        {
            return this.pendingState;
        }

        public bool HasPendingState()
        {
            return this.pendingState != null;
        }

        public bool IsPendingActive()
        {
            if (this.pendingState == null)
            {
                return false;
            }
            else
            {
                return this.pendingState.IsShown();
            }
        }

        /// <summary>
        /// Dirtiness follows the pending state when one exists and the fixed state otherwise.
        /// </summary>
        public bool IsDirty()
        {
            if (this.pendingState == null)
            {
                return this.state.IsUnreferenced();
            }
            else
            {
                return this.pendingState.IsUnreferenced();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// This is a lock-free add. The handler is combined with the last seen list and published
        /// with CompareExchange only if the field still holds that list. If another thread changed
        /// the field in between, CompareExchange returns the newer list, the reference test fails,
        /// and the loop retries with it, so no concurrent subscription is lost.
        /// </summary>
        public void AddLoading(EventHandler value)
        {
            EventHandler handler2;
            EventHandler original;
            EventHandler handler = this.loading;
            do
            {
                original = handler;
                handler2 = (EventHandler)System.Delegate.Combine(original, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.loading, handler2, original);
            }
            while (!object.ReferenceEquals(handler, original));
        }

        /// <summary>
        /// Uses the same retry loop as AddLoading, but with Delegate.Remove. Removing a handler
        /// that is not subscribed leaves the list as it was, and removing the last handler sets the
        /// field to null.
        /// </summary>
        public void RemoveLoading(EventHandler value)
        {
            EventHandler handler2;
            EventHandler original;
            EventHandler handler = this.loading;
            do
            {
                original = handler;
                handler2 = (EventHandler)System.Delegate.Remove(original, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.loading, handler2, original);
            }
            while (!object.ReferenceEquals(handler, original));
        }

        /// <summary>
        /// Uses the same compare-and-retry scheme as AddLoading, applied to the loaded list.
        /// </summary>
        public void AddLoaded(EventHandler value)
        {
            EventHandler handler2;
            EventHandler original;
            EventHandler handler = this.loaded;
            do
            {
                original = handler;
                handler2 = (EventHandler)System.Delegate.Combine(original, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.loaded, handler2, original);
            }
            while (!object.ReferenceEquals(handler, original));
        }

        /// <summary>
        /// Mirrors RemoveLoading for the loaded list.
        /// </summary>
        public void RemoveLoaded(EventHandler value)
        {
            EventHandler handler2;
            EventHandler original;
            EventHandler handler = this.loaded;
            do
            {
                original = handler;
                handler2 = (EventHandler)System.Delegate.Remove(original, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.loaded, handler2, original);
            }
            while (!object.ReferenceEquals(handler, original));
        }

        /// <summary>
        /// Uses the same compare-and-retry scheme as AddLoading, applied to the saving list.
        /// </summary>
        public void AddSaving(EventHandler value)
        {
            EventHandler handler2;
            EventHandler original;
            EventHandler handler = this.saving;
            do
            {
                original = handler;
                handler2 = (EventHandler)System.Delegate.Combine(original, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.saving, handler2, original);
            }
            while (!object.ReferenceEquals(handler, original));
        }

        /// <summary>
        /// Mirrors RemoveLoading for the saving list.
        /// </summary>
        public void RemoveSaving(EventHandler value)
        {
            EventHandler handler2;
            EventHandler original;
            EventHandler handler = this.saving;
            do
            {
                original = handler;
                handler2 = (EventHandler)System.Delegate.Remove(original, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.saving, handler2, original);
            }
            while (!object.ReferenceEquals(handler, original));
        }

        /// <summary>
        /// Uses the same compare-and-retry scheme as AddLoading, applied to the saved list.
        /// </summary>
        public void AddSaved(EventHandler value)
        {
            EventHandler handler2;
            EventHandler original;
            EventHandler handler = this.saved;
            do
            {
                original = handler;
                handler2 = (EventHandler)System.Delegate.Combine(original, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.saved, handler2, original);
            }
            while (!object.ReferenceEquals(handler, original));
        }

        /// <summary>
        /// Mirrors RemoveLoading for the saved list.
        /// </summary>
        public void RemoveSaved(EventHandler value)
        {
            EventHandler handler2;
            EventHandler original;
            EventHandler handler = this.saved;
            do
            {
                original = handler;
                handler2 = (EventHandler)System.Delegate.Remove(original, value);
                handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.saved, handler2, original);
            }
            while (!object.ReferenceEquals(handler, original));
        }

        /// <summary>
        /// Raises with this node as sender and EventArgs.Empty, and does nothing when there are no
        /// subscribers. Derived classes can override this to act before notifying or instead of it.
        /// </summary>
        protected virtual void OnLoading()
        {
            if (this.loading != null)
            {
                this.loading(this, EventArgs.Empty);
            }
        }

        protected virtual void OnLoaded()
        {
            if (this.loaded != null)
            {
                this.loaded(this, EventArgs.Empty);
            }
        }

        protected virtual void OnSaving()
        {
            if (this.saving != null)
            {
                this.saving(this, EventArgs.Empty);
            }
        }

        protected virtual void OnSaved()
        {
            if (this.saved != null)
            {
                this.saved(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Assigns without checks, so passing null clears the pending state.
        /// </summary>
        internal void SetPendingState(TreeItem value)
        {
            this.pendingState = value;
        }

        /// <summary>
        /// The internal Raise methods let assembly code such as PageItem trigger the protected
        /// virtual handlers, so overrides in derived classes still run.
        /// </summary>
        internal void RaiseLoading()
        {
            this.OnLoading();
        }

        internal void RaiseLoaded()
        {
            this.OnLoaded();
        }

        internal void RaiseSaving()
        {
            this.OnSaving();
        }

        internal void RaiseSaved()
        {
            this.OnSaved();
        }

        #endregion
    }
}
