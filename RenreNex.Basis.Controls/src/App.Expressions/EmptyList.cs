/*
 * A single shared empty term sequence and a matching cursor. EmptyList reports a count of zero,
 * copies nothing, and returns EmptyCursor.Instance from both enumeration methods. That cursor
 * never advances and throws InvalidOperationException if its current item is read. Neither type
 * holds state and both constructors are private, so one instance of each serves every caller.
 */
using ModelGraph;
using CodeDomAdapters;
using System;
using System.Collections;

namespace App.Expressions
{
    public class EmptyList : ModelCollection, ITermSequence, IEnumerable, ICollection
    {
        public static readonly EmptyList Instance = new EmptyList();

        private EmptyList()
        {
        }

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
                return 0;
            }
        }

        /// <summary>
        /// There is nothing to copy, so the array and index are left untouched and not checked.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
        }

        public ITermEnumerator GetTermEnumerator()
        {
            return global::CodeDomAdapters.EmptyCursor.Instance;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return global::CodeDomAdapters.EmptyCursor.Instance;
        }
    }
}

namespace CodeDomAdapters
{
    public class EmptyCursor : ITermEnumerator, IEnumerator
    {
        public static readonly EmptyCursor Instance = new EmptyCursor();
        private EmptyCursor()
        {
        }
        public void Reset()
        {
        }

        /// <summary>
        /// Always false, so a loop over this cursor ends before it reads Current.
        /// </summary>
        public bool MoveNext()
        {
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public DataUnit Current()
        {
            throw new InvalidOperationException();
        }

        object IEnumerator.Current
        {
            get
            {
                throw new InvalidOperationException();
            }
        }
    }
}
