/*
 * Defines the shared behaviour of a node in an editable graph. The node is either a prototype or a
 * regular node, and that choice decides which of the owning graph's collections it is registered
 * in. Most operations share one guard: when the node has a parent graph and is not a prototype,
 * the call is forwarded to that graph; otherwise it does nothing or returns a default. State
 * changes announce themselves through F# events and overridable hooks, and the Raise methods set
 * the order in which the two fire. A binding joins this node to one other node, and it is resolved
 * into a port-routing call on the graph unless the node is suspended.
 */
using System;
using System.Collections;
using System.Xml;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;

namespace Editing
{
        [Serializable]
        public abstract partial class GraphNode2 : D.IGraphElement, A.EditSnapshot, A.Element
        {
            public IDictionary Attributes
            {
                get { return attributes; }
            }

            public a.ChildList Links
            {
                get { return links; }
            }

            /// <summary>
            /// The setter moves the node between graphs but never writes the parent field itself.
            /// AssignParent is the only member in this class that writes it, so the getter reflects
            /// whatever that call last stored.
            /// </summary>
            public FSharpOption<GraphNode> Parent
            {
                get { return parent; }
                set
                {
                    FSharpOption<GraphNode> current = parent;
                    // Options are compared structurally, and None is represented as null.
                    // Assigning the same graph again is therefore a no-op, and the node is not
                    // removed and re-added.
                    if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(value, current))
                    {
                        // The node is removed from the old graph before it is added to the new
                        // one, so it is never registered in both. Which collection it leaves
                        // depends on isPrototype: prototypes live in GraphRef, and all other nodes
                        // live in ParentLink.
                        if (current != null)
                        {
                            GraphNode oldGraph = current.Value;
                            if (isPrototype)
                            {
                                oldGraph.GraphRef.Remove(this);
                            }
                            else
                            {
                                oldGraph.ParentLink.Remove(this);
                            }
                        }
                        // A null value only detaches. For a non-null value, the node is added to
                        // the matching collection of the new graph as a one-element F# list.
                        if (value != null)
                        {
                            GraphNode newGraph = value.Value;
                            if (isPrototype)
                            {
                                newGraph.GraphRef.AddRange(ListModule.OfArray(new[] { this }));
                            }
                            else
                            {
                                newGraph.ParentLink.AddRange(ListModule.OfArray(new[] { this }));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Unwraps the parent option into a plain object. A missing graph yields null.
            /// </summary>
            public object ParentValue
            {
                get
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current != null)
                    {
                        return current.Value;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Attachment can only be cleared through this setter. Setting it to true throws, and
            /// setting it to false detaches by assigning Parent = null, which removes the node from
            /// the old graph's collection. The isAttached field itself changes only through
            /// SetIsAttached.
            /// </summary>
            public bool IsAttached
            {
                get { return isAttached; }
                set
                {
                    if (value != isAttached)
                    {
                        if (value)
                            throw new Exception("The node must be attached to the graph");
                        Parent = null;
                    }
                }
            }

            public bool IsLinked
            {
                get { return isLinked; }
                // The graph check runs before the value comparison, so setting an unparented node
                // throws even when the new value equals the current one.
                set
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current == null)
                        throw new Exception("The graph is not set");
                    GraphNode graph = current.Value;
                    if (value != isLinked)
                    {
                        // The branch depends on the current state rather than on value, because
                        // value is already known to differ. A linked node is removed from the
                        // graph, and an unlinked one is added. Prototypes use ContextRef and other
                        // nodes use PortRef. The isLinked field is written only through
                        // SetIsLinked.
                        if (isLinked)
                        {
                            if (isPrototype)
                            {
                                graph.ContextRef.Remove(this);
                            }
                            else
                            {
                                graph.PortRef.Remove(this);
                            }
                        }
                        else if (isPrototype)
                        {
                            graph.ContextRef.AddRange(ListModule.OfArray(new[] { this }));
                        }
                        else
                        {
                            graph.PortRef.AddRange(ListModule.OfArray(new[] { this }));
                        }
                    }
                }
            }

            public bool IsPrototype
            {
                get { return isPrototype; }
                // The change only goes one way. A prototype set to false is instantiated through
                // the graph's ParentLink, while a non-prototype set to true throws. A graph is
                // required before any comparison, so even an unchanged value throws when no parent
                // is set.
                set
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current == null)
                        throw new Exception("The graph is not set");
                    GraphNode graph = current.Value;
                    if (value != isPrototype)
                    {
                        if (isPrototype)
                            graph.ParentLink.Instantiate(ListModule.OfArray(new[] { this }));
                        else
                            throw new Exception("Cannot become prototype");
                    }
                }
            }

            public bool IsVisible
            {
                get { return isVisible; }
                // The changing hook runs while isVisible still holds the old value, and the
                // changed hook runs after the write. When the value is equal, neither hook runs.
                set
                {
                    if (isVisible != value)
                    {
                        OnVisibilityChanging(EventArgs.Empty);
                        isVisible = value;
                        OnVisibilityChanged(EventArgs.Empty);
                    }
                }
            }

            public bool IsEnabled
            {
                get { return isEnabled; }
            }

            public bool IsLocked
            {
                get { return isLocked; }
            }

            public FSharpOption<a.Connection> Binding
            {
                get { return binding; }
                // Only internal code can assign a binding. The comparison is structural, so
                // assigning an equal Connection value raises neither event. When the value
                // differs, BindingChanging fires before the write and BindingChanged fires after
                // it, so handlers can read the old and new binding.
                internal set
                {
                    FSharpOption<a.Connection> current = binding;
                    if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(current, value))
                    {
                        bindingChanging.Trigger(this, EventArgs.Empty);
                        binding = value;
                        bindingChanged.Trigger(this, EventArgs.Empty);
                    }
                }
            }

