/*
 * Pairs a source graph with a target graph as an immutable value whose equality and hash depend
 * only on the identity of both graphs.
 */
using System;
using App.Bases;

namespace App.Events
{
    /// <summary>
    /// The two graphs that a selection binds: the nodes bound in one are bound in the other.
    /// </summary>
    [Serializable]
    public sealed class NodeBinding : IEquatable<NodeBinding>
    {
        internal readonly Node source;

        internal readonly Node target;

        public NodeBinding(Node source, Node target)
        {
            this.source = source;
            this.target = target;
        }

        public Node Source
        {
            get { return this.source; }
        }

        public Node Target
        {
            get { return this.target; }
        }

        public bool Equals(NodeBinding other)
        {
            // Compares by reference, not by Node.Equals, so two bindings match only when they hold
            // the same two graph objects in the same roles. A null argument gives false.
            return other != null && object.ReferenceEquals(this.source, other.source) && object.ReferenceEquals(this.target, other.target);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as NodeBinding);
        }

        public override int GetHashCode()
        {
            // Identity hashes keep this in line with the reference equality. Multiplying by 31
            // makes (a, b) and (b, a) hash differently unless both graphs hash alike. Overflow
            // wraps in the default unchecked context.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this.source) * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this.target);
        }
    }
}
