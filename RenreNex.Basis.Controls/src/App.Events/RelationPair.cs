using System;
using App.Bases;
using Microsoft.FSharp.Core;

namespace App.Events
{
    /// <summary>
    /// A relation of a given kind from a source node to a target node.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class RelationPair : IEquatable<RelationPair>, System.Collections.IStructuralEquatable
    {
        internal readonly RelationFunctor kind;

        internal readonly GraphNode source;

        internal readonly GraphNode target;

        public RelationPair(RelationFunctor kind, GraphNode source, GraphNode target)
        {
            this.kind = kind;
            this.source = source;
            this.target = target;
        }

        public RelationFunctor Kind
        {
            get { return this.kind; }
        }

        public GraphNode Source
        {
            get { return this.source; }
        }

        public GraphNode Target
        {
            get { return this.target; }
        }

        /// <summary>
        /// Whether the relation stands among the relations of its source.
        /// </summary>
        public bool IsValid()
        {
            return this.source.Owner().Contains(this);
        }

        /// <summary>
        /// Relates the two nodes; false when the cardinality of the kind does not allow it or
        /// the relation already stands.
        /// </summary>
        public bool TryApply()
        {
            if (this.IsValid() || !this.source.Owner().CanAdd(this))
            {
                return false;
            }
            this.source.Owner().Add(this);
            return true;
        }

        /// <summary>
        /// Relates the two nodes, and fails when the cardinality of the kind does not allow it.
        /// </summary>
        public void Apply()
        {
            if (!this.TryApply() && !this.IsValid())
            {
                throw new InvalidOperationException("The relation " + this.kind.GetLabel() + " breaks its cardinality");
            }
        }

        public bool Equals(RelationPair other)
        {
            if (other == null)
            {
                return false;
            }
            return this.kind.Equals(other.kind) && object.ReferenceEquals(this.source, other.source) && object.ReferenceEquals(this.target, other.target);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as RelationPair);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comparer)
        {
            return this.Equals(obj as RelationPair);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comparer)
        {
            return this.GetHashCode();
        }

        public override int GetHashCode()
        {
            int hash = this.kind.GetHashCode();
            hash = hash * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this.source);
            hash = hash * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this.target);
            return hash;
        }

        public override string ToString()
        {
            return this.source.GetName() + " -" + this.kind.GetLabel() + "-> " + this.target.GetName();
        }
    }
}
