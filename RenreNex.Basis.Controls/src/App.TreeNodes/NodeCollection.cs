/*
 * Presents a collection of TreeItem objects as a collection of their layouts. Enumeration and
 * CopyTo both turn each element into item.CreateLayout() on the way out, while Count, SyncRoot and
 * IsSynchronized pass straight through to the wrapped collection. Only the reference is kept, so
 * later changes to the wrapped collection show through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Nodes;

namespace App.TreeNodes;

public class NodeCollection : global::System.Collections.ICollection
{
    private ICollection inner;

    private NodeCollection(ICollection inner)
    {
        this.inner = inner;
    }

    public static NodeCollection Wrap(ICollection inner)
    {
        return new NodeCollection(inner);
    }

    public ICollection Inner()
    {
        return inner;
    }

    public bool IsSynchronized
    {
        get
        {
            return this.inner.IsSynchronized;
        }
    }

    public object SyncRoot
    {
        get
        {
            return this.inner.SyncRoot;
        }
    }

    public int Count
    {
        get
        {
            return this.inner.Count;
        }
    }

    /// <summary>
    /// Writes one layout per element, starting at index. Every element must be a TreeItem or the
    /// cast throws.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
        foreach (TreeItem item in this.inner)
        {
            array.SetValue(item.CreateLayout(), index++);
        }
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return new NodeCollection.NodeEnumerator(this.inner.GetEnumerator());
    }

    private class NodeEnumerator : IEnumerator
    {
        private IEnumerator inner;

        public NodeEnumerator(IEnumerator inner)
        {
            this.inner = inner;
        }

        public void Reset()
        {
            this.inner.Reset();
        }

        public bool MoveNext()
        {
            return this.inner.MoveNext();
        }

        /// <summary>
        /// CreateLayout is called again on every read of Current, because nothing is cached here.
        /// </summary>
        public object Current
        {
            get
            {
                return ((TreeItem)this.inner.Current).CreateLayout();
            }
        }
    }
}
