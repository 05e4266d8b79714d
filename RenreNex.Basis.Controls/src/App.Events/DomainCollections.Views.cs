using System;
using System.Collections;
using System.Collections.Generic;
using App.Bases;
using App.Contracts;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Events
{
/// <summary>
/// The ordinary nodes of a graph, and the relations among them.
/// </summary>
public partial class Graph : IEnumerable<GraphNode> {
    internal readonly Node ParentElement;

    public Graph(Node parent)
    {
        this.ParentElement = parent;
    }

    public IEnumerator<GraphNode> GetEnumerator()
    {
        return ((IEnumerable<GraphNode>)this.ParentElement.Inputs()).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    /// <summary>
    /// The relations that leave the nodes of the graph.
    /// </summary>
    public IEnumerable<RelationPair> Relations()
    {
        return new global::XmlParsing.GraphSerializerSetup.RelatedNodesSequence(this, null, null, null, 0, null);
    }

    public int LinkCount()
    {
        return SeqModule.Length(this.Relations());
    }

    public void AddRange(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.AddInputs(nodes);
    }

    public void AddNodes(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.AddInputs(nodes);
    }

    public void Remove(GraphNode node)
    {
        this.ParentElement.RemoveInputs(new GraphNode[] { node });
    }

    public void Remove(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.RemoveInputs(nodes);
    }

    /// <summary>
    /// Makes prototypes of the graph ordinary nodes.
    /// </summary>
    public void Include(IEnumerable<GraphNode> nodes)
    {
        FSharpList<GraphNode> list = ListModule.OfSeq(nodes);
        this.ParentElement.RemoveDependencies(list);
        foreach (GraphNode node in list)
        {
            node.SetPrototypeFlag(false);
        }
        this.ParentElement.AddInputs(list);
    }

    /// <summary>
    /// Adds the nodes read and the relations among them; a relation with an end missing is left
    /// out.
    /// </summary>
    public void Load(IEnumerable<GraphNode> nodes, IEnumerable<RelationPair> relations, IEnumerable<Tuple<RelationFunctor, FSharpOption<GraphNode>, FSharpOption<GraphNode>>> dangling)
    {
        this.ParentElement.AddInputs(ListModule.OfSeq(nodes));
        foreach (RelationPair relation in relations)
        {
            relation.Source.Owner().Add(relation);
        }
    }

    /// <summary>
    /// The nodes and the relations of the graph.
    /// </summary>
    public Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>> Export()
    {
        return new Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>>(ListModule.OfSeq(this), ListModule.OfSeq(this.Relations()));
    }

    /// <summary>
    /// Adds copies of the nodes, and the relations among them between the copies.
    /// </summary>
    public void Import(IEnumerable<GraphNode> nodes, IEnumerable<RelationPair> relations)
    {
        Dictionary<GraphNode, GraphNode> copies = new Dictionary<GraphNode, GraphNode>();
        foreach (GraphNode node in nodes)
        {
            copies[node] = node.CopyNode();
        }
        this.ParentElement.AddInputs(ListModule.OfSeq(copies.Values));
        foreach (RelationPair relation in relations)
        {
            GraphNode source;
            GraphNode target;
            if (copies.TryGetValue(relation.Source, out source) && copies.TryGetValue(relation.Target, out target))
            {
                new RelationPair(relation.Kind, source, target).Apply();
            }
        }
    }

    /// <summary>
    /// Takes copies of the other graph's content and binds the two graphs, this one as the source.
    /// </summary>
    public void Start(Graph other, ChangeMode mode)
    {
        Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>> contents = other.Export();
        this.Import(contents.Item1, contents.Item2);
        this.Join(other, mode);
    }

    /// <summary>
    /// Binds the two graphs, this one as the source: what is bound in one is bound in the other.
    /// </summary>
    public void Join(Graph other, ChangeMode mode)
    {
        NodeBinding binding = new NodeBinding(this.ParentElement, other.ParentElement);
        this.ParentElement.SetSelection(FSharpOption<NodeBinding>.Some(binding));
        other.ParentElement.SetSelection(FSharpOption<NodeBinding>.Some(binding));
    }

    /// <summary>
    /// Takes copies of the other graph's content.
    /// </summary>
    public void Merge(Graph other)
    {
        Tuple<IEnumerable<GraphNode>, IEnumerable<RelationPair>> contents = other.Export();
        this.Import(contents.Item1, contents.Item2);
    }

    /// <summary>
    /// Takes copies of nodes bound in the graph at the other end of the binding.
    /// </summary>
    public void Bind(IEnumerable<GraphNode> nodes, Node other, bool fromSource)
    {
        List<GraphNode> copies = new List<GraphNode>();
        foreach (GraphNode node in nodes)
        {
            if (!this.ParentElement.HasNode(node.GetName()))
            {
                copies.Add(node.CopyNode());
            }
        }
        this.ParentElement.AddInputs(copies);
    }

    /// <summary>
    /// Takes out the nodes bound under the same names in the graph at the other end of the
    /// binding.
    /// </summary>
    public void Unbind(IEnumerable<GraphNode> nodes, Node other, bool fromSource)
    {
        List<GraphNode> bound = new List<GraphNode>();
        foreach (GraphNode node in nodes)
        {
            GraphNode mine = this.ParentElement.FindNode(node.GetName());
            if (mine != null)
            {
                bound.Add(mine);
            }
        }
        this.ParentElement.RemoveInputs(bound);
    }
}

/// <summary>
/// The expanded ordinary nodes of a graph.
/// </summary>
public partial class PendingGraph : IEnumerable<GraphNode> {
    internal readonly Node ParentElement;

    public PendingGraph(Node parent)
    {
        this.ParentElement = parent;
    }

    public IEnumerator<GraphNode> GetEnumerator()
    {
        return ((IEnumerable<GraphNode>)this.ParentElement.Outputs()).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    public void AddRange(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.AddItems(nodes);
    }

    public void Remove(GraphNode node)
    {
        this.ParentElement.RemoveItems(new GraphNode[] { node });
    }

    public void Remove(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.RemoveItems(nodes);
    }
}

/// <summary>
/// The prototypes of a graph.
/// </summary>
public partial class TaskGraph : IEnumerable<GraphNode> {
    internal readonly Node ParentElement;

    public TaskGraph(Node parent)
    {
        this.ParentElement = parent;
    }

    public IEnumerator<GraphNode> GetEnumerator()
    {
        return ((IEnumerable<GraphNode>)this.ParentElement.Dependencies()).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    public void AddRange(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.AddDependencies(nodes);
    }

    public void AddNodes(IEnumerable<GraphNode> nodes)
    {
        this.Register(nodes);
    }

    public void Remove(GraphNode node)
    {
        this.ParentElement.RemoveDependencies(new GraphNode[] { node });
    }

    public void Remove(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.RemoveDependencies(nodes);
    }
}

/// <summary>
/// The expanded prototypes of a graph.
/// </summary>
public partial class CompletedGraph : IEnumerable<GraphNode> {
    internal readonly Node ParentElement;

    public CompletedGraph(Node parent)
    {
        this.ParentElement = parent;
    }

    public IEnumerator<GraphNode> GetEnumerator()
    {
        return ((IEnumerable<GraphNode>)this.ParentElement.Dependents()).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    public void AddRange(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.AddItems(nodes);
    }

    public void Remove(GraphNode node)
    {
        this.ParentElement.RemoveItems(new GraphNode[] { node });
    }

    public void Remove(IEnumerable<GraphNode> nodes)
    {
        this.ParentElement.RemoveItems(nodes);
    }
}
}
