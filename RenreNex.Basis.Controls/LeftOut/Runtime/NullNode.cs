/*
 * Element key that carries only a scope path. It reports that path, offers empty source and target
 * indexes, and answers false to every capability query. It throws NotSupportedException for its
 * parent, type, container, lifecycle hooks and view. Both indexes are one shared EmptyNodeSet,
 * which returns one shared EmptyCollection for any pair of kinds; that collection has no elements
 * and ignores every event subscription.
 */
using System;
using System.Collections;
using App.Core;
using Elements;
using Keys;

namespace Runtime
{
    public partial class NullNode : ElementKey
    {
        /// <summary>
        /// Internal, so only this assembly creates instances; both base arguments are null.
        /// </summary>
        internal NullNode(ScopePath scope)
            : base(null, null)
        {
            this.scope = scope;
        }

        public override ElementKey ParentElement
        {
            // Throws rather than returning null, so code that walks to a parent must handle this
            // type separately.
            get { throw new NotSupportedException(); }
        }

        public override ElementType Type
        {
            get { throw new NotSupportedException(); }
        }

        public override ElementContainer Container
        {
            get { throw new NotSupportedException(); }
        }

        public override IElementIndex Sources
        {
            // Sources and Targets share the one EmptyNodeSet instance.
            get { return NullNode.EmptyNodeSet.instance; }
        }

        public override IElementIndex Targets
        {
            get { return NullNode.EmptyNodeSet.instance; }
        }

        public sealed override bool IsBound
        {
            // These flags are sealed, so subclasses always report unbound, unshared and not
            // read-only.
            get { return false; }
        }

        public sealed override bool IsShared
        {
            get { return false; }
        }

        public sealed override bool IsReadOnly
        {
            get { return false; }
        }

        public sealed override bool Accepts(ElementKind kind)
        {
            // Accepts and Provides are sealed and reject every kind.
            return false;
        }

        public sealed override bool Provides(ElementKind kind)
        {
            return false;
        }

        public sealed override ScopePath Path
        {
            get { return scope; }
        }

        protected sealed override void OnCreate()
        {
            // Creation, destruction and view creation are sealed to throw, so subclasses cannot
            // give this node a lifecycle or a view.
            throw new NotSupportedException();
        }

        protected sealed override void OnDestroy()
        {
            throw new NotSupportedException();
        }

        protected sealed override ElementFactory CreateView()
        {
            throw new NotSupportedException();
        }

        private partial class EmptyCollection : IElementCollection, ICollection, IEnumerable
        {
            public bool IsSynchronized
            {
                get { return false; }
            }

            public object SyncRoot
            {
                // The same empty ArrayList serves as the lock object and as the source of the
                // enumerator.
                get { return syncRoot; }
            }

            public int Count
            {
                get { return 0; }
            }

            public bool Contains(ElementKey element)
            {
                return false;
            }

            /// <summary>
            /// Copies nothing and leaves the array unchanged for any index.
            /// </summary>
            public void CopyTo(Array array, int index)
            {
            }

            public IEnumerator GetEnumerator()
            {
                return syncRoot.GetEnumerator();
            }

            public event ElementEventHandler ElementAdding
            {
                // Subscriptions to every element event are discarded, since the collection never
                // changes.
                add { }
                remove { }
            }

            public event ElementEventHandler ElementAdded
            {
                add { }
                remove { }
            }

            public event ElementEventHandler ElementRemoving
            {
                add { }
                remove { }
            }

            public event ElementEventHandler ElementRemoved
            {
                add { }
                remove { }
            }

            public event ElementChangeHandler ElementChanging
            {
                add { }
                remove { }
            }

            public event ElementChangeHandler ElementChanged
            {
                add { }
                remove { }
            }

            public event ElementChangeHandler ElementMoving
            {
                add { }
                remove { }
            }

            public event ElementChangeHandler ElementMoved
            {
                add { }
                remove { }
            }

            static EmptyCollection()
            {
                // The static constructor creates one instance and one empty list that serve every
                // use.
                instance = new NullNode.EmptyCollection();
                syncRoot = new ArrayList(1);
            }
        }

        private partial class EmptyNodeSet : IElementIndex
        {
            public IElementCollection this[ElementKind source, ElementKind target]
            {
                // Ignores both kinds and returns the same empty collection for every pair.
                get { return NullNode.EmptyCollection.instance; }
            }

            static EmptyNodeSet()
            {
                instance = new NullNode.EmptyNodeSet();
            }
        }
    }
}
