using System;
using Commands;

namespace App.Contexts
{
    /// <summary>
    /// The base of a bound collection and of its bound elements: each hosts one element of the
    /// command model, is initialized once, and keeps a modified flag that is set by every change
    /// of its items and cleared by Commit.
    /// </summary>
    public abstract class BindingBase
    {
        private Commands.Element element;
        private bool initialized;
        private bool modified;
        private bool subscribed;

        /// <summary>
        /// The element hosted by this binding, or null before Initialize sets one.
        /// </summary>
        public Commands.Element CurrentElement
        {
            get { return element; }
        }

        public Commands.Element GetElement()
        {
            return element;
        }

        protected void SetElement(Commands.Element value)
        {
            element = value;
        }

        /// <summary>
        /// Whether the items changed since the last Commit.
        /// </summary>
        public bool IsModified
        {
            get { return modified; }
        }

        public void Commit()
        {
            modified = false;
        }

        protected void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Runs Initialize the first time it is called.
        /// </summary>
        public void EnsureInitialized()
        {
            if (!initialized)
            {
                initialized = true;
                Initialize();
            }
        }

        protected virtual void Initialize()
        {
        }

        public virtual BindableCollection AsBindable()
        {
            return null;
        }

        public virtual ObservableNode GetEvents()
        {
            return null;
        }

        protected virtual void OnListChanging(PairChangeEventArgs e)
        {
        }

        protected virtual void OnListChanged(PairChangeEventArgs e)
        {
            SetModified();
        }

        protected virtual void OnItemAdding(ChangeEventArgs e)
        {
        }

        protected virtual void OnItemAdded(ChangeEventArgs e)
        {
            SetModified();
        }

        protected virtual void OnItemRemoving(ChangeEventArgs e)
        {
        }

        protected virtual void OnItemRemoved(ChangeEventArgs e)
        {
            SetModified();
        }

        protected virtual void OnItemMoving(ChangeEventArgs e)
        {
        }

        protected virtual void OnItemMoved(ChangeEventArgs e)
        {
            SetModified();
        }

        protected virtual void OnItemReplacing(ChangeEventArgs e)
        {
            SetModified();
        }

        protected virtual void A(ItemMovedArgs e)
        {
        }

        protected virtual void a(ItemMovedArgs e)
        {
        }

        protected virtual void A(ItemReplacedArgs e)
        {
        }

        protected virtual void a(ItemReplacedArgs e)
        {
        }

        protected virtual void B(ItemReplacedArgs e)
        {
        }

        protected virtual void b(ItemReplacedArgs e)
        {
        }

        protected virtual void A(ClearArgs e)
        {
        }

        protected virtual void A(SortArgs e)
        {
        }

        protected virtual void a(SortArgs e)
        {
        }

        protected virtual void A(FilterArgs e)
        {
        }

        protected virtual void a(FilterArgs e)
        {
        }

        protected virtual void A(GroupArgs e)
        {
        }

        protected virtual void a(GroupArgs e)
        {
        }

        protected virtual void A(SourceRef e)
        {
        }

        protected virtual void a(SourceRef e)
        {
        }

        protected virtual void ClearItems()
        {
        }

        protected virtual void ClearedItems()
        {
        }

        protected virtual void SortItems()
        {
        }

        protected virtual void SortedItems()
        {
        }

        protected virtual void FilterItems()
        {
        }

        protected virtual void FilteredItems()
        {
        }

        /// <summary>
        /// Whether the binding is subscribed to its record store (Attach has run and Detach has
        /// not).
        /// </summary>
        public bool IsSubscribed()
        {
            return subscribed;
        }

        protected void SetSubscribed(bool value)
        {
            subscribed = value;
        }

        /// <summary>Runs once the binding has subscribed to its record store.</summary>
        protected virtual void OnSubscribed()
        {
        }

        /// <summary>Runs once the binding has left its record store.</summary>
        protected virtual void OnUnsubscribed()
        {
        }

        protected virtual void SubscribeItems()
        {
        }

        protected virtual void UnsubscribeItems()
        {
        }
    }
}