            public bool IsSuspended
            {
                get { return isSuspended; }
            }

            /// <summary>
            /// Wraps whatever CreateReader returns through the XML factory, so an override of
            /// CreateReader changes this reader too.
            /// </summary>
            public FSharpFunc<XmlReader, A.Result<Unit>> Reader
            {
                get { return EventHandlers.XmlFactory.Create(CreateReader); }
            }

            public virtual void WriteXml(XmlWriter writer)
            {
            }

            public virtual bool ReadXml(XmlReader reader)
            {
                return false;
            }

            /// <summary>
            /// Every get constructs a new XmlNodeReader over this node and builds a reader function
            /// from it. Callers that need one instance should keep the result.
            /// </summary>
            public virtual FSharpFunc<XmlReader, A.Result<Unit>> CreateReader
            {
                get { return EventHandlers.XmlFunctionsHost.XmlReaderBuilder.Build<Unit>(new EventHandlers.XmlNodes.XmlNodeReader(this)); }
            }

            public virtual void Refresh()
            {
            }

            public virtual void OnNodeAdded(GraphNode2 node)
            {
            }

            public virtual void OnConnected(GraphNode2 node, A.EdgeKind kind, A.Direction direction)
            {
            }

            public virtual void OnConnecting(GraphNode2 node, A.EdgeKind kind)
            {
            }

            /// <summary>
            /// The default accepts any node. Overrides narrow which nodes this one will connect to.
            /// </summary>
            public virtual bool CanConnect(GraphNode2 node)
            {
                return true;
            }

            public virtual void Initialize()
            {
            }

            public virtual void Release()
            {
            }

