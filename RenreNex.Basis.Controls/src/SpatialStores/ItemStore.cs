using System;
using System.Collections;
using System.Collections.Generic;
using App.Contracts;

namespace SpatialStores
{
    /// <summary>
    /// The spatial store behind KeyedCollection: it holds observable nodes and finds those whose
    /// item meets an area or a point.
    /// </summary>
    [Serializable]
    public sealed class ItemStore : IEnumerable
    {
        private readonly List<ElementSource.IObservableNode> nodes = new List<ElementSource.IObservableNode>();

        public int Count
        {
            get { return this.nodes.Count; }
        }

        /// <summary>
        /// Adds a node.
        /// </summary>
        public void a(ElementSource.IObservableNode node)
        {
            this.nodes.Add(node);
        }

        /// <summary>
        /// Removes a node; false when it was not stored.
        /// </summary>
        public bool B(ElementSource.IObservableNode node)
        {
            return this.nodes.Remove(node);
        }

        /// <summary>
        /// The nodes whose item meets the area.
        /// </summary>
        public IEnumerable A(Matcher area, ElementSource.EdgeKind kind)
        {
            return this.Find(node => ((Box.IItemVisitor)node).A(area), kind);
        }

        /// <summary>
        /// The nodes whose item holds the point.
        /// </summary>
        public IEnumerable A(ElementSource point, ElementSource.EdgeKind kind)
        {
            return this.Find(node => ((Box.IItemVisitor)node).A(point), kind);
        }

        private IEnumerable Find(Predicate<ElementSource.IObservableNode> test, ElementSource.EdgeKind kind)
        {
            List<ElementSource.IObservableNode> found = this.nodes.FindAll(test);
            if (kind == ElementSource.EdgeKind.unboxed)
            {
                found.Reverse();
            }
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return this.nodes.GetEnumerator();
        }
    }
}
