using System.Collections;
using System.Collections.Generic;

namespace Wrappers
{
    /// <summary>
    /// Enumerates two sequences as one, taking an item from each in turn; when one runs out the
    /// rest of the other follows. Each enumeration reads both sequences afresh.
    /// </summary>
    public class InterleavedEnumerable : IEnumerable
    {
        public InterleavedEnumerable(IEnumerable first, IEnumerable second)
        {
            this.first = first;
            this.second = second;
        }

        public IEnumerator GetEnumerator()
        {
            return Interleave().GetEnumerator();
        }

        private IEnumerable<object> Interleave()
        {
            IEnumerator a = first.GetEnumerator();
            IEnumerator b = second.GetEnumerator();
            bool hasA = a.MoveNext();
            bool hasB = b.MoveNext();
            while (hasA || hasB)
            {
                if (hasA)
                {
                    yield return a.Current;
                    hasA = a.MoveNext();
                }
                if (hasB)
                {
                    yield return b.Current;
                    hasB = b.MoveNext();
                }
            }
        }

        private IEnumerable first;
        private IEnumerable second;
    }
}