            /// <summary>
            /// Each event property exposes only the subscribable Publish side. Triggering stays
            /// inside the class through the Raise methods and the base hooks.
            /// </summary>
            public IEvent<EventHandler<EventArgs>, EventArgs> ValueChanged
            {
                get { return valueChanged.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> NameChanged
            {
                get { return nameChanged.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> Resized
            {
                get { return resized.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> Reparented
            {
                get { return reparented.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> Selected
            {
                get { return selected.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> Deselected
            {
                get { return deselected.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> Opened
            {
                get { return opened.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> Closed
            {
                get { return closed.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> Collapsed
            {
                get { return collapsed.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> Expanded
            {
                get { return expanded.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> BindingChanging
            {
                get { return bindingChanging.Publish; }
            }

            public IEvent<EventHandler<EventArgs>, EventArgs> BindingChanged
            {
                get { return bindingChanged.Publish; }
            }

            /// <summary>
            /// These four events use the non-generic EventHandler delegate, unlike the
            /// EventHandler&lt;EventArgs&gt; events above.
            /// </summary>
            public IEvent<EventHandler, EventArgs> Attached
            {
                get { return attached.Publish; }
            }

            public IEvent<EventHandler, EventArgs> Detached
            {
                get { return detached.Publish; }
            }

            public IEvent<EventHandler, EventArgs> Activated
            {
                get { return activated.Publish; }
            }

            public IEvent<EventHandler, EventArgs> Deactivated
            {
                get { return deactivated.Publish; }
            }

            public virtual void OnCollapsed(EventArgs e)
            {
            }

            public virtual void OnExpanded(EventArgs e)
            {
            }

            public virtual void OnSelected(EventArgs e)
            {
            }

            public virtual void OnDeselecting(EventArgs e)
            {
            }

            public virtual void OnOpened(EventArgs e)
            {
            }

            public virtual void OnClosing(EventArgs e)
            {
            }

            public virtual void OnVisibilityChanging(EventArgs e)
            {
            }

            public virtual void OnVisibilityChanged(EventArgs e)
            {
            }

            /// <summary>
            /// The base implementation is the only place the Activated event is triggered. An
            /// override that skips the base call silences subscribers; the same applies to
            /// OnDeactivated.
            /// </summary>
            public virtual void OnActivated(EventArgs e)
            {
                activated.Trigger(this, e);
            }

            public virtual void OnDeactivated(EventArgs e)
            {
                deactivated.Trigger(this, e);
            }

            public virtual void Reset()
            {
            }

            /// <summary>
            /// These four Raise methods trigger only the public event. No virtual hook runs for
            /// value, name, size or parent changes.
            /// </summary>
            internal void RaiseValueChanged(EventArgs e)
            {
                valueChanged.Trigger(this, e);
            }

            internal void RaiseNameChanged(EventArgs e)
            {
                nameChanged.Trigger(this, e);
            }

            internal void RaiseResized(EventArgs e)
            {
                resized.Trigger(this, e);
            }

            internal void RaiseReparented(EventArgs e)
            {
                reparented.Trigger(this, e);
            }

            /// <summary>
            /// For select, open and collapse, the public event fires before the virtual hook runs.
            /// For deselect, close and expand, the hook runs first. Keep this order when adding new
            /// pairs. Attach and detach, like activate and deactivate, fire through the hook alone.
            /// </summary>
            internal void RaiseAttached(EventArgs e)
            {
                OnAttached(e);
            }

            internal void RaiseDetached(EventArgs e)
            {
                OnDetached(e);
            }

            internal void RaiseSelected(EventArgs e)
            {
                selected.Trigger(this, e);
                OnSelected(e);
            }

            internal void RaiseDeselected(EventArgs e)
            {
                OnDeselecting(e);
                deselected.Trigger(this, e);
            }

            internal void RaiseOpened(EventArgs e)
            {
                opened.Trigger(this, e);
                OnOpened(e);
            }

            internal void RaiseClosed(EventArgs e)
            {
                OnClosing(e);
                closed.Trigger(this, e);
            }

            internal void RaiseCollapsed(EventArgs e)
            {
                collapsed.Trigger(this, e);
                OnCollapsed(e);
            }

            internal void RaiseExpanded(EventArgs e)
            {
                OnExpanded(e);
                expanded.Trigger(this, e);
            }

            internal void RaiseActivated(EventArgs e)
            {
                OnActivated(e);
            }

            internal void RaiseDeactivated(EventArgs e)
            {
                OnDeactivated(e);
            }

            /// <summary>
            /// Writes the field directly. Unlike the Parent setter, it leaves the graph's
            /// collections and all events untouched.
            /// </summary>
            internal void AssignParent(FSharpOption<GraphNode> graph)
            {
                parent = graph;
            }

            /// <summary>
            /// Like AssignParent, these internal setters store the flag with no checks or
            /// notifications. The public setters of the same names do their graph work without
            /// writing these fields.
            /// </summary>
            internal void SetIsAttached(bool value)
            {
                isAttached = value;
            }

            internal void SetIsEnabled(bool value)
            {
                isEnabled = value;
            }

            internal void SetIsLinked(bool value)
            {
                isLinked = value;
            }

            internal void SetIsPrototype(bool value)
            {
                isPrototype = value;
            }

            internal void SetHandle(FSharpOption<A.Context> value)
            {
                handle = value;
            }

            internal void SetOwner(FSharpOption<A.Element> value)
            {
                owner = value;
            }

            /// <summary>
            /// The base implementation triggers the Attached event, and RaiseAttached only calls
            /// this method, so overrides must call the base or subscribers are not notified.
            /// </summary>
            public virtual void OnAttached(EventArgs e)
            {
                attached.Trigger(this, e);
            }

            /// <summary>
            /// The base implementation triggers the Detached event, and RaiseDetached only calls
            /// this method.
            /// </summary>
            public virtual void OnDetached(EventArgs e)
            {
                detached.Trigger(this, e);
            }

            public virtual void OnInputChanged(a.NodeChangeArgs e)
            {
            }

            public virtual void OnInputAdded(a.NodeChangeArgs e)
            {
            }

            public string Name
            {
                get { return name; }
            }

            public FSharpOption<A.Context> Handle
            {
                get { return handle; }
            }

            public FSharpOption<A.Element> Owner
            {
                get { return owner; }
            }

            /// <summary>
            /// Delegates acceptance to the parent graph. A prototype, or a node without a graph,
            /// accepts nothing.
            /// </summary>
            public bool Accepts(A.IEditContext context)
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    return graph.Accepts(context);
                }
                return false;
            }

            /// <summary>
            /// Reports the graph's HasActiveAction state. It is false for prototypes and for
            /// unparented nodes.
            /// </summary>
            public bool IsContained
            {
                get
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current != null && !isPrototype)
                    {
                        GraphNode graph = current.Value;
                        return graph.HasActiveAction;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Unlike the neighbouring queries, this one defaults to true when there is no graph or
            /// the node is a prototype.
            /// </summary>
            public bool IsRooted
            {
                get
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current != null && !isPrototype)
                    {
                        GraphNode graph = current.Value;
                        return graph.IsIdle;
                    }
                    return true;
                }
            }

            /// <summary>
            /// Mirrors the graph's IsRunning. It is false without a graph or for a prototype.
            /// </summary>
            public bool IsConnected
            {
                get
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current != null && !isPrototype)
                    {
                        GraphNode graph = current.Value;
                        return graph.IsRunning;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Visiting is forwarded to the graph rather than walking this node. It silently does
            /// nothing for prototypes and unparented nodes, and VisitUp behaves the same way.
            /// </summary>
            public void Visit(A.IEditContext context)
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.Visit(context);
                }
            }

            /// <summary>
            /// Forwards to the graph's RunAction. Reconnect below uses RunCompleteAction instead,
            /// and both are skipped under the same guard.
            /// </summary>
            public void Disconnect()
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.RunAction();
                }
            }

            public void VisitUp(A.IEditContext context)
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.VisitUp(context);
                }
            }

            public void Reconnect()
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.RunCompleteAction();
                }
            }

            /// <summary>
            /// Returns the parent graph cast to A.EditSnapshot, not this node. The explicit cast
            /// throws if the graph object does not implement that interface. It yields None for
            /// prototypes and unparented nodes.
            /// </summary>
            public FSharpOption<A.EditSnapshot> AsVisual
            {
                get
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current != null && !isPrototype)
                    {
                        GraphNode graph = current.Value;
                        return FSharpOption<A.EditSnapshot>.Some((A.EditSnapshot)graph);
                    }
                    return null;
                }
            }

            /// <summary>
            /// Returns the graph's ActionOwner, or null when the guard fails.
            /// </summary>
            public D.IGraphElement FindContainer
            {
                get
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current != null && !isPrototype)
                    {
                        GraphNode graph = current.Value;
                        return graph.ActionOwner;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Passes the graph's ActionRegister option through unchanged. A failed guard returns
            /// null, which is None.
            /// </summary>
            public FSharpOption<App.Xml.D> FindGroup
            {
                get
                {
                    FSharpOption<GraphNode> current = parent;
                    if (current != null && !isPrototype)
                    {
                        GraphNode graph = current.Value;
                        return graph.ActionRegister;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Apply and ApplyChange forward their argument to the graph unchanged. Neither does
            /// anything for a prototype or a detached node.
            /// </summary>
            public void Apply(A.Decoration decoration)
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.Apply(decoration);
                }
            }

            public void ApplyChange(D.IEditMessage message)
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.ApplyChange(message);
                }
            }

            /// <summary>
            /// The label goes to the graph's SetNotifiedLabel. SetLabelText uses
            /// SetNotifiedLabelFlag with the extra flag.
            /// </summary>
            public void SetLabel(string label)
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.SetNotifiedLabel(label);
                }
            }

            public void SetLabelText(string label, bool flag)
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.SetNotifiedLabelFlag(label, flag);
                }
            }

            /// <summary>
            /// Clearing the selection runs the graph's ExecuteAction.
            /// </summary>
            public void ClearSelection()
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.ExecuteAction();
                }
            }

            /// <summary>
            /// Forwards to the graph's SetFlag. The node's own isEnabled field, which IsEnabled
            /// reports, is left unchanged here and is written only by SetIsEnabled.
            /// </summary>
            public void SetEnabledState(bool enabled)
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.SetFlag(enabled);
                }
            }

