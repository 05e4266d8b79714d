/*
 * Abstract base for a record collection that keeps seven separate handler lists and leaves storage
 * (count, membership, copying, enumeration) to derived classes. Each list changes only through its
 * Attach/Detach pair, which swaps the field in a compare-exchange loop so that concurrent calls do
 * not lose each other's changes. A notification runs from an internal Raise method to the matching
 * virtual On method, which invokes one handler list with this collection as sender and an
 * ItemEventArgs wrapping the record. Derived classes override the On methods and call base to keep
 * the handlers firing.
 */
using System;
using System.Collections;
using System.Threading;
using App.Core;

namespace App.Adapters
{
    #region Basis

    /// <summary>
    /// Represents an abstract observable collection of records.
    /// </summary>
    public abstract class ObservableCollectionBase : IObservableList, ICollection
    {
        /// <summary>
        /// Each field holds the combined delegate of its attached handlers, or null when none are
        /// attached; it is written only by the compare-exchange loops below.
        /// </summary>
        private ValueChangedHandler onAdded;
        private ValueChangedHandler onRemoved;
        private ValueChangedHandler onMoved;
        private ValueChangedHandler onSorted;
        private ValueChangedHandler onFiltered;
        private ValueChangedHandler onRefreshed;
        private ValueChangedHandler onCleared;

        /// <summary>
        /// Storage members that derived classes supply; Contains takes an IRecord rather than an
        /// object.
        /// </summary>
        public abstract bool IsSynchronized { get; }
        public abstract object SyncRoot { get; }
        public abstract int Count { get; }
        public abstract bool Contains(IRecord value);
        public abstract void CopyTo(Array array, int index);
        public abstract IEnumerator GetEnumerator();

