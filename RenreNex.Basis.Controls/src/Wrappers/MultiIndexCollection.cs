using System;
using System.Collections;
using System.Diagnostics;
using App.Adapters;
using App.Core;
using Priority = App.Core.Priority;

namespace Wrappers
{
    #region Entities

    /// <summary>
    /// Represents a collection of records that may be linked into several lists.
    /// </summary>
    public class MultiIndexCollection : ObservableCollectionBase, IRecordSet
    {
        /// <summary>
        /// This is the primary list and uses slot 0 of every node. Derived classes may add lists at
        /// higher slots.
        /// </summary>
        private NodeList list;

        /// <summary>
        /// Creates a new collection.
        /// </summary>
        public MultiIndexCollection()
        {
            this.list = new NodeList(this, 0);
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread safe).
        /// </summary>
        public override bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public override object SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        public override int Count
        {
            get { return this.list.Count; }
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        public override bool Contains(IRecord value)
        {
            // Records not created by a MultiIndexCollection are not Nodes and report false.
            return this.list.Contains(value as Node);
        }

        /// <summary>
        /// Copies the elements of the <see cref="System.Collections.ICollection"/> to an <see cref="System.Array"/>, starting at a particular <see cref="System.Array"/> index.
        /// </summary>
        public override void CopyTo(Array array, int index)
        {
            this.list.CopyTo(array, index);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through a collection.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Adds a new record into this collection at the default priority and returns it.
        /// </summary>
        public IRecord Add(RunState value)
        {
            // Priority.High is the default, and PriorityConverter shows it as "Normal".
            return this.Add(value, Priority.High, "", "", null);
        }

        /// <summary>
        /// Adds a new record into this collection with the specified priority and returns it.
        /// </summary>
        public IRecord Add(RunState value, Priority priority)
        {
            return this.Add(value, priority, "", "", null);
        }

        /// <summary>
        /// Adds a new record into this collection with the specified priority and returns it.
        /// </summary>
        public IRecord Add(RunState value, Priority priority, IComparable arg)
        {
            return this.Add(value, priority, arg, "", null);
        }

        /// <summary>
        /// Adds a new record into this collection with the specified priority and returns it.
        /// </summary>
        public IRecord Add(RunState value, Priority priority, IComparable arg, IComparable owner)
        {
            return this.Add(value, priority, arg, owner, null);
        }

        /// <summary>
        /// Adds a new record into this collection with the specified priority and returns it.
        /// </summary>
        public IRecord Add(RunState value, Priority priority, IComparable arg, IComparable owner, object result)
        {
            // GetIndexCount is virtual and read when the node is created, so each node gets one
            // link slot per list that the actual derived class uses.
            Node operation = new Node(this.GetIndexCount(), value, priority, arg, owner, result);
            // The owner routes the record's property-change callbacks back to this collection's
            // hooks.
            operation.owner = this;
            // A fresh node is never in the list yet, so Append returns true and the added
            // notification always fires.
            if (this.list.Append(operation))
            {
                this.OnItemAdded(operation);
            }

            return operation;
        }

        /// <summary>
        /// Removes the specified record from this collection.
        /// </summary>
        public void Remove(IRecord value)
        {
            // Records not created by a MultiIndexCollection are ignored without error.
            Node operation = value as Node;

            if (operation != null)
            {
                // The owner is cleared first, so later property changes on the removed record
                // raise no notifications here.
                operation.owner = null;

                if (this.list.Remove(operation))
                {
                    this.OnItemRemoved(operation);
                }
            }
        }

        /// <summary>
        /// Removes all records from this collection.
        /// </summary>
        public void Clear()
        {
            // Records are removed one at a time so that each raises its own removal notification.
            // An empty collection raises nothing.
            while (this.list.First() != null)
            {
                this.Remove(this.list.First());
            }
        }

        /// <summary>
        /// Gets the number of internal lists that each record may belong to.
        /// </summary>
        protected virtual int GetIndexCount()
        {
            return 1;
        }

        /// <summary>
        /// Represents a record linked into the internal lists.
        /// </summary>
        protected class Node : TaskItem
        {
            /// <summary>
            /// This is null while the node is outside any collection. Add sets it and Remove clears
            /// it.
            /// </summary>
            internal MultiIndexCollection owner;

            /// <summary>
            /// Holds the lists that contain this node.
            /// </summary>
            internal NodeList[] lists;

            /// <summary>
            /// Holds the previous nodes.
            /// </summary>
            internal Node[] previous;

            /// <summary>
            /// Holds the next nodes.
            /// </summary>
            internal Node[] next;

            /// <summary>
            /// Creates a new node.
            /// </summary>
            public Node(int factor, RunState value, Priority priority, IComparable arg, IComparable owner, object result)
                : base(value, priority, arg, owner, result)
            {
                // All three arrays have one entry per list, and slot i links the node into the
                // list whose index is i.
                this.lists = new NodeList[factor];
                this.previous = new Node[factor];
                this.next = new Node[factor];
            }

            /// <summary>
            /// Each property hook forwards to a differently named collection hook: category to
            /// moved, priority to updated, description to completed, title to failed and tag to
            /// canceled.
            /// </summary>
            protected override void OnCategoryChanged()
            {
                base.OnCategoryChanged();
                if (this.owner != null)
                {
                    this.owner.OnItemMoved(this);
                }
            }

            protected override void OnPriorityChanged()
            {
                base.OnPriorityChanged();
                if (this.owner != null)
                {
                    this.owner.OnItemUpdated(this);
                }
            }

            protected override void OnDescriptionChanged()
            {
                base.OnDescriptionChanged();
                if (this.owner != null)
                {
                    this.owner.OnItemCompleted(this);
                }
            }

            protected override void OnTitleChanged()
            {
                base.OnTitleChanged();
                if (this.owner != null)
                {
                    this.owner.OnItemFailed(this);
                }
            }

            protected override void OnTagChanged()
            {
                base.OnTagChanged();
                if (this.owner != null)
                {
                    this.owner.OnItemCanceled(this);
                }
            }
        }

        /// <summary>
        /// Represents a doubly linked list of nodes.
        /// </summary>
        protected class NodeList : ICollection
        {
            /// <summary>
            /// Points to the owner collection.
            /// </summary>
            private MultiIndexCollection owner;

            /// <summary>
            /// Identifies an internal list.
            /// </summary>
            private int index;

            /// <summary>
            /// Holds the first node.
            /// </summary>
            private Node head;

            /// <summary>
            /// Holds the last node.
            /// </summary>
            private Node tail;

            /// <summary>
            /// Holds the number of elements in the list.
            /// </summary>
            private int count;

            /// <summary>
            /// Indicates the current version of the list.
            /// </summary>
            private int version;

            /// <summary>
            /// Creates a new list.
            /// </summary>
            public NodeList(MultiIndexCollection owner, int index)
            {
                this.owner = owner;
                this.index = index;
            }

            /// <summary>
            /// Gets a value indicating whether access to the collection is synchronized (thread safe).
            /// </summary>
            public bool IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Gets an object that can be used to synchronize access to the collection.
            /// </summary>
            public object SyncRoot
            {
                get
                {
                    return this.owner;
                }
            }

            /// <summary>
            /// Gets the number of nodes in this list.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.count;
                }
            }

            /// <summary>
            /// Gets the current version of the list.
            /// </summary>
            protected internal int Version()
            {
                return this.version;
            }

            /// <summary>
            /// Gets the list index.
            /// </summary>
            protected internal int Index()
            {
                return this.index;
            }

            /// <summary>
            /// Copies the elements of the <see cref="System.Collections.ICollection"/> to an <see cref="System.Array"/>, starting at a particular <see cref="System.Array"/> index.
            /// </summary>
            public void CopyTo(Array array, int index)
            {
                // Elements are written one after another from index on. If the array is too small,
                // SetValue throws after some elements are already copied.
                foreach (Node item in this)
                {
                    array.SetValue(item, index++);
                }
            }

            /// <summary>
            /// Puts all nodes to the destination list. 
            /// It does NOT modify the content of the records.
            /// </summary>
            public void AppendTo(NodeList dest)
            {
                //All internal lists must be the same
                Trace.Assert(this.index == dest.index, "index == dest.index");

                // An empty source leaves both lists and their versions untouched.
                if (this.count > 0)
                {
                    // The back-pointers must name dest so that Contains and Remove on dest
                    // recognize the moved nodes.
                    NodeList.Relink(this.head, this.index, dest);

                    //Other fields stay the same
                    if (dest.count == 0)
                    {
                        dest.head = this.head;
                        dest.tail = this.tail;
                        dest.count = this.count;
                        dest.version++;
                    }
                    else
                    {
                        // This splices the two chains. For example, a dest with 2 nodes and a
                        // source with 3 yields dest.count 5, and dest.tail becomes the source's
                        // old tail.
                        this.head.previous[this.index] = dest.tail;
                        dest.tail.next[this.index] = this.head;

                        dest.tail = this.tail;//Tail is changed
                        dest.count += this.count;
                        dest.version++;
                    }

                    // The source ends empty. Both versions are bumped, so open enumerators over
                    // either list notice the change.
                    this.head = null;
                    this.tail = null;
                    this.count = 0;
                    this.version ++;
                }
            }

            private static void Relink(Node first, int index, NodeList dest)
            {
                Node operation = first;
                while (operation != null)
                {
                    operation.lists[index] = dest;
                    operation = operation.next[index];
                }
            }

            /// <summary>
            /// Returns an enumerator that can iterate through a collection.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return new NodeEnumerator(this);
            }

