/*
 * A doubly linked list of nodes in which each node stores its own previous and next links and a
 * source reference to the list holding it. This lets Contains and Remove work without searching.
 * AddLast and Remove keep head, tail and count consistent and bump version. The ListEnumerator
 * returned by both enumeration methods asserts that version is unchanged, so the list must not be
 * modified during enumeration.
 */
using System;
using System.Collections;
using ModelGraph;
using CodeDomAdapters;

namespace App.Expressions
{
    internal class NodeList : ModelCollection, ITermSequence, IEnumerable, ICollection
    {
        private NodeBase head;
        private NodeBase tail;
        private int count;
        /// <summary>
        /// Incremented by every AddLast that appends and every Remove; enumerators compare against
        /// it.
        /// </summary>
        private int version;

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        public int Count
        {
            get
            {
                return count;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Version()
        {
            return version;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public NodeBase First()
        {
            return head;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public NodeBase Last()
        {
            return tail;
        }

        public void AddLast(NodeBase node)
        {
            // Adding a node that is already in this list does nothing, so the node is not moved to
            // the end.
            if (node.source == this)
            {
                return;
            }

            // A node can be in only one list at a time and must be removed from its current list
            // first.
            if (node.source != null)
            {
                throw new InvalidOperationException();
            }

            node.previous = tail;
            node.next = null;
            node.source = this;

            // A null previous means tail was null, so the list was empty and the node becomes both
            // head and tail.
            if (node.previous == null)
            {
                head = node;
                tail = node;
            }
            else
            {
                node.previous.next = node;
                tail = node;
            }

            count++;
            version++;
        }

        public void Remove(NodeBase node)
        {
            if (node.source != this)
            {
                throw new InvalidOperationException();
            }

            // There are four cases: the only node, which empties the list, or the head, the tail,
            // or an interior node. Example: removing B from A,B,C sets A.next to C and C.previous
            // to A, leaving count 2.
            if (node.previous == null)
            {
                if (node.next == null)
                {
                    head = null;
                    tail = null;
                }
                else
                {
                    node.next.previous = null;
                    head = node.next;
                }
            }
            else if (node.next == null)
            {
                node.previous.next = null;
                tail = node.previous;
            }
            else
            {
                node.previous.next = node.next;
                node.next.previous = node.previous;
            }

            // Clearing the links and source lets the node be added to any list again.
            node.previous = null;
            node.next = null;
            node.source = null;
            count--;
            version++;
        }

        public bool Contains(NodeBase node)
        {
            return node.source == this;
        }

        /// <summary>
        /// Nodes are written in list order starting at index. Array.SetValue throws if the array is
        /// too short or has an incompatible element type, and slots written before that stay
        /// written.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ITermEnumerator enumerator = this.GetTermEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    NodeBase node = (NodeBase)enumerator.Current();
                    array.SetValue(node, index++);
                }
            }
            finally
            {
                // The enumerator is disposed only if it implements IDisposable.
                IDisposable disposable = enumerator as IDisposable;

                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        public ITermEnumerator GetTermEnumerator()
        {
            return new global::CodeDomAdapters.ListEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new global::CodeDomAdapters.ListEnumerator(this);
        }
    }
}
