using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using App.Bases;
using App.Contracts;
using App.Events;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Model
{
  /// <summary>
  /// The step that undoes and redoes a change of a graph's node lists.
  /// </summary>
  public partial class NodeOperation
  {
    internal readonly IDocumentNode document;
    internal readonly NodeRangeOp mode;
    internal readonly string graphKey;
    internal readonly IEnumerable<string> nodeKeys;

    public NodeOperation(IDocumentNode document, NodeRangeOp mode, string graphKey, IEnumerable<string> nodeKeys)
    {
      this.document = document;
      this.mode = mode;
      this.graphKey = graphKey;
      this.nodeKeys = nodeKeys;
    }

    public NodeRangeOp Kind
    {
      get { return this.mode; }
    }

    public IDocumentNode Document
    {
      get { return this.document; }
    }
  }

  /// <summary>
  /// Nodes loaded into a graph, written whole so that a replay makes them again.
  /// </summary>
  public partial class RawGraphOperation
  {
    internal static int initState;
    internal static string KindName;
    internal static IOperationReader Reader;

    internal readonly string graphKey;
    internal readonly string rawXml;

    public RawGraphOperation(string graphKey, string rawXml)
    {
      this.graphKey = graphKey;
      this.rawXml = rawXml;
    }

    /// <summary>
    /// Reads the nodes section into the graph under the key; nodes the document already holds are
    /// kept as they are.
    /// </summary>
    public override void Execute(IDocumentNode document, Marker marker)
    {
      Node graph = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Node>(document.Children()[this.graphKey]);
      Dictionary<string, GraphNode> nodes = new Dictionary<string, GraphNode>();
      FSharpFunc<XmlReader, ParseResult<Unit>> parser = global::XmlParsing.XmlParser.Element<Unit>("nodes",
        global::XmlParsing.XmlParser.Contents(global::XmlParsing.XmlParser.Element<Unit>("node",
          global::XmlParsing.XmlDefaults.Default.Delay<Unit>(new global::XmlParsing.GraphSerializerSetup.NodeEntryReader(document, nodes)))));
      global::XmlParsing.GraphSerializerSetup.ReadFragment(this.rawXml, parser);
      graph.Network().Load(nodes.Values, new List<RelationPair>(), new List<Tuple<RelationFunctor, FSharpOption<GraphNode>, FSharpOption<GraphNode>>>());
    }
  }

  /// <summary>
  /// A change of a graph's node lists other than a load, written with the keys of the nodes.
  /// </summary>
  public partial class NodeListOperation
  {
    internal static int initState;
    internal static string KindName;
    internal static IOperationReader Reader;

    internal readonly NodeRangeOp mode;
    internal readonly string graphKey;
    internal readonly IEnumerable<string> nodeKeys;

    public NodeListOperation(NodeRangeOp mode, string graphKey, IEnumerable<string> nodeKeys)
    {
      this.mode = mode;
      this.graphKey = graphKey;
      this.nodeKeys = nodeKeys;
    }

    public NodeRangeOp Kind
    {
      get { return this.mode; }
    }
  }

  /// <summary>
  /// A change of a graph's node lists as the undo register receives it.
  /// </summary>
  public partial class NodeListSerializer
  {
    internal readonly NodeRangeOp mode;
    internal readonly Node graph;
    internal readonly IEnumerable<GraphNode> nodes;

    public NodeListSerializer(NodeRangeOp mode, Node graph, IEnumerable<GraphNode> nodes)
    {
      this.mode = mode;
      this.graph = graph;
      this.nodes = ListModule.OfSeq(nodes);
    }

    /// <summary>
    /// A load is written with the nodes themselves, any other change with their keys.
    /// </summary>
    public override IOperationWriter Create()
    {
      if (this.mode.IsLoadNodeRange)
      {
        return new RawGraphOperation(this.graph.GetLabel(), this.SerializeNodes());
      }
      return new NodeListOperation(this.mode, this.graph.GetLabel(), this.NodeKeys());
    }

    /// <summary>
    /// The graph and its nodes are registered in the document under their keys, where the step
    /// finds them again.
    /// </summary>
    public override IPatchStep CreateFor(IDocumentNode document)
    {
      document.AddAttribute(this.graph.GetLabel(), this.graph);
      foreach (GraphNode node in this.nodes)
      {
        document.AddAttribute(node.GetName(), node);
      }
      return new NodeOperation(document, this.mode, this.graph.GetLabel(), this.NodeKeys());
    }

    internal FSharpList<string> NodeKeys()
    {
      return ListModule.OfSeq(SeqModule.Map(global::XmlParsing.GraphSerializerSetup.NodeNameSelector.Instance, this.nodes));
    }
  }

  /// <summary>
  /// Nodes taken out of a graph together with their relations.
  /// </summary>
  public partial class FilteredNodeOperation
  {
    internal static int initState;
    internal static string KindName;
    internal static IOperationReader Reader;

    internal readonly string graphKey;
    internal readonly IEnumerable<string> nodeKeys;

    public FilteredNodeOperation(string graphKey, IEnumerable<string> nodeKeys)
    {
      this.graphKey = graphKey;
      this.nodeKeys = nodeKeys;
    }
  }

  /// <summary>
  /// The content of a graph added to a graph of the document, written whole.
  /// </summary>
  public partial class RawDescriptionOperation
  {
    internal static int initState;
    internal static string KindName;
    internal static IOperationReader Reader;

    internal readonly string rawXml;

    public RawDescriptionOperation(string rawXml)
    {
      this.rawXml = rawXml;
    }

    /// <summary>
    /// Reads the graph element into the graph of the document that its guid names.
    /// </summary>
    public override void Execute(IDocumentNode document, Marker marker)
    {
      FSharpFunc<XmlReader, ParseResult<Unit>> parser = global::XmlParsing.XmlParser.Element<Unit>("graph",
        global::XmlParsing.XmlDefaults.Default.Delay<Unit>(new global::XmlParsing.GraphSerializerSetup.SubgraphGuidReader(document, new global::XmlParsing.GraphSerializerSetup.ChildKeyPredicate2(document))));
      global::XmlParsing.GraphSerializerSetup.ReadFragment(this.rawXml, parser);
    }
  }

  /// <summary>
  /// The step of a whole graph's content added or taken out.
  /// </summary>
  public partial class ToggleOperation
  {
    internal readonly IDocumentNode document;
    internal readonly GraphOp mode;
    internal readonly int weight;

    public ToggleOperation(IDocumentNode document, GraphOp mode, int weight)
    {
      this.document = document;
      this.mode = mode;
      this.weight = weight;
    }

    public IDocumentNode Document
    {
      get { return this.document; }
    }
  }

  /// <summary>
  /// The content of a graph added to it as the undo register receives it.
  /// </summary>
  public partial class GraphSerializer
  {
    internal readonly Node graph;
    internal readonly IEnumerable<GraphNode> nodes;
    internal readonly IEnumerable<RelationPair> relations;

    public GraphSerializer(Node graph, IEnumerable<GraphNode> nodes, IEnumerable<RelationPair> relations)
    {
      this.graph = graph;
      this.nodes = ListModule.OfSeq(nodes);
      this.relations = ListModule.OfSeq(relations);
    }

    public override IOperationWriter Create()
    {
      return new RawDescriptionOperation(this.SerializeGraph());
    }

    public override IPatchStep CreateFor(IDocumentNode document)
    {
      document.AddAttribute(this.graph.GetLabel(), this.graph);
      return new ToggleOperation(document, GraphOp.AddGraph, 1);
    }
  }

  public partial class GraphNameOperation
  {
    internal static int initState;
    internal static IOperationReader Reader;

    internal readonly string graphKey;
    internal readonly string graphName;

    public GraphNameOperation(string graphKey, string graphName)
    {
      this.graphKey = graphKey;
      this.graphName = graphName;
    }
  }

  public partial class ActivatableOperation
  {
    internal readonly IDocumentNode document;
    internal readonly string key;
    internal readonly string oldName;
    internal readonly string newName;

    public ActivatableOperation(IDocumentNode document, string key, string oldName, string newName)
    {
      this.document = document;
      this.key = key;
      this.oldName = oldName;
      this.newName = newName;
    }
  }

  /// <summary>
  /// A graph renamed, as the undo register receives it.
  /// </summary>
  public partial class GraphCreationOperation
  {
    internal readonly Node node;
    internal readonly string oldName;
    internal readonly string newName;

    public GraphCreationOperation(Node node, string oldName, string newName)
    {
      this.node = node;
      this.oldName = oldName;
      this.newName = newName;
    }
  }

  public partial class GraphDescriptionOperation
  {
    internal static int initState;
    internal static IOperationReader Reader;

    internal readonly string graphKey;
    internal readonly string description;

    public GraphDescriptionOperation(string graphKey, string description)
    {
      this.graphKey = graphKey;
      this.description = description;
    }
  }

  public partial class ActivatableNodeOperation
  {
    internal readonly IDocumentNode document;
    internal readonly string key;
    internal readonly string oldDescription;
    internal readonly string newDescription;

    public ActivatableNodeOperation(IDocumentNode document, string key, string oldDescription, string newDescription)
    {
      this.document = document;
      this.key = key;
      this.oldDescription = oldDescription;
      this.newDescription = newDescription;
    }
  }

  /// <summary>
  /// A graph's description changed, as the undo register receives it.
  /// </summary>
  public partial class NodeCreationOperation
  {
    internal readonly Node node;
    internal readonly string oldDescription;
    internal readonly string newDescription;

    public NodeCreationOperation(Node node, string oldDescription, string newDescription)
    {
      this.node = node;
      this.oldDescription = oldDescription;
      this.newDescription = newDescription;
    }
  }
}