            /// <summary>
            /// Calls the graph's Activate.
            /// </summary>
            public void ResetOwner()
            {
                FSharpOption<GraphNode> current = parent;
                if (current != null && !isPrototype)
                {
                    GraphNode graph = current.Value;
                    graph.Activate();
                }
            }

            /// <summary>
            /// These five methods are aliases, so they share the prototype and parent guard of the
            /// method each one calls.
            /// </summary>
            public void SetName(string label)
            {
                SetLabel(label);
            }

            public void SetNameAndFlag(string label, bool flag)
            {
                SetLabelText(label, flag);
            }

            public void ClearAll()
            {
                ClearSelection();
            }

            public void SetEnabled(bool enabled)
            {
                SetEnabledState(enabled);
            }

            public void ResetOwnerNow()
            {
                ResetOwner();
            }

            /// <summary>
            /// Defaults to false. Subclasses that hold children override it.
            /// </summary>
            public virtual bool IsComposite
            {
                get { return false; }
            }

            /// <summary>
            /// The internal slots from here on are plain storage with no validation or events. Code
            /// that uses them to chain or mark nodes is responsible for keeping them consistent.
            /// </summary>
            internal FSharpOption<GraphNode2> PreviousNode
            {
                get { return previousNode; }
                set { previousNode = value; }
            }

