/*
 * A cursor over a NodeCollection, optionally filtered, that follows the peer slot chosen by the
 * collection's Index(). It keeps two positions: prev is the node it yields and current is the one
 * after it, so advancing shifts current into prev. An optional predicate skips nodes it rejects,
 * and each MoveNext asserts the version captured at construction.
 */
using ModelGraph;
using System;
using System.Collections;
using System.Diagnostics;

namespace CodeDomAdapters
{
    internal class NodeCursor : ITermEnumerator, IEnumerator
    {
        private App.Expressions.NodeCollection list;
        private int version;
        private int offset;
        private NodeBase prev;
        private NodeBase current;
        private TermPredicate filter;

        internal NodeCursor(App.Expressions.NodeCollection list)
        {
            this.list = list;
            this.version = list.Version();
            this.offset = list.Index();
            this.prev = null;
            this.current = null;
            this.filter = null;
        }

        internal NodeCursor(App.Expressions.NodeCollection list, TermPredicate filter)
        {
            this.list = list;
            this.version = list.Version();
            this.offset = list.Index();
            this.prev = null;
            this.current = null;
            this.filter = filter;
        }

        public void Reset()
        {
            prev = null;
            current = null;
        }

        public bool MoveNext()
        {
            Trace.Assert(this.version == list.Version(), "version == list.Version");

            do
            {
                if (current == null)
                {
                    // Example: for A→B with no filter, the first two calls give prev A and then B,
                    // and the third sets prev to B's null peer and returns false. With a filter
                    // rejecting A, the first call loops past A and yields B.
                    prev = (prev == null) ? list.Head() : prev.GetPeer(offset);
                    current = (prev == null) ? null : prev.GetPeer(offset);
                }
                else
                {
                    prev = current;
                    current = prev.GetPeer(offset);
                }
            }
            while (filter != null && prev != null && !filter(prev));

            return prev != null;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public DataUnit Current()
        {
            return prev;
        }

        object IEnumerator.Current
        {
            get
            {
                return prev;
            }
        }
    }
}
