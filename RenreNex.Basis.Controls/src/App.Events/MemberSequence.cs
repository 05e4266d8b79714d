using System;
using System.Collections;
using System.Collections.Generic;
using App.Bases;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Events
{
    /// <summary>
    /// The relations of a node: those it is the source of and those it is the target of. A
    /// relation is kept by both of its ends and is added and removed through its source.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class MemberSequence : IEnumerable<RelationPair>
    {
        internal readonly GraphNode node;

        internal readonly List<RelationPair> items;

        public MemberSequence(GraphNode node)
        {
            this.node = node;
            this.items = new List<RelationPair>();
        }

        /// <summary>
        /// The node whose relations these are.
        /// </summary>
        public GraphNode Node
        {
            get { return this.node; }
        }

        public int Count()
        {
            return this.items.Count;
        }

        public bool Contains(RelationPair pair)
        {
            return this.items.Contains(pair);
        }

        /// <summary>
        /// The relations of the kind that leave the node.
        /// </summary>
        public IEnumerable<RelationPair> Outgoing(RelationFunctor kind)
        {
            return SeqModule.ToList(SeqModule.Filter(new global::XmlParsing.GraphSerializerSetup.OutgoingKindFilter(this, kind), this));
        }

        /// <summary>
        /// The relations of the kind that reach the node.
        /// </summary>
        public IEnumerable<RelationPair> Incoming(RelationFunctor kind)
        {
            return SeqModule.ToList(SeqModule.Filter(new global::XmlParsing.GraphSerializerSetup.IncomingKindFilter(this, kind), this));
        }

        /// <summary>
        /// Whether the cardinality of the relation's kind lets it be added: a one on the source
        /// side allows the target a single relation of that kind in, a one on the target side
        /// allows the source a single relation of that kind out.
        /// </summary>
        public bool CanAdd(RelationPair pair)
        {
            RelationFunctor kind = pair.Kind;
            bool oneSource = kind.IsByKey || kind.IsByName;
            bool oneTarget = kind.IsByKey || kind.IsByPath;
            if (oneTarget && SeqModule.Length(pair.Source.Owner().Outgoing(kind)) > 0)
            {
                return false;
            }
            if (oneSource && SeqModule.Length(pair.Target.Owner().Incoming(kind)) > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a relation of this node to both of its ends and tells the graph of the source.
        /// </summary>
        public void Add(RelationPair pair)
        {
            if (!object.ReferenceEquals(pair.Source, this.node))
            {
                throw new ArgumentException("The relation does not start at the node");
            }
            if (this.Link(pair))
            {
                FSharpOption<Node> graph = this.node.Parent2();
                if (graph != null)
                {
                    graph.Value.RaiseNodeAdded(new ItemChangedArgs(pair));
                }
            }
        }

        /// <summary>
        /// Removes a relation of this node from both of its ends and tells the graph of the source.
        /// </summary>
        public void Remove(RelationPair pair)
        {
            if (this.Unlink(pair))
            {
                FSharpOption<Node> graph = this.node.Parent2();
                if (graph != null)
                {
                    graph.Value.RaiseNodeRemoved(new ItemChangedArgs(pair));
                }
            }
        }

        /// <summary>
        /// Takes the relation out of both ends without telling the graph.
        /// </summary>
        public void DeleteRelation(RelationPair pair)
        {
            this.Unlink(pair);
        }

        /// <summary>
        /// Puts the relation back at both ends, without telling the graph, when both ends belong to
        /// the same graph.
        /// </summary>
        public void CheckRelation(RelationPair pair)
        {
            FSharpOption<Node> sourceGraph = pair.Source.Parent2();
            FSharpOption<Node> targetGraph = pair.Target.Parent2();
            if (sourceGraph != null && targetGraph != null && object.ReferenceEquals(sourceGraph.Value, targetGraph.Value))
            {
                this.Link(pair);
            }
        }

        internal bool Link(RelationPair pair)
        {
            if (this.items.Contains(pair))
            {
                return false;
            }
            this.items.Add(pair);
            MemberSequence other = pair.Target.Owner();
            if (!object.ReferenceEquals(other, this))
            {
                other.items.Add(pair);
            }
            return true;
        }

        internal bool Unlink(RelationPair pair)
        {
            if (!this.items.Remove(pair))
            {
                return false;
            }
            MemberSequence other = object.ReferenceEquals(pair.Source.Owner(), this) ? pair.Target.Owner() : pair.Source.Owner();
            if (!object.ReferenceEquals(other, this))
            {
                other.items.Remove(pair);
            }
            return true;
        }

        public IEnumerator<RelationPair> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }
}
