/*
 * A forward cursor over a NodeList that starts before the first node and follows each node's next
 * link.
 */
using ModelGraph;
using System;
using System.Collections;
using System.Diagnostics;

namespace CodeDomAdapters
{
    internal class ListEnumerator : ITermEnumerator, IEnumerator
    {
        private App.Expressions.NodeList list;
        private int version;
        private App.Expressions.NodeBase current;

        internal ListEnumerator(App.Expressions.NodeList list)
        {
            this.list = list;
            // Captured once; Reset does not refresh it, so a list changed after creation still
            // fails the assertion.
            this.version = list.Version();
            this.current = null;
        }

        public void Reset()
        {
            current = null;
        }

        public bool MoveNext()
        {
            Trace.Assert(this.version == list.Version(), "version == list.Version");
            // Example: for A,B the calls yield A, then B, then false. Current returns null before
            // the first call and after the end.
            current = (current == null) ? list.First() : current.next;
            return current != null;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public DataUnit Current()
        {
            return current;
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }
    }
}