            internal FSharpOption<GraphNode2> Next
            {
                get { return next; }
                set { next = value; }
            }

            /// <summary>
            /// With a Unit option, only Some versus None carries meaning, so each of these slots
            /// acts as a nullable flag.
            /// </summary>
            internal FSharpOption<Unit> Marker
            {
                get { return marker; }
                set { marker = value; }
            }

            internal FSharpOption<GraphNode2> Anchor
            {
                get { return anchor; }
                set { anchor = value; }
            }

            internal FSharpOption<GraphNode2> Pivot
            {
                get { return pivot; }
                set { pivot = value; }
            }

            internal FSharpOption<Unit> Mark
            {
                get { return mark; }
                set { mark = value; }
            }

            internal FSharpOption<GraphNode2> Sibling
            {
                get { return sibling; }
                set { sibling = value; }
            }

            internal FSharpOption<GraphNode2> Neighbor
            {
                get { return neighbor; }
                set { neighbor = value; }
            }

            internal FSharpOption<Unit> Toggle
            {
                get { return toggle; }
                set { toggle = value; }
            }

            internal FSharpOption<GraphNode2> Origin
            {
                get { return origin; }
                set { origin = value; }
            }

            internal FSharpOption<GraphNode2> Target
            {
                get { return target; }
                set { target = value; }
            }

            internal FSharpOption<Unit> Checkpoint
            {
                get { return checkpoint; }
                set { checkpoint = value; }
            }

            /// <summary>
            /// Clears any pending name before resolving the binding, so the graph's tag is cleared
            /// before a port route can be added. ApplyPendingLabel is not part of this sequence.
            /// </summary>
            public void Unlink()
            {
                ApplyPendingName();
                ResolveBinding();
            }

            /// <summary>
            /// The pending string is discarded rather than applied, and its only effect is clearing
            /// the parent graph's tag. With nothing pending, the graph is not touched.
            /// </summary>
            internal void ApplyPendingName()
            {
                if (pendingName != null)
                {
                    pendingName = null;
                    FSharpOption<GraphNode> current = parent;
                    if (current != null)
                    {
                        current.Value.ClearTag();
                    }
                }
            }

            internal FSharpOption<string> PendingName
            {
                get { return pendingName; }
                set { pendingName = value; }
            }