            /// <summary>
            /// Gets the first node.
            /// </summary>
            public Node First()
            {
                return this.head;
            }

            /// <summary>
            /// Gets the last node.
            /// </summary>
            public Node Last()
            {
                return this.tail;
            }

            /// <summary>
            /// Determines whether the list contains a specific node.
            /// </summary>
            public bool Contains(Node value)
            {
                // Membership is read from the node's own back-pointer, so the check takes constant
                // time. A node can therefore be in at most one list per index.
                return value != null && value.lists[this.index] == this;
            }

            /// <summary>
            /// Adds a specified node to the end of the list.
            /// </summary>
            public bool Append(Node value)
            {
                if (!this.Contains(value))
                {
                    // A node already in another list with the same index must be removed there
                    // first, because the shared slot cannot hold two lists.
                    Trace.Assert(value.lists[this.index] == null, "value.list [index] == null");

                    value.previous[this.index] = this.tail;
                    value.next[this.index] = null;
                    value.lists[this.index] = this;

                    // A null tail means the list was empty, so the node becomes both head and
                    // tail.
                    if (value.previous[this.index] == null)
                    {
                        this.head = value;
                        this.tail = value;
                    }
                    else
                    {
                        value.previous[this.index].next[this.index] = value;
                        this.tail = value;
                    }

                    this.count ++;
                    this.version ++;

                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Removes a specified node from the list.
            /// </summary>
            /// <returns><b>true</b> if the node is in the list.</returns>
            public bool Remove(Node value)
            {
                // There are four cases: the node is the only node, the head, the tail or in the
                // middle. Head and tail are updated only when the node is at an end.
                if (this.Contains(value))
                {
                    if (value.previous[this.index] == null)
                    {
                        if (value.next[this.index] == null)
                        {
                            this.head = null;
                            this.tail = null;
                        }
                        else
                        {
                            value.next[this.index].previous[this.index] = null;
                            this.head = value.next[this.index];
                        }
                    }
                    else if (value.next[this.index] == null)
                    {
                        value.previous[this.index].next[this.index] = null;
                        this.tail = value.previous[this.index];
                    }
                    else
                    {
                        value.previous[this.index].next[this.index] = value.next[this.index];
                        value.next[this.index].previous[this.index] = value.previous[this.index];
                    }

                    // The links are reset so the node can be appended again, to this list or to
                    // another list with the same index.
                    value.previous[this.index] = null;
                    value.next[this.index] = null;
                    value.lists[this.index] = null;

                    this.count --;
                    this.version ++;

                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Removes all nodes from this list.
            /// </summary>
            public void Clear()
            {
                // Each Remove advances the head, so the loop ends after count iterations.
                while (this.head != null)
                {
                    this.Remove(this.head);
                }
            }
        }

        /// <summary>
        /// Enumerates the nodes of a list.
        /// </summary>
        protected class NodeEnumerator : IEnumerator
        {
            /// <summary>
            /// Target list.
            /// </summary>
            private NodeList List;

            /// <summary>
            /// Target list version.
            /// </summary>
            private int version;

            /// <summary>
            /// Target list index.
            /// </summary>
            private int index;

            /// <summary>
            /// Current node.
            /// </summary>
            private Node current;

            /// <summary>
            /// Reserve node.
            /// </summary>
            private Node next;

            /// <summary>
            /// Implements enumeration.
            /// </summary>
            public NodeEnumerator(NodeList list)
            {
                this.List = list;
                this.version = list.Version();
                this.index = list.Index();
                this.current = null;
                this.next = null;
            }

            /// <summary>
            /// Returns enumerator to the first position.
            /// </summary>
            public void Reset()
            {
                // The next MoveNext starts again at the head. The version captured at creation is
                // not refreshed.
                this.current = null;
                this.next = null;
            }

            /// <summary>
            /// Advances the enumerator to the next node of the list.
            /// </summary>
            public bool MoveNext()
            {
                // Any Append, Remove, AppendTo or Clear since this enumerator was created changes
                // the version and fails this assertion.
                Trace.Assert(version == this.List.Version(), "version == list.Version");

                // next runs one node ahead of current. A null next means the walk is at the start
                // or at the last node, so the link is read from current.
                if (next == null)
                {
                    current = current == null ? this.List.First() : current.next[this.index];
                    next = current == null ? null : current.next[this.index];
                }
                else
                {
                    current = next;
                    next = current.next[this.index];
                }

                return (current != null);
            }

            /// <summary>
            /// Gets current node in the list.
            /// </summary>
            public object Current
            {
                get { return current; }
            }
        }
    }
    #endregion Entities
}
