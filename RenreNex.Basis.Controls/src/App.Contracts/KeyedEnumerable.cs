/*
 * Wraps a query result so that each enumeration yields the T0 values stored under key in the
 * nodes' dictionaries. Every GetEnumerator call hands a fresh source enumerator and the key to a
 * new ChangeSink. Nothing is copied, so the results follow the source as it stands when
 * enumerated.
 */
using App.Bases;
using Microsoft.FSharp.Core;
using System.Collections;
using System.Collections.Generic;

namespace App.Contracts
{
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [System.Serializable]
    internal class KeyedEnumerable<T0> : System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable where T0 : IChangeContext
    {
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ChangeSink<T0>(this.source.GetEnumerator(), this.key);
        }

        System.Collections.Generic.IEnumerator<T0> System.Collections.Generic.IEnumerable<T0>.GetEnumerator()
        {
            return new ChangeSink<T0>(this.source.GetEnumerator(), this.key);
        }

        internal object key;
        internal System.Collections.IEnumerable source;

        internal KeyedEnumerable(System.Collections.IEnumerable source, object key)
        {
            this.source = source;
            this.key = key;
        }
    }
}