            /// <summary>
            /// Works like ApplyPendingName but for the pending label, and it clears the same graph
            /// tag.
            /// </summary>
            internal void ApplyPendingLabel()
            {
                if (pendingLabel != null)
                {
                    pendingLabel = null;
                    FSharpOption<GraphNode> current = parent;
                    if (current != null)
                    {
                        current.Value.ClearTag();
                    }
                }
            }

            internal void ResolveBinding()
            {
                // Does nothing without a binding or while suspended. Resume calls this again once
                // suspension ends.
                if (binding != null && !isSuspended)
                {
                    FSharpOption<GraphNode2> start = null;
                    FSharpOption<GraphNode2> end = null;
                    FSharpOption<a.Connection> current = binding;
                    if (current != null)
                    {
                        // The five two-ended connection kinds copy both ends. The one-sided and
                        // other-sided kinds fill only one end, and any other case leaves both
                        // null, so the check below routes nothing for them.
                        switch (current.Value)
                        {
                            case a.Connection.StandardConnection standard:
                                start = FSharpOption<GraphNode2>.Some(standard.Item1);
                                end = FSharpOption<GraphNode2>.Some(standard.Item2);
                                break;
                            case a.Connection.ForwardConnection forward:
                                start = FSharpOption<GraphNode2>.Some(forward.Item1);
                                end = FSharpOption<GraphNode2>.Some(forward.Item2);
                                break;
                            case a.Connection.BackwardConnection backward:
                                start = FSharpOption<GraphNode2>.Some(backward.Item1);
                                end = FSharpOption<GraphNode2>.Some(backward.Item2);
                                break;
                            case a.Connection.RightConnection right:
                                start = FSharpOption<GraphNode2>.Some(right.Item1);
                                end = FSharpOption<GraphNode2>.Some(right.Item2);
                                break;
                            case a.Connection.LeftConnection left:
                                start = FSharpOption<GraphNode2>.Some(left.Item1);
                                end = FSharpOption<GraphNode2>.Some(left.Item2);
                                break;
                            case a.Connection.OneSidedConnection oneSided:
                                start = FSharpOption<GraphNode2>.Some(oneSided.Item1);
                                end = null;
                                break;
                            case a.Connection.OtherSidedConnection otherSided:
                                start = null;
                                end = FSharpOption<GraphNode2>.Some(otherSided.Item2);
                                break;
                        }
                    }
                    // Routing needs both ends and a parent graph. If either is missing, the method
                    // returns without routing or throwing.
                    if (start != null && end != null)
                    {
                        GraphNode2 second = end.Value;
                        GraphNode2 first = start.Value;
                        FSharpOption<GraphNode> graph = parent;
                        if (graph != null)
                        {
                            GraphNode owningGraph = graph.Value;
                            // The graph receives the opposite end. For example, a
                            // StandardConnection(n, this) gives first = n and second = this, the
                            // first test fails and the second matches, so RoutePortAdded gets a
                            // sequence holding n.
                            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first, this))
                                owningGraph.RoutePortAdded(new a.NodeSequence(ListModule.OfArray(new[] { second })));
                            else if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(second, this))
                                owningGraph.RoutePortAdded(new a.NodeSequence(ListModule.OfArray(new[] { first })));
                            else
                                throw new Exception("Invalid binding.");
                        }
                    }
                }
            }

            /// <summary>
            /// Only raises the flag. Binding changes made while suspended are not routed until
            /// Resume.
            /// </summary>
            public void Suspend()
            {
                isSuspended = true;
            }

            /// <summary>
            /// Resolves only on a real transition from suspended. A second Resume, or one without a
            /// prior Suspend, does nothing.
            /// </summary>
            public void Resume()
            {
                if (isSuspended)
                {
                    isSuspended = false;
                    ResolveBinding();
                }
            }

            internal FSharpOption<string> PendingLabel
            {
                get { return pendingLabel; }
                set { pendingLabel = value; }
            }

            /// <summary>
            /// This node is passed as the first endpoint to a new EdgeLinker, which performs the
            /// link. The Reversed variants swap the endpoints, and the IsConnectable variants ask
            /// CanLink without linking.
            /// </summary>
            public void Connect(a.Direction direction, GraphNode2 node)
            {
                new a.EdgeLinker(direction, this, node).Link();
            }

            public bool IsConnectable(a.Direction direction, GraphNode2 node)
            {
                return new a.EdgeLinker(direction, this, node).CanLink();
            }

            public void ConnectReversed(a.Direction direction, GraphNode2 node)
            {
                new a.EdgeLinker(direction, node, this).Link();
            }

            public bool IsConnectableReversed(a.Direction direction, GraphNode2 node)
            {
                return new a.EdgeLinker(direction, node, this).CanLink();
            }

            public virtual void OnLayoutChanging(EventArgs e)
            {
            }

            public virtual void OnLayoutChanged(EventArgs e)
            {
            }

            public virtual void OnRenderChanging(EventArgs e)
            {
            }

            public virtual void OnRenderChanged(EventArgs e)
            {
            }

            /// <summary>
            /// Layout and render changes have no public events. These Raise methods only call the
            /// overridable hooks.
            /// </summary>
            internal void RaiseLayoutChanging(EventArgs e)
            {
                OnLayoutChanging(e);
            }

            internal void RaiseLayoutChanged(EventArgs e)
            {
                OnLayoutChanged(e);
            }

            internal void RaiseRenderChanging(EventArgs e)
            {
                OnRenderChanging(e);
            }

            internal void RaiseRenderChanged(EventArgs e)
            {
                OnRenderChanged(e);
            }

            internal string Tag
            {
                get { return tag; }
                set { tag = value; }
            }

            /// <summary>
            /// Equality goes through F# generic equality, so the result follows the node's Equals
            /// rather than plain reference identity. Comparisons between GraphNode2 values
            /// anywhere, including against null, use these operators.
            /// </summary>
            public static bool operator ==(GraphNode2 left, GraphNode2 right)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(left, right);
            }

            public static bool operator !=(GraphNode2 left, GraphNode2 right)
            {
                return !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(left, right);
            }

            /// <summary>
            /// The explicit interface members forward to the public ones, so callers through
            /// A.Element, A.EditSnapshot or D.IGraphElement get the same guards and defaults.
            /// </summary>
            string A.Element.Name
            {
                get { return Name; }
            }

            FSharpOption<A.Context> A.Element.Handle
            {
                get { return Handle; }
            }

            FSharpOption<A.Element> A.Element.Owner
            {
                get { return Owner; }
            }

            bool A.EditSnapshot.Accepts(A.IEditContext context)
            {
                return Accepts(context);
            }

            bool A.EditSnapshot.IsRooted
            {
                get { return IsRooted; }
            }

            void A.EditSnapshot.Visit(A.IEditContext context)
            {
                Visit(context);
            }

            void A.EditSnapshot.VisitUp(A.IEditContext context)
            {
                VisitUp(context);
            }

            FSharpOption<A.EditSnapshot> A.EditSnapshot.AsVisual
            {
                get { return AsVisual; }
            }

            void A.EditSnapshot.Apply(A.Decoration decoration)
            {
                Apply(decoration);
            }

            void A.EditSnapshot.SetLabel(string label)
            {
                SetLabel(label);
            }

            void A.EditSnapshot.SetLabelText(string label, bool flag)
            {
                SetLabelText(label, flag);
            }

            void A.EditSnapshot.ClearSelection()
            {
                ClearSelection();
            }

            void A.EditSnapshot.SetEnabledState(bool enabled)
            {
                SetEnabledState(enabled);
            }

            void A.EditSnapshot.ResetOwner()
            {
                ResetOwner();
            }

            /// <summary>
            /// Container lookup and the state queries go through the public properties, which
            /// return null or false for detached nodes and prototypes, except IsRooted, which
            /// returns true.
            /// </summary>
            D.IGraphElement D.IGraphElement.FindContainer
            {
                get { return FindContainer; }
            }

            bool D.IGraphElement.IsContained
            {
                get { return IsContained; }
            }

            bool D.IGraphElement.IsConnected
            {
                get { return IsConnected; }
            }

            bool D.IGraphElement.IsRooted
            {
                get { return IsRooted; }
            }

            void D.IGraphElement.ApplyChange(D.IEditMessage message)
            {
                ApplyChange(message);
            }

            void D.IGraphElement.Disconnect()
            {
                Disconnect();
            }

            void D.IGraphElement.Reconnect()
            {
                Reconnect();
            }
        }
}