        /// <summary>
        /// Adds a handler without a lock. Example: with onAdded null, two threads attach A and B at
        /// once; the first swaps null for A, the second's exchange fails and returns A, so it
        /// loops, combines A with B and swaps that in.
        /// </summary>
        public void AttachOnAdded(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onAdded;
            ValueChangedHandler original;

            do
            {
                original = current;
                // Combine with a null original returns value alone, and with a null value returns
                // original, so attaching null leaves the list as it was.
                ValueChangedHandler combined = (ValueChangedHandler)Delegate.Combine(original, value);
                // CompareExchange returns the field as it was before the call, and the swap
                // happened only if that equals original; the loop's cast to object makes the test
                // a reference comparison, because delegate == compares invocation lists.
                current = Interlocked.CompareExchange(ref this.onAdded, combined, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Delegate.Remove takes out the last occurrence of value's invocation list; if it is not
        /// attached, original comes back unchanged and the loop ends after one exchange, and
        /// removing the only handler leaves the field null.
        /// </summary>
        public void DetachOnAdded(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onAdded;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler removed = (ValueChangedHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.onAdded, removed, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Same compare-exchange pattern as AttachOnAdded, applied to onRemoved.
        /// </summary>
        public void AttachOnRemoved(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onRemoved;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler combined = (ValueChangedHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref this.onRemoved, combined, original);
            }
            while (current != (object)original);
        }

        public void DetachOnRemoved(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onRemoved;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler removed = (ValueChangedHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.onRemoved, removed, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Same pattern for onMoved; OnItemMoved invokes these handlers.
        /// </summary>
        public void AttachOnMoved(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onMoved;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler combined = (ValueChangedHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref this.onMoved, combined, original);
            }
            while (current != (object)original);
        }

        public void DetachOnMoved(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onMoved;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler removed = (ValueChangedHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.onMoved, removed, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Handlers attached here are invoked by OnItemUpdated.
        /// </summary>
        public void AttachOnSorted(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onSorted;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler combined = (ValueChangedHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref this.onSorted, combined, original);
            }
            while (current != (object)original);
        }

        public void DetachOnSorted(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onSorted;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler removed = (ValueChangedHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.onSorted, removed, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Handlers attached here are invoked by OnItemCompleted.
        /// </summary>
        public void AttachOnFiltered(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onFiltered;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler combined = (ValueChangedHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref this.onFiltered, combined, original);
            }
            while (current != (object)original);
        }

        public void DetachOnFiltered(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onFiltered;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler removed = (ValueChangedHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.onFiltered, removed, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Handlers attached here are invoked by OnItemFailed.
        /// </summary>
        public void AttachOnRefreshed(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onRefreshed;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler combined = (ValueChangedHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref this.onRefreshed, combined, original);
            }
            while (current != (object)original);
        }

        public void DetachOnRefreshed(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onRefreshed;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler removed = (ValueChangedHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.onRefreshed, removed, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Handlers attached here are invoked by OnItemCanceled.
        /// </summary>
        public void AttachOnCleared(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onCleared;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler combined = (ValueChangedHandler)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref this.onCleared, combined, original);
            }
            while (current != (object)original);
        }

        public void DetachOnCleared(ValueChangedHandler value)
        {
            ValueChangedHandler current = this.onCleared;
            ValueChangedHandler original;

            do
            {
                original = current;
                ValueChangedHandler removed = (ValueChangedHandler)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref this.onCleared, removed, original);
            }
            while (current != (object)original);
        }

        /// <summary>
        /// Does nothing when no handler is attached; an override that skips base stops the handlers
        /// attached through AttachOnAdded.
        /// </summary>
        protected virtual void OnItemAdded(IRecord value)
        {
            if (this.onAdded != null)
            {
                this.onAdded(this, new App.Core.ItemEventArgs(value));
            }
        }

        protected virtual void OnItemRemoved(IRecord value)
        {
            if (this.onRemoved != null)
            {
                this.onRemoved(this, new App.Core.ItemEventArgs(value));
            }
        }

        protected virtual void OnItemMoved(IRecord value)
        {
            if (this.onMoved != null)
            {
                this.onMoved(this, new App.Core.ItemEventArgs(value));
            }
        }

        /// <summary>
        /// Invokes the handlers attached through AttachOnSorted.
        /// </summary>
        protected virtual void OnItemUpdated(IRecord value)
        {
            if (this.onSorted != null)
            {
                this.onSorted(this, new App.Core.ItemEventArgs(value));
            }
        }

        /// <summary>
        /// Invokes the handlers attached through AttachOnFiltered.
        /// </summary>
        protected virtual void OnItemCompleted(IRecord value)
        {
            if (this.onFiltered != null)
            {
                this.onFiltered(this, new App.Core.ItemEventArgs(value));
            }
        }

        /// <summary>
        /// Invokes the handlers attached through AttachOnRefreshed.
        /// </summary>
        protected virtual void OnItemFailed(IRecord value)
        {
            if (this.onRefreshed != null)
            {
                this.onRefreshed(this, new App.Core.ItemEventArgs(value));
            }
        }

        /// <summary>
        /// Invokes the handlers attached through AttachOnCleared.
        /// </summary>
        protected virtual void OnItemCanceled(IRecord value)
        {
            if (this.onCleared != null)
            {
                this.onCleared(this, new App.Core.ItemEventArgs(value));
            }
        }

        /// <summary>
        /// Internal entry points that go through the virtual On methods, so any override in a
        /// derived class runs before or around the handlers.
        /// </summary>
        internal void RaiseItemAdded(IRecord value)
        {
            this.OnItemAdded(value);
        }

        internal void RaiseItemRemoved(IRecord value)
        {
            this.OnItemRemoved(value);
        }

        internal void RaiseItemMoved(IRecord value)
        {
            this.OnItemMoved(value);
        }

        internal void RaiseItemUpdated(IRecord value)
        {
            this.OnItemUpdated(value);
        }

        internal void RaiseItemCompleted(IRecord value)
        {
            this.OnItemCompleted(value);
        }

        internal void RaiseItemFailed(IRecord value)
        {
            this.OnItemFailed(value);
        }

        /// <summary>
        /// Ends up invoking the handlers attached through AttachOnCleared.
        /// </summary>
        internal void RaiseItemCanceled(IRecord value)
        {
            this.OnItemCanceled(value);
        }
    }
    #endregion
}
