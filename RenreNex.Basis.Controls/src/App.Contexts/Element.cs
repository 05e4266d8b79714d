using Nodes;

namespace App.Contexts
{
    /// <summary>
    /// An element bound to one storage record of a bindable collection. The collection takes it
    /// through its steps in order: attaching (I), bound (a), attached (i), and on removal
    /// detaching (J), unbound (a), detached (j); the registry marks it registered (A).
    /// </summary>
    public abstract class Element : BindingBase
    {
        private readonly BindableCollection collection;
        private readonly IStorageRecord record;
        private bool bound;
        private bool registered;

        protected Element(BindableCollection collection, IStorageRecord record)
        {
            this.collection = collection;
            this.record = record;
        }

        public BindableCollection GetCollection()
        {
            return collection;
        }

        /// <summary>
        /// The record the element is bound to.
        /// </summary>
        public IStorageRecord Record()
        {
            return record;
        }

        public IStorageRecord GetSource()
        {
            return record;
        }

        public bool IsBound()
        {
            return bound;
        }

        /// <summary>
        /// Attaching: the element is initialized before it is bound.
        /// </summary>
        internal void BeginAttach()
        {
            EnsureInitialized();
            OnAttaching();
        }

        internal void SetBound(bool value)
        {
            bound = value;
        }

        internal void EndAttach()
        {
            OnAttached();
        }

        internal void BeginDetach()
        {
            OnDetaching();
        }

        internal void EndDetach()
        {
            OnDetached();
        }

        internal void SetRegistered(bool value)
        {
            registered = value;
        }

        protected virtual void OnAttaching()
        {
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected virtual void OnDetached()
        {
        }
    }
}
