/*
 * Turns an enumerator of observable nodes into an enumerator of T0. For each node, it reads the
 * value stored under key in the dictionary the node's A() returns and unboxes that value to T0.
 * MoveNext and Reset pass straight to the source, and nothing is cached, so every read of Current
 * looks the value up again.
 */
using App.Bases;
using Microsoft.FSharp.Core;
using System.Collections.Generic;

namespace App.Contracts
{
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [System.Serializable]
    internal class ChangeSink<T0> : System.Collections.Generic.IEnumerator<T0>, System.Collections.IEnumerator where T0 : IChangeContext
    {
        internal object key;
        internal System.Collections.IEnumerator source;

        internal ChangeSink(System.Collections.IEnumerator source, object key)
        {
            this.source = source;
            this.key = key;
        }

        void System.Collections.IEnumerator.Reset()
        {
            source.Reset();
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            return source.MoveNext();
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                // Throws InvalidCastException if the source yields anything other than an
                // ElementSource.IObservableNode.
                ElementSource.IObservableNode node = (ElementSource.IObservableNode)source.Current;
                System.Collections.IDictionary values = node.A();
                object value = values[key];
                return value;
            }
        }

        T0 IEnumerator<T0>.Current
        {
            get
            {
                return LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<T0>(((ElementSource.IObservableNode)source.Current).A()[key]);
            }
        }

        /// <summary>
        /// Does nothing; the wrapped source enumerator is left as it is.
        /// </summary>
        void System.IDisposable.Dispose()
        {
        }

    }
}
