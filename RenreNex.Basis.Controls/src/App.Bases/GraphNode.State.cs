/*
 * Holds a graph node's state: its name and flags, its parent and document links, its list links,
 * and its events. The constructor points the self-reference at the new node and marks it visible;
 * every other flag starts false. CopyNode asks the factory registered under this node's registry
 * name for a new node with a fresh GUID name, then attaches this node's content to it. Visit shows
 * the visitor each given node once, with no following of relations. Traverse walks depth-first
 * along the relations the visitor accepts, counting nodes by reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Contracts;
using App.Events;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Bases {
  /// <summary>
  /// The state of a node: its name, its graph and flags, its relations, the links of the graph's
  /// node lists it stands in, and its events.
  /// </summary>
  public abstract partial class GraphNode {
    /// <summary>
    /// Set to 1 as the constructor's last step.
    /// </summary>
    internal int initState;

    /// <summary>
    /// Created empty, then set to this node once the other fields are filled.
    /// </summary>
    internal readonly FSharpRef<GraphNode> context;
    internal readonly IDictionary attributes;
    internal readonly MemberSequence owner;
    internal string name;
    internal string text;

    internal FSharpOption<Node> parent;
    internal bool isSelected;
    internal bool isExpanded;
    internal bool isPrototype;
    internal bool isVisible;
    internal bool isLocked;
    internal bool isReadOnly;
    internal bool isSuspended;
    internal FSharpOption<GraphTerm> binding;
    internal FSharpOption<IDocumentNode> leftLink;
    internal FSharpOption<INamedItem> rightLink;
    internal FSharpOption<string> pendingLeft;
    internal FSharpOption<string> pendingRight;

    internal FSharpOption<GraphNode> firstChild;
    internal FSharpOption<GraphNode> lastChild;
    internal FSharpOption<Unit> firstSibling;
    internal FSharpOption<GraphNode> nextSibling;
    internal FSharpOption<GraphNode> previousSibling;
    internal FSharpOption<Unit> lastSibling;
    internal FSharpOption<GraphNode> childList;
    internal FSharpOption<GraphNode> childListTail;
    internal FSharpOption<Unit> ChildListEnd;
    internal FSharpOption<GraphNode> leftChild;
    internal FSharpOption<GraphNode> rightChild;
    internal FSharpOption<Unit> rightEnd;

    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Opened = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Closed = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Expanding = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Expanded = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Collapsing = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Collapsed = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Selecting = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Selected = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Unselecting = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Unselected = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> BindingChanging = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> BindingChanged = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> Visited = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
    internal readonly FSharpEvent<EventHandler, EventArgs> Loading = new FSharpEvent<EventHandler, EventArgs>();
    internal readonly FSharpEvent<EventHandler, EventArgs> Loaded = new FSharpEvent<EventHandler, EventArgs>();
    internal readonly FSharpEvent<EventHandler, EventArgs> Changing = new FSharpEvent<EventHandler, EventArgs>();
    internal readonly FSharpEvent<EventHandler, EventArgs> Changed = new FSharpEvent<EventHandler, EventArgs>();

    /// <summary>
    /// A node named by the key it goes by in its graph and its document.
    /// </summary>
    protected GraphNode(string name) {
      this.context = new FSharpRef<GraphNode>(null);
      this.attributes = new Hashtable();
      this.owner = new MemberSequence(this);
      this.name = name;
      this.isVisible = true;
      this.context.contents = this;
      this.initState = 1;
    }

    internal void RaiseVisitedInternal(EventArgs args) {
      this.Visited.Trigger(this, args);
    }

    /// <summary>
    /// A new node of the same kind under a new name, with this node's content.
    /// </summary>
    public GraphNode CopyNode() {
      // The new name is a lower-cased GUID string, so it differs from this node's name. Attach
      // then copies this node's content onto the new node.
      GraphNode copy = NodeRegistry.Nodes()[NodeRegistry.NameOf(this)].GetNode(Guid.NewGuid().ToString().ToLower());
      copy.Attach(this);
      return copy;
    }

    /// <summary>
    /// Shows the visitor each node and, while it accepts the node, each relation of the node.
    /// </summary>
    public static void Visit(IEnumerable<GraphNode> nodes, INodeVisitor visitor) {
      // Both loops run over list snapshots, so the visitor may add or remove nodes and relations
      // without breaking the enumeration. When VisitNode returns false, that node's relations are
      // skipped; VisitRelation's result is ignored here.
      foreach (GraphNode node in new List<GraphNode>(nodes)) {
        if (visitor.VisitNode(node)) {
          foreach (RelationPair relation in new List<RelationPair>(node.Owner())) {
            visitor.VisitRelation(node, relation);
          }
        }
      }
    }

    /// <summary>
    /// Walks from the nodes along the relations the visitor follows to the nodes at their other
    /// ends, each node once.
    /// </summary>
    public static void Traverse(IEnumerable<GraphNode> nodes, INodeVisitor visitor) {
      // Identity comparison keeps one entry per instance even if node types override Equals.
      HashSet<GraphNode> seen = new HashSet<GraphNode>(ReferenceComparer.Instance);
      // The stack is filled in enumeration order, so the last given node is popped first and the
      // walk goes depth-first.
      Stack<GraphNode> pending = new Stack<GraphNode>(nodes);
      while (pending.Count > 0) {
        GraphNode node = pending.Pop();
        // A repeated node is skipped. A node that VisitNode rejects is still marked seen, so it is
        // never offered again, and its relations are not followed.
        if (!seen.Add(node) || !visitor.VisitNode(node)) {
          continue;
        }
        foreach (RelationPair relation in new List<RelationPair>(node.Owner())) {
          if (visitor.VisitRelation(node, relation)) {
            // Pushes the relation's far end: for A→B seen from A, B is pushed; seen from B, A is
            // pushed. A self-relation pushes the node itself, which the seen check then skips.
            pending.Push(object.ReferenceEquals(relation.Source, node) ? relation.Target : relation.Source);
          }
        }
      }
    }

    internal sealed class ReferenceComparer : IEqualityComparer<GraphNode> {
      public bool Equals(GraphNode x, GraphNode y) {
        return object.ReferenceEquals(x, y);
      }

      public int GetHashCode(GraphNode obj) {
        // The runtime hash ignores any GetHashCode override, matching the reference test in
        // Equals.
        return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
      }

      /// <summary>
      /// One shared instance serves every traversal.
      /// </summary>
      internal static readonly ReferenceComparer Instance = new ReferenceComparer();
    }
  }
}
