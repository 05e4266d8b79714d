/*
 * Base type for a node that sits in a parent graph (a Node held as an F# option in parent) and
 * carries state flags, a GraphTerm binding, neighbour links and a set of published F# events.
 * Every member except the two equality operators first checks initState and calls FailInit while
 * it is below 1. Most operation and interface members forward to the parent graph, and do nothing
 * or return a fixed default when the node has no graph or is a prototype. Setters for parent,
 * expanded and prototype state change the graph's Scope, Network, Layout or Mode collections,
 * while the plain flag fields are written by the internal Set...Flag methods. When the binding is
 * rebound, the node tells its graph which node it is connected to, unless rebinding is suspended.
 */
using System;
using System.Collections;
using System.Xml;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Contracts;
using App.Events;
using XmlParsing;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace App.Bases {
  [Serializable()]
  [AbstractClass()]
  public abstract partial class GraphNode : App.Operations.IOperationTarget, ParentNode, INamedItem {
    public IDictionary Attributes() {
      // The guard runs before the field read, so a call made while initState is still below 1
      // raises through FailInit instead of returning a dictionary that may not be assigned yet.
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.attributes;
    }
    public MemberSequence Owner() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.owner;
    }
    /// <summary>
    /// Returns the raw option. A null reference is the F# None case and means the node belongs to
    /// no graph.
    /// </summary>
    public FSharpOption<Node> Parent2() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.parent;
    }
    /// <summary>
    /// Moves the node between graphs' collections, but does not write the parent field; here that
    /// field is written by SetParentInternal. Because SetBinding has several overloads that differ
    /// only in the option's type argument, callers passing a null literal must cast it, as
    /// SetSelected does.
    /// </summary>
    public void SetBinding(FSharpOption<Node> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      // F# generic equality treats two None values, or two Some values wrapping equal graphs, as
      // equal. Reassigning the same graph therefore removes and re-adds nothing.
      if (!HashCompare.GenericEqualityIntrinsic(value, current)) {
        if (current != null) {
          Node oldGraph = current.Value;
          // Prototype nodes are kept in the graph's Scope and other nodes in its Network. The same
          // choice is made again when adding to the new graph below.
          if (this.isPrototype) {
            oldGraph.Scope().Remove(this);
          }
          else {
            oldGraph.Network().Remove(this);
          }
        }
        if (value != null) {
          Node newGraph = value.Value;
          if (this.isPrototype) {
            // AddRange takes an F# list, so the node is wrapped in a one-element list built with
            // Cons onto Empty.
            newGraph.Scope().AddRange(FSharpList<GraphNode>.Cons(this, FSharpList<GraphNode>.Empty));
          }
          else {
            newGraph.Network().AddRange(FSharpList<GraphNode>.Cons(this, FSharpList<GraphNode>.Empty));
          }
        }
      }
    }
    /// <summary>
    /// Unlike Parent2, returns the graph untyped and unwrapped, with a plain null when there is no
    /// parent.
    /// </summary>
    public object ParentObject() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        return current.Value;
      }
      return null;
    }
    public bool IsSelected() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.isSelected;
    }
    /// <summary>
    /// When value equals isSelected, nothing happens. Asking an unselected node to become selected
    /// always fails with the message. Clearing the flag on a selected node detaches it from its
    /// graph through SetBinding with None. The isSelected field itself is written by
    /// SetSelectedFlag, not here.
    /// </summary>
    public void SetSelected(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      if (value != this.isSelected) {
        if (value) {
          PrintfModule.PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("The node must be attached to the graph"));
        }
        else {
          // The cast picks the FSharpOption<Node> overload. Without it, null would match every
          // SetBinding overload.
          this.SetBinding((FSharpOption<Node>)null);
        }
      }
    }
    public bool IsExpanded() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.isExpanded;
    }
    /// <summary>
    /// Fails whenever there is no graph, even if value equals isExpanded. Otherwise the flag is not
    /// changed here; only the node's membership in the graph's collections is toggled.
    /// </summary>
    public void SetExpanded(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current == null) {
        PrintfModule.PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("The graph is not set"));
      }
      else {
        Node graph = current.Value;
        if (value != this.isExpanded) {
          // Example: isExpanded true, value false and a non-prototype node remove the node from
          // graph.Mode(). isExpanded false and value true add it instead. Prototype nodes use
          // Layout() in both cases.
          if (this.isExpanded) {
            if (this.isPrototype) {
              graph.Layout().Remove(this);
            }
            else {
              graph.Mode().Remove(this);
            }
          }
          else {
            if (this.isPrototype) {
              graph.Layout().AddRange(FSharpList<GraphNode>.Cons(this, FSharpList<GraphNode>.Empty));
            }
            else {
              graph.Mode().AddRange(FSharpList<GraphNode>.Cons(this, FSharpList<GraphNode>.Empty));
            }
          }
        }
      }
    }
    public bool IsPrototype() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.isPrototype;
    }
    /// <summary>
    /// Needs a graph even when value equals isPrototype. Turning a prototype into an ordinary node
    /// calls Network().Include with the node, and the reverse direction always fails. The
    /// isPrototype flag is written by SetPrototypeFlag, not here.
    /// </summary>
    public void SetPrototype(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current == null) {
        PrintfModule.PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("The graph is not set"));
      }
      else {
        Node graph = current.Value;
        if (value != this.isPrototype) {
          if (this.isPrototype) {
            graph.Network().Include(FSharpList<GraphNode>.Cons(this, FSharpList<GraphNode>.Empty));
          }
          else {
            PrintfModule.PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("Cannot become prototype"));
          }
        }
      }
    }
    public bool IsVisible() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.isVisible;
    }
    /// <summary>
    /// The only public setter here that writes its own flag. OnVisibilityChanging runs while
    /// isVisible still holds the old value and OnVisibilityChanged runs after the write, so
    /// overrides can compare the two states. Setting the current value fires neither hook.
    /// </summary>
    public void SetVisible(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      if (this.isVisible != value) {
        this.OnVisibilityChanging(EventArgs.Empty);
        this.isVisible = value;
        this.OnVisibilityChanged(EventArgs.Empty);
      }
    }
    public bool IsLocked() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.isLocked;
    }
    public bool IsReadOnly() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.isReadOnly;
    }
    public FSharpOption<GraphTerm> Binding() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.binding;
    }
    /// <summary>
    /// An equal binding raises neither event. BindingChanging handlers still read the old term
    /// through Binding(), and BindingChanged handlers read the new one. Changing the binding does
    /// not call RebindChildren by itself.
    /// </summary>
    internal void SetBinding(FSharpOption<GraphTerm> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<GraphTerm> current = this.binding;
      if (!HashCompare.GenericEqualityIntrinsic(current, value)) {
        this.BindingChanging.Trigger(this, EventArgs.Empty);
        this.binding = value;
        this.BindingChanged.Trigger(this, EventArgs.Empty);
      }
    }
    public bool IsSuspended() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.isSuspended;
    }
    /// <summary>
    /// Wraps whatever CreateReaderFunction returns with XmlParser.Contents. Overriding
    /// CreateReaderFunction therefore also changes the reader handed out here.
    /// </summary>
    public FSharpFunc<XmlReader, ParseResult<Unit>> ReaderFunction() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return XmlParser.Contents(this.CreateReaderFunction());
    }
    /// <summary>
    /// By default nothing is written and ReadXml reports false. Subclasses override both to add
    /// their own content.
    /// </summary>
    public virtual void WriteXml(XmlWriter writer) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual bool ReadXml(XmlReader reader) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return false;
    }
    public virtual FSharpFunc<XmlReader, ParseResult<Unit>> CreateReaderFunction() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      // The builder receives a factory bound to this node rather than a finished reader, so it is
      // the builder's Delay that decides when the child reader is created.
      FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Unit>>> body = new GraphSerializerSetup.ChildReaderFactory(this);
      return XmlDefaults.Default.Delay<Unit>(body);
    }
    /// <summary>
    /// Refresh and the following Attach, Link, Connect, OnAttached and OnDetached do nothing beyond
    /// the guard. CanDetach allows any node to be detached unless a subclass overrides it.
    /// </summary>
    public virtual void Refresh() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void Attach(GraphNode node) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void Link(GraphNode node, ChangeSet changes, ChangeMode mode) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void Connect(GraphNode node, ChangeSet changes) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual bool CanDetach(GraphNode node) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return true;
    }
    public virtual void OnAttached() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnDetached() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    /// <summary>
    /// Each accessor returns only the Publish side of its event, so outside code can subscribe
    /// while Trigger stays inside the class. Loading, Loaded, Changing and Changed use plain
    /// EventHandler, and the others use EventHandler&lt;EventArgs&gt;.
    /// </summary>
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> OpenedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Opened.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> ClosedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Closed.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> ExpandingEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Expanding.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> ExpandedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Expanded.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> CollapsingEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Collapsing.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> CollapsedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Collapsed.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> SelectingEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Selecting.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> SelectedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Selected.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> UnselectingEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Unselecting.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> UnselectedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Unselected.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> BindingChangingEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.BindingChanging.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler<EventArgs>, EventArgs> BindingChangedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.BindingChanged.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler, EventArgs> LoadingEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Loading.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler, EventArgs> LoadedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Loaded.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler, EventArgs> ChangingEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Changing.Publish;
    }
    public Microsoft.FSharp.Control.IEvent<EventHandler, EventArgs> ChangedEvent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.Changed.Publish;
    }
    /// <summary>
    /// These virtual hooks are empty. The internal Raise... methods call them next to the matching
    /// event triggers.
    /// </summary>
    public virtual void OnUnselecting(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnUnselected(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnCollapsing(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnCollapsed(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnSelecting(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnSelected(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnVisibilityChanging(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnVisibilityChanged(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    /// <summary>
    /// Despite its name, this triggers Changing, and RaiseChangedAgain triggers Changed. Both are
    /// virtual, so an override that skips them silences those events for RaiseChangingInternal and
    /// RaiseChangedInternal as well.
    /// </summary>
    public virtual void RaiseChanged(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Changing.Trigger(this, args);
    }
    public virtual void RaiseChangedAgain(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Changed.Trigger(this, args);
    }
    public virtual void ClearCache() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    /// <summary>
    /// Opened, Closed, Expanding and Expanded are triggered directly, with no virtual hook called
    /// alongside.
    /// </summary>
    internal void RaiseOpened(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Opened.Trigger(this, args);
    }
    internal void RaiseClosed(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Closed.Trigger(this, args);
    }
    internal void RaiseExpanding(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Expanding.Trigger(this, args);
    }
    internal void RaiseExpanded(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Expanded.Trigger(this, args);
    }
    internal void RaiseLoading(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      // NotifyLoading, which by default triggers Loading, is the only place the event fires.
      this.NotifyLoading(args);
    }
    internal void RaiseLoaded(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      // As in RaiseLoading, NotifyLoaded, which by default triggers Loaded, fires the event.
      this.NotifyLoaded(args);
    }
    internal void RaiseCollapsing(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      // For the "-ing" notifications, subscribers run before the virtual hook.
      this.Collapsing.Trigger(this, args);
      this.OnCollapsing(args);
    }
    internal void RaiseCollapsed(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      // For the "-ed" notifications the order is reversed. The override runs first, so Collapsed
      // subscribers see whatever it changed. Selecting/Selected and Unselecting/Unselected follow
      // the same pattern.
      this.OnCollapsed(args);
      this.Collapsed.Trigger(this, args);
    }
    internal void RaiseSelecting(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Selecting.Trigger(this, args);
      this.OnSelecting(args);
    }
    internal void RaiseSelected(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.OnSelected(args);
      this.Selected.Trigger(this, args);
    }
    internal void RaiseUnselecting(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Unselecting.Trigger(this, args);
      this.OnUnselecting(args);
    }
    internal void RaiseUnselected(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.OnUnselected(args);
      this.Unselected.Trigger(this, args);
    }
    internal void RaiseChangingInternal(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.RaiseChanged(args);
    }
    internal void RaiseChangedInternal(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.RaiseChangedAgain(args);
    }
    /// <summary>
    /// Writes parent without touching any graph collection, in contrast to the public
    /// SetBinding(FSharpOption&lt;Node&gt;), which edits collections and leaves the field alone.
    /// </summary>
    internal void SetParentInternal(FSharpOption<Node> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.parent = value;
    }
    /// <summary>
    /// Like the next three setters, this writes the flag with no events and no collection changes.
    /// </summary>
    internal void SetSelectedFlag(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.isSelected = value;
    }
    internal void SetLockedFlag(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.isLocked = value;
    }
    internal void SetExpandedFlag(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.isExpanded = value;
    }
    internal void SetPrototypeFlag(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.isPrototype = value;
    }
    /// <summary>
    /// leftLink is read back through GetBindingOption and INamedItem.Parent.
    /// </summary>
    internal void SetBinding(FSharpOption<IDocumentNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.leftLink = value;
    }
    /// <summary>
    /// rightLink is read back through GetParentItem and INamedItem.Next.
    /// </summary>
    internal void SetBinding(FSharpOption<INamedItem> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.rightLink = value;
    }
    /// <summary>
    /// RaiseLoading ends here. A subclass that overrides this without calling the base keeps
    /// Loading from firing; NotifyLoaded below works the same way for Loaded.
    /// </summary>
    public virtual void NotifyLoading(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Loading.Trigger(this, args);
    }
    public virtual void NotifyLoaded(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Loaded.Trigger(this, args);
    }
    public virtual void OnNodeAdded(ItemChangedArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnNodeRemoved(ItemChangedArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public string GetName() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.name;
    }
    public FSharpOption<IDocumentNode> GetBindingOption() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.leftLink;
    }
    public FSharpOption<INamedItem> GetParentItem() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.rightLink;
    }
    /// <summary>
    /// This and the forwarding members below share one shape: they act only when the node has a
    /// graph and is not a prototype. Otherwise queries return a fixed default (false here, for
    /// IsSelectedChecked and for HasChildren, but true for CanExpand), and commands do nothing.
    /// </summary>
    public bool CanRun(Marker marker) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          return graph.CanRun(marker);
        }
      }
      return false;
    }
    /// <summary>
    /// Answers with the graph's CanAccept.
    /// </summary>
    public bool IsSelectedChecked() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          return graph.CanAccept();
        }
      }
      return false;
    }
    /// <summary>
    /// Answers with the graph's CanClose. The fallback is true, unlike the neighbouring queries.
    /// </summary>
    public bool CanExpand() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          return graph.CanClose();
        }
      }
      return true;
    }
    /// <summary>
    /// Answers with the graph's IsReady.
    /// </summary>
    public bool HasChildren() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          return graph.IsReady();
        }
      }
      return false;
    }
    /// <summary>
    /// Runs the marker on the graph. With no graph, or for a prototype, the call is dropped without
    /// any error.
    /// </summary>
    public void Execute(Marker marker) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.Execute(marker);
        }
      }
    }
    /// <summary>
    /// Maps to the graph's ExecuteDefault. CollapseNode below maps to UndoDefault in the same way.
    /// </summary>
    public void ExpandNode() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.ExecuteDefault();
        }
      }
    }
    public void Undo(Marker marker) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.Undo(marker);
        }
      }
    }
    public void CollapseNode() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.UndoDefault();
        }
      }
    }
    /// <summary>
    /// Returns the graph itself, wrapped as a ParentNode option. ParentNode.GetHost uses this, so a
    /// node's host is its graph.
    /// </summary>
    public FSharpOption<ParentNode> GetNodeOption() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          return FSharpOption<ParentNode>.Some(graph);
        }
      }
      return null;
    }
    /// <summary>
    /// Returns whatever the graph's GetTarget gives, or a plain null rather than an option.
    /// </summary>
    public App.Operations.IOperationTarget GetParentNode() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          return graph.GetTarget();
        }
      }
      return null;
    }
    /// <summary>
    /// Returns the graph's GetAction result. The fallback is None, as a null option.
    /// </summary>
    public FSharpOption<App.Model.ActionRegister> GetBindingValue() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          return graph.GetAction();
        }
      }
      return null;
    }
    public void Apply(IOperationSource source) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.Apply(source);
        }
      }
    }
    public void ApplyChange(App.Contracts.IUndoable change) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.ApplyChange(change);
        }
      }
    }
    /// <summary>
    /// Both Open overloads call the graph's Open2 with the same arguments.
    /// </summary>
    public void Open(string path) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.Open2(path);
        }
      }
    }
    public void Open(string path, bool flag) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.Open2(path, flag);
        }
      }
    }
    /// <summary>
    /// Calls the graph's Close2.
    /// </summary>
    public void Deselect() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.Close2();
        }
      }
    }
    /// <summary>
    /// Calls the graph's SetActive2 and does not write isLocked; the internal SetLockedFlag does
    /// that.
    /// </summary>
    public void SetLocked(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.SetActive2(value);
        }
      }
    }
    /// <summary>
    /// Calls the graph's Reset.
    /// </summary>
    public void ResetSelection() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      FSharpOption<Node> current = this.parent;
      if (current != null) {
        if (!this.isPrototype) {
          Node graph = current.Value;
          graph.Reset();
        }
      }
    }
    /// <summary>
    /// OpenItem, Reselect, SetReadOnly and Activate are aliases for Open, Deselect, SetLocked and
    /// ResetSelection. SetReadOnly therefore forwards to SetActive2 and leaves isReadOnly
    /// unchanged.
    /// </summary>
    public void OpenItem(string path) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Open(path);
    }
    public void OpenItem(string path, bool flag) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Open(path, flag);
    }
    public void Reselect() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Deselect();
    }
    public void SetReadOnly(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.SetLocked(value);
    }
    public void Activate() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.ResetSelection();
    }
    /// <summary>
    /// No node reports itself as root unless a subclass overrides this.
    /// </summary>
    public virtual bool IsRoot() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return false;
    }
    /// <summary>
    /// The accessor names below do not match the fields they use; go by the field. This reads
    /// firstChild, the field written by SetBinding(FSharpOption&lt;GraphNode&gt;).
    /// </summary>
    internal FSharpOption<GraphNode> GetParentOption() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.firstChild;
    }
    internal void SetBinding(FSharpOption<GraphNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.firstChild = value;
    }
    /// <summary>
    /// Reads lastChild, which SetLastChild writes.
    /// </summary>
    internal FSharpOption<GraphNode> GetChildList() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.lastChild;
    }
    internal void SetLastChild(FSharpOption<GraphNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.lastChild = value;
    }
    /// <summary>
    /// Reads firstSibling. As an FSharpOption&lt;Unit&gt;, it carries only presence: Some(()) or
    /// None.
    /// </summary>
    internal FSharpOption<Unit> GetChildOption() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.firstSibling;
    }
    internal void SetBinding(FSharpOption<Unit> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.firstSibling = value;
    }
    /// <summary>
    /// This pair is the only one here whose getter and setter both name nextSibling.
    /// </summary>
    internal FSharpOption<GraphNode> GetNextSibling() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.nextSibling;
    }
    internal void SetNextSibling(FSharpOption<GraphNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.nextSibling = value;
    }
    /// <summary>
    /// Reads previousSibling, which SetPreviousSibling writes.
    /// </summary>
    internal FSharpOption<GraphNode> GetFirstChild() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.previousSibling;
    }
    internal void SetPreviousSibling(FSharpOption<GraphNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.previousSibling = value;
    }
    /// <summary>
    /// Reads lastSibling, which SetLastSibling writes. Like the other Unit options, it only records
    /// presence.
    /// </summary>
    internal FSharpOption<Unit> GetPreviousSibling() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.lastSibling;
    }
    internal void SetLastSibling(FSharpOption<Unit> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.lastSibling = value;
    }
    /// <summary>
    /// Reads childList, which SetChildList writes.
    /// </summary>
    internal FSharpOption<GraphNode> GetLastChild() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.childList;
    }
    internal void SetChildList(FSharpOption<GraphNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.childList = value;
    }
    /// <summary>
    /// Reads childListTail, which SetChildListTail writes.
    /// </summary>
    internal FSharpOption<GraphNode> GetLeftChild() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.childListTail;
    }
    internal void SetChildListTail(FSharpOption<GraphNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.childListTail = value;
    }
    /// <summary>
    /// Reads ChildListEnd, which SetChildListEnd writes.
    /// </summary>
    internal FSharpOption<Unit> GetFirstSibling() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.ChildListEnd;
    }
    internal void SetChildListEnd(FSharpOption<Unit> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.ChildListEnd = value;
    }
    /// <summary>
    /// Reads leftChild, which SetLeftChild writes.
    /// </summary>
    internal FSharpOption<GraphNode> GetLeftEnd() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.leftChild;
    }
    internal void SetLeftChild(FSharpOption<GraphNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.leftChild = value;
    }
    /// <summary>
    /// Reads rightChild, and GetRightEnd below reads rightEnd, each with its own setter.
    /// </summary>
    internal FSharpOption<GraphNode> GetRightChild() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.rightChild;
    }
    internal void SetRightChild(FSharpOption<GraphNode> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.rightChild = value;
    }
    internal FSharpOption<Unit> GetRightEnd() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.rightEnd;
    }
    internal void SetRightEnd(FSharpOption<Unit> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.rightEnd = value;
    }
    /// <summary>
    /// Clears pendingLeft and then re-announces the binding's connection to the graph. pendingRight
    /// is left as is; DetachBinding clears that one.
    /// </summary>
    public void Detach() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.ClearLeft();
      this.RebindChildren();
    }
    /// <summary>
    /// Only a set pendingLeft leads to ClearPath. When pendingLeft is already None, the call does
    /// nothing, so repeated calls reach the graph at most once.
    /// </summary>
    internal void ClearLeft() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      if (pendingLeft != null) {
        this.pendingLeft = null;
        FSharpOption<Node> current = this.parent;
        if (current != null) {
          current.Value.ClearPath();
        }
      }
    }
    internal void DetachBinding() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      // Mirrors ClearLeft for pendingRight and calls the graph's ClearPath under the same
      // conditions.
      if (pendingRight != null) {
        this.pendingRight = null;
        FSharpOption<Node> current = this.parent;
        if (current != null) {
          current.Value.ClearPath();
        }
      }
    }
    internal void RebindChildren() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      // Nothing happens without a binding or while suspended. Resume reruns this method once the
      // suspension ends.
      if (binding != null && !this.isSuspended) {
        FSharpOption<GraphNode> left = null;
        FSharpOption<GraphNode> right = null;
        GraphTerm term = this.binding.Value;
        // Join, Link, Fork, Branch and Chain terms yield both sides. BindTerm yields only its
        // Source and ApplyTerm only its Argument, so those two never reach the connection step
        // below, and neither does any other term kind.
        switch (term) {
          case GraphTerm.JoinTerm join: {
            left = FSharpOption<GraphNode>.Some(join.Left);
            right = FSharpOption<GraphNode>.Some(join.Right);
            break;
          }
          case GraphTerm.LinkTerm link: {
            left = FSharpOption<GraphNode>.Some(link.Left);
            right = FSharpOption<GraphNode>.Some(link.Right);
            break;
          }
          case GraphTerm.ForkTerm fork: {
            left = FSharpOption<GraphNode>.Some(fork.Left);
            right = FSharpOption<GraphNode>.Some(fork.Right);
            break;
          }
          case GraphTerm.BranchTerm branch: {
            left = FSharpOption<GraphNode>.Some(branch.Left);
            right = FSharpOption<GraphNode>.Some(branch.Right);
            break;
          }
          case GraphTerm.ChainTerm chain: {
            left = FSharpOption<GraphNode>.Some(chain.Left);
            right = FSharpOption<GraphNode>.Some(chain.Right);
            break;
          }
          case GraphTerm.BindTerm bind: {
            left = FSharpOption<GraphNode>.Some(bind.Source);
            right = null;
            break;
          }
          case GraphTerm.ApplyTerm apply: {
            left = null;
            right = FSharpOption<GraphNode>.Some(apply.Argument);
            break;
          }
        }
        // Example: the binding is LinkTerm(A, B) and this node is B, so the graph receives
        // BindConnection with the list [A]. If this node is neither A nor B, the call fails with
        // "Invalid binding.". If both sides are this node, the left test wins. Nothing is sent
        // when the node has no graph.
        if (left != null && right != null) {
          GraphNode leftNode = left.Value;
          GraphNode rightNode = right.Value;
          FSharpOption<Node> current = this.parent;
          if (current != null) {
            Node graph = current.Value;
            if (HashCompare.GenericEqualityIntrinsic<GraphNode>(leftNode, this)) {
              graph.BindConnection(new LinkChangedArgs(FSharpList<GraphNode>.Cons(rightNode, FSharpList<GraphNode>.Empty)));
            }
            else if (HashCompare.GenericEqualityIntrinsic<GraphNode>(rightNode, this)) {
              graph.BindConnection(new LinkChangedArgs(FSharpList<GraphNode>.Cons(leftNode, FSharpList<GraphNode>.Empty)));
            }
            else {
              PrintfModule.PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("Invalid binding."));
            }
          }
        }
      }
    }
    /// <summary>
    /// Only sets the flag. Binding changes made while suspended are not announced until Resume.
    /// </summary>
    public void Suspend() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.isSuspended = true;
    }
    /// <summary>
    /// Calling Resume on a node that is not suspended does nothing. Otherwise the flag is cleared
    /// first, so RebindChildren passes its suspension check and announces the current binding.
    /// </summary>
    public void Resume() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      if (this.isSuspended) {
        this.isSuspended = false;
        this.RebindChildren();
      }
    }
    internal FSharpOption<string> GetPendingLeft() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.pendingLeft;
    }
    /// <summary>
    /// This SetBinding overload writes pendingLeft, and SetPendingRight writes pendingRight.
    /// Neither calls ClearPath; only clearing through ClearLeft or DetachBinding does.
    /// </summary>
    internal void SetBinding(FSharpOption<string> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.pendingLeft = value;
    }
    internal FSharpOption<string> GetPendingRight() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.pendingRight;
    }
    internal void SetPendingRight(FSharpOption<string> value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.pendingRight = value;
    }
    /// <summary>
    /// The self reference comes from context.contents, checked by CheckThis. MoveBefore and
    /// TryMoveAfter both pass this node as the RelationPair's first node and the argument second.
    /// MoveAfter and TryMoveBefore reverse that order. The Try forms return TryApply's result
    /// instead of calling Apply.
    /// </summary>
    public void MoveBefore(RelationFunctor relation, GraphNode node) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      new RelationPair(relation, IntrinsicFunctions.CheckThis<GraphNode>(this.context.contents), node).Apply();
    }
    public bool TryMoveAfter(RelationFunctor relation, GraphNode node) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return new RelationPair(relation, IntrinsicFunctions.CheckThis<GraphNode>(this.context.contents), node).TryApply();
    }
    public void MoveAfter(RelationFunctor relation, GraphNode node) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      new RelationPair(relation, node, IntrinsicFunctions.CheckThis<GraphNode>(this.context.contents)).Apply();
    }
    public bool TryMoveBefore(RelationFunctor relation, GraphNode node) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return new RelationPair(relation, node, IntrinsicFunctions.CheckThis<GraphNode>(this.context.contents)).TryApply();
    }
    /// <summary>
    /// OnLoading, OnLoaded, OnChanging and OnChanged are empty hooks, called only by the
    /// Raise...Internal methods below.
    /// </summary>
    public virtual void OnLoading(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnLoaded(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnChanging(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    public virtual void OnChanged(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
    }
    /// <summary>
    /// Calls only the OnLoading hook and triggers no event. Likewise, RaiseClosedInternal calls
    /// OnLoaded, RaiseExpandingInternal calls OnChanging and RaiseExpandedInternal calls OnChanged.
    /// This differs from RaiseOpened, which triggers Opened.
    /// </summary>
    internal void RaiseOpenedInternal(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.OnLoading(args);
    }
    internal void RaiseClosedInternal(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.OnLoaded(args);
    }
    internal void RaiseExpandingInternal(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.OnChanging(args);
    }
    internal void RaiseExpandedInternal(EventArgs args) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.OnChanged(args);
    }
    internal string GetText() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.text;
    }
    internal void SetText(string value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.text = value;
    }
    /// <summary>
    /// Has no init guard and uses F# generic equality. Two null nodes compare equal and a single
    /// null compares unequal, without calling any member on a null operand. != is its exact
    /// negation.
    /// </summary>
    public static bool operator == (GraphNode left, GraphNode right) {
      return HashCompare.GenericEqualityIntrinsic<GraphNode>(left, right);
    }
    public static bool operator != (GraphNode left, GraphNode right) {
      return !HashCompare.GenericEqualityIntrinsic<GraphNode>(left, right);
    }
    /// <summary>
    /// The INamedItem members map Name to GetName, Parent to GetBindingOption (leftLink) and Next
    /// to GetParentItem (rightLink).
    /// </summary>
    string INamedItem.Name() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.GetName();
    }
    FSharpOption<IDocumentNode> INamedItem.Parent() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.GetBindingOption();
    }
    FSharpOption<INamedItem> INamedItem.Next() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.GetParentItem();
    }
    /// <summary>
    /// The ParentNode members map onto the forwarding methods above: CanClose to CanExpand, GetHost
    /// to GetNodeOption, Close to Deselect, SetActive to SetLocked and Reset to ResetSelection. A
    /// call made on a node through this interface therefore ends up on its parent graph.
    /// </summary>
    bool ParentNode.CanRun(Marker marker) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.CanRun(marker);
    }
    bool ParentNode.CanClose() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.CanExpand();
    }
    void ParentNode.Execute(Marker marker) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Execute(marker);
    }
    void ParentNode.Undo(Marker marker) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Undo(marker);
    }
    FSharpOption<ParentNode> ParentNode.GetHost() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.GetNodeOption();
    }
    void ParentNode.Apply(IOperationSource source) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Apply(source);
    }
    void ParentNode.Open(string path) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Open(path);
    }
    void ParentNode.Open(string path, bool flag) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Open(path, flag);
    }
    void ParentNode.Close() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.Deselect();
    }
    void ParentNode.SetActive(bool value) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.SetLocked(value);
    }
    void ParentNode.Reset() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.ResetSelection();
    }
    /// <summary>
    /// The IOperationTarget members map GetTarget to GetParentNode, CanAccept to IsSelectedChecked,
    /// IsReady to HasChildren, CanClose to CanExpand, ExecuteDefault to ExpandNode and UndoDefault
    /// to CollapseNode. Each one reaches the parent graph, or falls back to that method's default.
    /// </summary>
    App.Operations.IOperationTarget App.Operations.IOperationTarget.GetTarget() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.GetParentNode();
    }
    bool App.Operations.IOperationTarget.CanAccept() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.IsSelectedChecked();
    }
    bool App.Operations.IOperationTarget.IsReady() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.HasChildren();
    }
    bool App.Operations.IOperationTarget.CanClose() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      return this.CanExpand();
    }
    void App.Operations.IOperationTarget.ApplyChange(App.Contracts.IUndoable change) {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.ApplyChange(change);
    }
    void App.Operations.IOperationTarget.ExecuteDefault() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.ExpandNode();
    }
    void App.Operations.IOperationTarget.UndoDefault() {
      if (this.initState < 1) {
        IntrinsicFunctions.FailInit();
      }
      this.CollapseNode();
    }
  }
}
