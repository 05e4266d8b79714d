/*
 * Wraps another IBatchCollection and passes every collection and query call to it. It also keeps
 * three shared event handlers subscribed on the ConnectorDragging.Cursor of each member that is an
 * ElementSource.IVertexHolder. Adding calls inner first and then attaches. Remove and Clear detach
 * only what inner held, while ReplaceAll detaches from every item passed. Separately, TryPair and
 * Flush keep at most one pending cursor-and-context pair and link it in both directions when
 * flushed.
 */
using XmlParsing;
using System;
using App.Bases;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace App.Contracts
{
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Serializable]
    public partial class Matcher<T0> : IBatchCollection<T0>, System.Collections.IEnumerable where T0 : IChangeContext
    {
        /// <summary>
        /// Set together by TryPair and cleared together by Flush; a null value is F# None.
        /// </summary>
        internal FSharpOption<ConnectorDragging.Cursor> pendingVertex;
        internal FSharpOption<ConnectorDragging.Context> pendingEdge;
        /// <summary>
        /// The same three delegates serve every item: Attach subscribes them on each holder's
        /// cursor and Detach removes them.
        /// </summary>
        internal System.EventHandler<System.EventArgs> removeHandler;
        internal System.EventHandler<System.EventArgs> updateHandler;
        internal System.EventHandler<System.EventArgs> addHandler;

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return inner.GetEnumerator();
        }

        bool System.Collections.Generic.ICollection<T0>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        int System.Collections.Generic.ICollection<T0>.Count
        {
            get
            {
                return inner.Count;
            }
        }

        System.Collections.Generic.IEnumerator<T0> System.Collections.Generic.IEnumerable<T0>.GetEnumerator()
        {
            return inner.GetEnumerator();
        }

        void System.Collections.Generic.ICollection<T0>.Add(T0 item)
        {
            inner.Add(item);
            // Attach runs after inner.Add, so an Add that throws leaves no handlers on the item's
            // cursor.
            this.Attach(item);
        }

        void IBatchCollection<T0>.AddRange(System.Collections.Generic.IEnumerable<T0> items)
        {
            Matcher<T0> self = this;
            // Enumerates items twice, first in inner.AddRange and then in AttachAll, so the
            // sequence must yield the same items on a second pass.
            self.inner.AddRange(items);
            self.AttachAll(items);
        }

        bool System.Collections.Generic.ICollection<T0>.Remove(T0 item)
        {
            Matcher<T0> self = this;
            // An item inner does not hold returns false with no handler change.
            if (self.inner.Remove(item))
            {
            }
            else
            {
                return false;
            }
            self.Detach(item);
            return true;
        }

        void IBatchCollection<T0>.ReplaceAll(System.Collections.Generic.IEnumerable<T0> items)
        {
            Matcher<T0> self = this;
            // Detaches from every passed item whether or not inner held it, enumerating items a
            // second time to do so.
            self.inner.ReplaceAll(items);
            self.DetachAll(items);
        }

        void System.Collections.Generic.ICollection<T0>.Clear()
        {
            Matcher<T0> self = this;
            FSharpList<T0> removed;
            {
                IBatchCollection<T0> current = self.inner;
                // Members are copied into a list before inner.Clear, since an emptied inner would
                // leave nothing to detach from.
                removed = SeqModule.ToList(current);
            }
            self.inner.Clear();
            self.DetachAll(removed);
        }

        bool System.Collections.Generic.ICollection<T0>.Contains(T0 item)
        {
            return inner.Contains(item);
        }

        void System.Collections.Generic.ICollection<T0>.CopyTo(T0[] array, int index)
        {
            inner.CopyTo(array, index);
        }

        System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.Query(Box box, ItemComparer comparer)
        {
            return this.inner.Query(box, comparer);
        }

        System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.Query(Point point, ItemComparer comparer)
        {
            return this.inner.Query(point, comparer);
        }

        System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.QueryRange(double x, double y, ItemComparer comparer)
        {
            return this.inner.QueryRange(x, y, comparer);
        }

        internal void Flush()
        {
            Matcher<T0> self = this;
            // Both options are read before being cleared, and a link is made only when both are
            // Some; a cursor with no context, for instance, is dropped unlinked.
            FSharpOption<ConnectorDragging.Cursor> vertex = self.pendingVertex;
            FSharpOption<ConnectorDragging.Context> edge = self.pendingEdge;
            if (vertex != null)
            {
                FSharpOption<ConnectorDragging.Cursor> someVertex = vertex;
                if (edge != null)
                {
                    FSharpOption<ConnectorDragging.Context> someEdge = edge;
                    ConnectorDragging.Context context = someEdge.Value;
                    ConnectorDragging.Cursor cursor = someVertex.Value;
                    // Linking goes both ways: the context's tag links to the cursor, then the
                    // cursor links to the tag.
                    ConnectorDragging.Tag tag = context.GetTag();
                    tag.Link(cursor);
                    cursor.Link(tag);
                }
            }
            // Both pending values are cleared whether or not a link was made.
            self.pendingEdge = null;
            self.pendingVertex = null;
        }

        /// <summary>
        /// Accepts a pair only when each side accepts the other. On success it replaces any earlier
        /// pending pair without linking that pair; on failure it flushes the earlier pair and
        /// returns false. For example, an accepted TryPair(c1, x1) leaves (c1, x1) pending, and a
        /// rejected TryPair(c2, x2) then links c1 with x1's tag and clears the pending pair.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal bool TryPair(ConnectorDragging.Cursor cursor, ConnectorDragging.Context context)
        {
            Matcher<T0> self = this;
            // && stops after the cursor's test, so the tag's Accepts runs only when the cursor
            // already accepts the tag.
            if (cursor.Accepts(context.GetTag()) && context.GetTag().Accepts(cursor))
            {
                self.pendingVertex = FSharpOption<ConnectorDragging.Cursor>.Some(cursor);
                self.pendingEdge = FSharpOption<ConnectorDragging.Context>.Some(context);
                return true;
            }
            else
            {
                self.Flush();
                return false;
            }
        }

        /// <summary>
        /// Items that are not ElementSource.IVertexHolder are skipped. For a holder,
        /// RuntimeHelpers.CreateEvent builds three events over its cursor, each from its own
        /// adapter pair and converter, and subscribes one handler field to each.
        /// </summary>
        internal void Attach<TItem>(TItem item)
        {
            Matcher<T0> self = this;
            object boxed = item;
            ElementSource.IVertexHolder holder = boxed as ElementSource.IVertexHolder;
            if (holder != null)
            {
                ConnectorDragging.Cursor cursor = holder.F();
                RuntimeHelpers.CreateEvent<System.EventHandler<System.EventArgs>, System.EventArgs>(new ClosureAdapters.AddHandlerAction(cursor), new ClosureAdapters.RemoveHandlerAction(cursor), ClosureAdapters.HandlerConverter.Instance).AddHandler(self.addHandler);
                RuntimeHelpers.CreateEvent<System.EventHandler<System.EventArgs>, System.EventArgs>(new ClosureAdapters.ChangedAction(cursor), new ClosureAdapters.EndAction(cursor), ClosureAdapters.SecondHandlerConverter.Instance).AddHandler(self.updateHandler);
                RuntimeHelpers.CreateEvent<System.EventHandler<System.EventArgs>, System.EventArgs>(new ClosureAdapters.ResetAction(cursor), new ClosureAdapters.ClearAction(cursor), ClosureAdapters.ThirdHandlerConverter.Instance).AddHandler(self.removeHandler);
            }
        }

        /// <summary>
        /// Items that are not holders are skipped; for a holder, the same three handler fields are
        /// unsubscribed from events built over its cursor.
        /// </summary>
        internal void Detach<TItem>(TItem item)
        {
            Matcher<T0> self = this;
            object boxed = item;
            ElementSource.IVertexHolder holder = boxed as ElementSource.IVertexHolder;
            if (holder != null)
            {
                ConnectorDragging.Cursor cursor = holder.F();
                RuntimeHelpers.CreateEvent<System.EventHandler<System.EventArgs>, System.EventArgs>(new ClosureAdapters.StartAction(cursor), new ClosureAdapters.StopAction(cursor), ClosureAdapters.FourthHandlerConverter.Instance).RemoveHandler(self.addHandler);
                RuntimeHelpers.CreateEvent<System.EventHandler<System.EventArgs>, System.EventArgs>(new ClosureAdapters.PauseAction(cursor), new ClosureAdapters.ResumeAction(cursor), ClosureAdapters.FifthHandlerConverter.Instance).RemoveHandler(self.updateHandler);
                RuntimeHelpers.CreateEvent<System.EventHandler<System.EventArgs>, System.EventArgs>(new ClosureAdapters.ShowAction(cursor), new ClosureAdapters.HideAction(cursor), ClosureAdapters.SixthHandlerConverter.Instance).RemoveHandler(self.removeHandler);
            }
        }

        /// <summary>
        /// Attaches the handlers to each of the items.
        /// </summary>
        internal void AttachAll(System.Collections.Generic.IEnumerable<T0> items)
        {
            // Attaches one item at a time, so an exception leaves earlier items attached and later
            // ones not.
            foreach (T0 item in items)
            {
                this.Attach(item);
            }
        }

        /// <summary>
        /// Detaches the handlers from each of the items.
        /// </summary>
        internal void DetachAll(System.Collections.Generic.IEnumerable<T0> items)
        {
            // Detaches one item at a time in the order the sequence yields them.
            foreach (T0 item in items)
            {
                this.Detach(item);
            }
        }

        /// <summary>
        /// The wrapped collection that holds the members; Count, Contains, CopyTo, enumeration and
        /// queries are answered by it alone.
        /// </summary>
        internal IBatchCollection<T0> inner;
    }
}
