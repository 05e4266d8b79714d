/*
 * Models one node of an editable graph: it holds input, output and link collections, publishes
 * change events, and hands editing work to an optional action register. Connecting goes from
 * ConnectWith through the ParentLink LinkSet (Assign or Merge) and then stamps a shared key on
 * both nodes. Port additions and removals are passed on through the current scope binding to the
 * peer node's ParentLink. Four optional fields hold the shared state: parentScope decides when
 * inputs and outputs are detached and reattached, actionRegister gates the editing calls, and
 * currentTag and currentScope record the connection key and the binding. Most members throw until
 * initCount reaches 1, so the node must not be used while it is still being constructed.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;
using static Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions;
using static Microsoft.FSharp.Core.PrintfModule;

namespace Editing
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class GraphNode : IDisposable, global::d.INotifyingNode, global::D.IGraphElement, A.EditSnapshot, A.Element
    {
        /// <summary>
        /// Returns the stored dictionary reference itself rather than a copy, so entries a caller
        /// adds or removes are seen by every later caller.
        /// </summary>
        public IDictionary Attributes()
        {
            // Most members open with this guard: an initCount below 1 means construction has not
            // finished, and FailInit throws rather than handing out a field that may not be set
            // yet.
            if (this.initCount < 1)
            {
                // FailInit throws, so on an uninitialised node control never reaches the return
                // below.
                IntrinsicFunctions.FailInit();
            }
            return this.attributes;
        }

        /// <summary>
        /// The four collection accessors return the live collections. Only firstInputs and
        /// firstOutputs are wrapped and detached or reattached by SetLabel and
        /// SetParentScope(Context). The second collections are never touched by those paths.
        /// </summary>
        internal A.NodeCollection<GraphNode2> FirstInputs()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.firstInputs;
        }

        internal A.NodeCollection<GraphNode2> SecondInputs()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.secondInputs;
        }

        internal A.NodeCollection<GraphNode2> FirstOutputs()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.firstOutputs;
        }

        internal A.NodeCollection<GraphNode2> SecondOutputs()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.secondOutputs;
        }

        /// <summary>
        /// Exposes the links collection typed only as IEnumerable, so callers can enumerate it but
        /// cannot add to it through this accessor.
        /// </summary>
        public IEnumerable<global::Graph.GraphItemBase> Links()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.links;
        }

        /// <summary>
        /// Each event accessor returns the Publish side of an event field. Callers can only
        /// subscribe, and Trigger stays with the code that holds the field.
        /// </summary>
        public IEvent<a.EdgeEventHandler, a.EdgeEventArgs> EdgeAdded()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.edgeAdded.Publish;
        }

        public IEvent<a.EdgeEventHandler, a.EdgeEventArgs> EdgeRemoved()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.edgeRemoved.Publish;
        }

        /// <summary>
        /// ConnectWith, MergeWith and the two port-routing methods all work through this LinkSet,
        /// either on this node's own ParentLink or on the peer's.
        /// </summary>
        public a.LinkSet ParentLink()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.parentLink;
        }

        /// <summary>
        /// PortRef, GraphRef and ContextRef return their stored references unchanged; nothing in
        /// this class assigns them after construction.
        /// </summary>
        public a.PortReference PortRef()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.portRef;
        }

        public a.GraphReference GraphRef()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.graphRef;
        }

        public a.ContextReference ContextRef()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.contextRef;
        }

        /// <summary>
        /// InputChanged subscribers are notified by RaiseInputChanged before the overridable
        /// OnInputChanged hook runs.
        /// </summary>
        public IEvent<a.NodeChangeHandler, a.NodeChangeArgs> InputChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.inputChanged.Publish;
        }

        /// <summary>
        /// InputRemoved is raised by RaiseInputRemoved, again before that method's virtual hook.
        /// </summary>
        public IEvent<a.NodeChangeHandler, a.NodeChangeArgs> InputRemoved()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.inputRemoved.Publish;
        }

        /// <summary>
        /// The events from here down carry a NodeSequence argument. Handlers receive the sequence
        /// object as it was passed to Trigger.
        /// </summary>
        public IEvent<a.NodeSequenceHandler, a.NodeSequence> OutputAdded()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.outputAdded.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> OutputRemoved()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.outputRemoved.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> OutputChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.outputChanged.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> PortAdded()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.portAdded.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> PortRemoved()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.portRemoved.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> PortChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.portChanged.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> SlotAdded()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.slotAdded.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> SlotRemoved()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.slotRemoved.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> SlotChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.slotChanged.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> LinkAdded()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.linkAdded.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> LinkRemoved()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.linkRemoved.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> LinkChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.linkChanged.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> NodeAdded()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.nodeAdded.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> NodeRemoved()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.nodeRemoved.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> NodeChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.nodeChanged.Publish;
        }

        public IEvent<a.NodeSequenceHandler, a.NodeSequence> NodeMoved()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.nodeMoved.Publish;
        }

        /// <summary>
        /// titleChanged fires from SetLabel and SetParentScope(Context) after inputs and outputs
        /// are reattached, and only when a parent scope is set at that point. SetTitle does not
        /// raise it; SetTitle calls OnTitleChanged instead.
        /// </summary>
        public IEvent<EventHandler, EventArgs> TitleChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.titleChanged.Publish;
        }

        /// <summary>
        /// selectionChanged fires before the detach step in SetLabel and SetParentScope(Context),
        /// and only when a parent scope was already set, so handlers still see the old label or
        /// scope.
        /// </summary>
        public IEvent<EventHandler, EventArgs> SelectionChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.selectionChanged.Publish;
        }

        /// <summary>
        /// Connects this node to other under a fresh key, unless the two already share the same
        /// key.
        /// </summary>
        public void ConnectWith(GraphNode other)
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            // tag is assigned only on the first branch; the fallback block below does not need it.
            FSharpOption<string> tag;
            // A None tag is held as null, so an untagged node always skips the equality test and
            // gets a new key.
            if (node.CurrentTag() != null)
            {
                tag = node.CurrentTag();
                FSharpOption<string> otherTag = other.CurrentTag();
                // F# generic equality compares the option contents by value. Example: both tags
                // Some "k1" gives true, and the call returns without reconnecting; Some "k1"
                // against None gives false.
                if (GenericEqualityIntrinsic<FSharpOption<string>>(tag, otherTag))
                {
                    return;
                }
                else
                {
                    GraphNode source = this;
                    GraphNode target = other;
                    // A new key is made for each connection, so every connect that gets past the
                    // tag check links the nodes under a distinct key.
                    Guid key = Guid.NewGuid();
                    // Guid text in the default format is 36 characters in hyphenated hex groups.
                    // ToLower keeps the key in lower case whatever the formatting gives.
                    source.ConnectWith(target, new A.Direction(FSharpOption<string>.Some(key.ToString().ToLower())));
                    return;
                }
            }
            {
                // Reached when this node has no tag; it does the same as the else branch above,
                // calling the two-argument overload with a fresh key.
                GraphNode source = this;
                GraphNode target = other;
                Guid key = Guid.NewGuid();
                source.ConnectWith(target, new A.Direction(FSharpOption<string>.Some(key.ToString().ToLower())));
                return;
            }
        }

        /// <summary>
        /// Links this node's ParentLink with other's under direction, then stamps direction.Key on
        /// both nodes. It repeats the shared-tag check so that callers passing their own direction
        /// are also stopped when the nodes already match.
        /// </summary>
        internal void ConnectWith(GraphNode other, A.Direction direction)
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            // Only this node's tag being Some triggers the test; if this is untagged and other is
            // tagged, the connection still goes ahead.
            if (node.CurrentTag() != null)
            {
                FSharpOption<string> tag = node.CurrentTag();
                FSharpOption<string> otherTag = other.CurrentTag();
                if (GenericEqualityIntrinsic<FSharpOption<string>>(tag, otherTag))
                {
                    return;
                }
            }
            // An empty ParentLink is filled with Assign and a non-empty one combined with Merge.
            // Example: the first connect from a fresh node has Count 0 and assigns; a second
            // connect to a third node finds Count 1 or more and merges.
            if (node.ParentLink().Count() == 0)
            {
                node.ParentLink().Assign(other.ParentLink(), direction);
            }
            else
            {
                node.ParentLink().Merge(other.ParentLink(), direction);
            }
            // SetParentScope is overloaded by argument type: the ScopeBinding, Context, Element,
            // ActionRegister and string-option overloads write different fields. The one chosen
            // here follows direction.Key's type, and both nodes get the same value.
            node.SetParentScope(direction.Key);
            other.SetParentScope(direction.Key);
        }

        /// <summary>
        /// Merges the two ParentLinks with no direction. Unlike ConnectWith it skips the tag check
        /// and changes neither node's tag or scope.
        /// </summary>
        public void MergeWith(GraphNode other)
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            node.ParentLink().Merge(other.ParentLink());
        }

        /// <summary>
        /// Raised by the ScopeBinding SetParentScope just before currentScope changes, so handlers
        /// that read CurrentScope still get the old binding.
        /// </summary>
        public IEvent<EventHandler, EventArgs> EnabledChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.enabledChanged.Publish;
        }

        /// <summary>
        /// Raised by the ScopeBinding SetParentScope just after currentScope is stored, so handlers
        /// read the new binding.
        /// </summary>
        public IEvent<EventHandler, EventArgs> VisibleChanged()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.visibleChanged.Publish;
        }

        /// <summary>
        /// The binding read by RoutePortAdded and RoutePortRemoved to find the peer node. While it
        /// is None, both return without doing anything.
        /// </summary>
        public FSharpOption<a.ScopeBinding> CurrentScope()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.currentScope;
        }

        /// <summary>
        /// Replaces the scope binding and brackets the change with two events: enabledChanged
        /// before the store and visibleChanged after it. Setting an equal value raises neither.
        /// </summary>
        internal void SetParentScope(FSharpOption<a.ScopeBinding> value)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<a.ScopeBinding> previous = this.currentScope;
            // Generic equality treats two None values (both null) as equal, so clearing an already
            // empty binding fires no events.
            if (!GenericEqualityIntrinsic(previous, value))
            {
                // Triggered before the store, so enabledChanged handlers see the previous binding.
                this.enabledChanged.Trigger(this, EventArgs.Empty);
                this.currentScope = value;
                // Triggered after the store, so visibleChanged handlers see the new binding.
                // Example: None to Some b gives enabledChanged while CurrentScope is None, then
                // visibleChanged while it is Some b.
                this.visibleChanged.Trigger(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Overridable hooks whose base bodies do nothing beyond the init guard. Subclasses
        /// override them, and the Raise and Route methods below call some of them after their own
        /// work.
        /// </summary>
        public virtual void OnInputChanged(a.NodeChangeArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnInputAdded(a.NodeChangeArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnOutputRemoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnOutputAddedHandler(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnOutputChanged(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnOutputMoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnPortChanging(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnPortChangedHandler(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnSlotAdded(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnSlotRemoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnSlotChanged(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnSlotMoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnPortAdded(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnPortRemoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnLinkAdded(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnLinkRemoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnLinkChanged(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnLinkMoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnNodeAdded(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnNodeRemoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnNodeChanged(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnNodeMoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnGroupAdded(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnGroupRemoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnGroupChanged(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnGroupMoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        /// <summary>
        /// Notifies event subscribers first and then the virtual hook, so external handlers always
        /// run before a subclass override sees the change.
        /// </summary>
        internal void RaiseInputChanged(a.NodeChangeArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.inputChanged.Trigger(this, args);
            this.OnInputChanged(args);
        }

        /// <summary>
        /// Subscribers to inputRemoved are notified first, then the virtual hook called below runs.
        /// </summary>
        internal void RaiseInputRemoved(a.NodeChangeArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.inputRemoved.Trigger(this, args);
            this.OnInputAdded(args);
        }

        /// <summary>
        /// Passes an added port sequence to the peer named by the current scope binding by merging
        /// the items into the peer's ParentLink, then runs the OnPortAdded hook. With no binding it
        /// returns early and the hook is not called.
        /// </summary>
        internal void RoutePortAdded(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<a.ScopeBinding> scope = this.currentScope;
            // None is null here; the early return means an unbound node neither forwards the ports
            // nor calls OnPortAdded.
            if (scope == null)
            {
                return;
            }
            FSharpOption<a.ScopeBinding> binding = scope;
            GraphNode source = binding.Value.Source;
            GraphNode target = binding.Value.Target;
            // self.contents holds this node's own reference; CheckThis fails if that reference has
            // not been set yet. The target side is tested first, so a binding whose source and
            // target are both this node takes this branch.
            if (GenericEqualityIntrinsic(CheckThis(this.self.contents), target))
            {
                // Acting as the target, this node merges the items into the source's ParentLink,
                // passing itself as the other end and true as the last argument.
                source.ParentLink().Merge(sequence.Items(), target, true);
            }
            else
            {
                if (GenericEqualityIntrinsic(CheckThis(this.self.contents), source))
                {
                    // Acting as the source, this node merges into the target's ParentLink with
                    // false, the mirror of the branch above.
                    target.ParentLink().Merge(sequence.Items(), source, false);
                }
                else
                {
                    // A binding that names neither end as this node is treated as broken, and the
                    // formatted failure throws, so OnPortAdded is not reached.
                    PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("Invalid binding."));
                }
            }
            // Runs only after a successful forward, so overrides can assume the peer's ParentLink
            // already holds the items.
            this.OnPortAdded(sequence);
        }

        /// <summary>
        /// Same routing as RoutePortAdded, but it calls Assign on the peer's ParentLink instead of
        /// Merge and then runs OnPortRemoved. The same early return and the same failure apply.
        /// </summary>
        internal void RoutePortRemoved(a.NodeSequence sequence)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<a.ScopeBinding> scope = this.currentScope;
            if (scope == null)
            {
                return;
            }
            FSharpOption<a.ScopeBinding> binding = scope;
            GraphNode source = binding.Value.Source;
            GraphNode target = binding.Value.Target;
            if (GenericEqualityIntrinsic(CheckThis(this.self.contents), target))
            {
                // Target branch: the source's ParentLink is assigned the items with this node as
                // the other end and true.
                source.ParentLink().Assign(sequence.Items(), target, true);
            }
            else
            {
                if (GenericEqualityIntrinsic(CheckThis(this.self.contents), source))
                {
                    target.ParentLink().Assign(sequence.Items(), source, false);
                }
                else
                {
                    PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("Invalid binding."));
                }
            }
            // Like the add path, the hook runs only when a binding was present and matched one
            // end.
            this.OnPortRemoved(sequence);
        }

        public string Label()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.label;
        }

        /// <summary>
        /// Changes the label and, while the node has a parent scope, detaches inputs and outputs
        /// under the old label and reattaches them under the new one. Without a parent scope the
        /// label is stored with no events or detaching.
        /// </summary>
        internal void SetLabel(string value)
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            // string.Equals handles null on either side, so setting null over null is a no-op,
            // while null to "x" counts as a change.
            if (!string.Equals(this.label, value))
            {
                // Detaching runs before the store, so DetachInputs and DetachOutputs act while the
                // old label is still in place.
                if (this.parentScope != null)
                {
                    this.selectionChanged.Trigger(this, EventArgs.Empty);
                    // A new NodeSequence wraps firstInputs for each call; only the first input and
                    // output collections are detached here.
                    node.DetachInputs(new a.NodeSequence(this.firstInputs));
                    node.DetachOutputs(new a.NodeSequence(this.firstOutputs));
                }
                // Stored between the two phases, so the detach half sees the old value and the
                // attach half sees the new one.
                this.label = value;
                // parentScope is read again, but this method does not change it, so the attach
                // phase runs exactly when the detach phase did.
                if (this.parentScope != null)
                {
                    node.AttachInputs(new a.NodeSequence(this.firstInputs));
                    node.AttachOutputs(new a.NodeSequence(this.firstOutputs));
                    // titleChanged fires last, after reattaching, so handlers see a node that is
                    // fully attached under its new label.
                    this.titleChanged.Trigger(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// None means the node is outside any context. SetLabel and SetParentScope(Context) use
        /// this to decide whether to detach and reattach.
        /// </summary>
        public FSharpOption<A.Context> ParentScope()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.parentScope;
        }

        /// <summary>
        /// Moves the node to a new context: it detaches under the old one if there was one, stores
        /// the value, then attaches under the new one if there is one. Example: None to Some c
        /// attaches and raises titleChanged only; Some c to None raises selectionChanged and
        /// detaches only.
        /// </summary>
        public void SetParentScope(FSharpOption<A.Context> value)
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<A.Context> previous = this.parentScope;
            // Equal options, including None over None, leave the node untouched and raise no
            // events.
            if (!GenericEqualityIntrinsic(previous, value))
            {
                // Tests the old scope, so a node entering its first context has nothing to detach.
                if (this.parentScope != null)
                {
                    this.selectionChanged.Trigger(this, EventArgs.Empty);
                    node.DetachInputs(new a.NodeSequence(this.firstInputs));
                    node.DetachOutputs(new a.NodeSequence(this.firstOutputs));
                }
                // The store happens between the phases, so DetachInputs runs while the old context
                // is in place and AttachInputs runs with the new one.
                this.parentScope = value;
                // Tests the new scope, so a node leaving all contexts is only detached and gets no
                // titleChanged.
                if (this.parentScope != null)
                {
                    node.AttachInputs(new a.NodeSequence(this.firstInputs));
                    node.AttachOutputs(new a.NodeSequence(this.firstOutputs));
                    this.titleChanged.Trigger(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Unwraps ParentScope into a plain object for callers that do not use F# options; None
        /// comes back as null.
        /// </summary>
        public object CurrentContext()
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<A.Context> scope = node.ParentScope();
            if (scope != null)
            {
                return scope.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Converts an object into the Context option and applies it through
        /// SetParentScope(Context). null clears the scope; any other type throws.
        /// </summary>
        public void SetCurrentContext(object value)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            object candidate;
            GraphNode owner = this;
            candidate = value;
            GraphNode target;
            FSharpOption<A.Context> context;
            if (candidate != null)
            {
                // A non-null value that is not a Context is rejected before any state changes.
                if (!(candidate is A.Context))
                {
                    target = owner;
                    context = PrintFormatToStringThenFail<FSharpOption<A.Context>, FSharpOption<A.Context>>(new PrintfFormat<FSharpOption<A.Context>, Unit, string, FSharpOption<A.Context>, Unit>("Expected the operation context"));
                }
                else
                {
                    target = owner;
                    // The cast cannot fail, because the type test above has already passed.
                    context = FSharpOption<A.Context>.Some((A.Context)candidate);
                }
            }
            else
            {
                target = owner;
                // A null input maps to None, which detaches the node from its current context.
                context = null;
            }
            // target is always this node; the overload taking FSharpOption<Context> is the one
            // chosen, so the detach and reattach logic applies.
            target.SetParentScope(context);
        }

        /// <summary>
        /// The operation scope is a plain slot: its setter stores the value without comparing it
        /// and without raising events.
        /// </summary>
        public FSharpOption<A.Element> OperationScope()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.operationScope;
        }

        /// <summary>
        /// Overload for the Element option: it overwrites operationScope unconditionally, unlike
        /// the Context overload.
        /// </summary>
        public void SetParentScope(FSharpOption<A.Element> value)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.operationScope = value;
        }

        /// <summary>
        /// Asks the register whether an action is active for context. With no register the answer
        /// is false, which makes HandleInputConnection and HandleOutputConnection ignore the event.
        /// </summary>
        public bool HasActiveAction(A.IEditContext context)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                // The register value is cast to EditHistory; a register of any other type makes
                // the cast throw InvalidCastException.
                return ((EditHistory)register.Value).HasActiveAction(context);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same as the overload above, but it always asks about the Primary edit context.
        /// </summary>
        public bool HasActiveAction()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                return ((EditHistory)register.Value).HasActiveAction(global::A.IEditContext.Primary);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// With no register the node counts as idle, so the defaults are: not active, idle, not
        /// running.
        /// </summary>
        public bool IsIdle()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                return ((EditHistory)register.Value).IsIdle();
            }
            else
            {
                // true, not false, is returned here: with no register there is nothing in
                // progress.
                return true;
            }
        }

        /// <summary>
        /// Unlike its neighbours, this one does not cast to EditHistory; it asks the register's
        /// Element.
        /// </summary>
        public bool IsRunning()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                global::App.Xml.ActionRegister value = register.Value;
                return value.Element.IsRunning();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each Run method passes the call to the register and does nothing when there is none; the
        /// overloads without a context use Primary.
        /// </summary>
        public void RunAction(A.IEditContext context)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).RunAction(context);
            }
        }

        public void RunAction()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).RunAction(global::A.IEditContext.Primary);
            }
        }

        /// <summary>
        /// Runs the complete form of the action; it behaves the same when there is no register.
        /// </summary>
        public void RunCompleteAction(A.IEditContext context)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).RunCompleteAction(context);
            }
        }

        public void RunCompleteAction()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).RunCompleteAction(global::A.IEditContext.Primary);
            }
        }

        /// <summary>
        /// The register backs the whole editing surface below: HasActiveAction, Run*, Apply,
        /// ApplyChange, the label notifications, ExecuteAction, SetFlag and Activate.
        /// </summary>
        public FSharpOption<global::App.Xml.ActionRegister> ActionRegister()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.actionRegister;
        }

        /// <summary>
        /// Overload for the ActionRegister option: it stores the value unconditionally and raises
        /// no events.
        /// </summary>
        public void SetParentScope(FSharpOption<global::App.Xml.ActionRegister> value)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.actionRegister = value;
        }

        /// <summary>
        /// Object-typed view of the register for callers that do not use F# options; None comes
        /// back as null.
        /// </summary>
        public object RegisteredAction()
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = node.ActionRegister();
            if (register != null)
            {
                return register.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Mirrors SetCurrentContext for the register: null clears it, an ActionRegister is wrapped
        /// in Some, and any other type throws.
        /// </summary>
        public void SetActionRegister(object value)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            object candidate;
            GraphNode owner = this;
            candidate = value;
            GraphNode target;
            FSharpOption<global::App.Xml.ActionRegister> register;
            if (candidate != null)
            {
                if (!(candidate is global::App.Xml.ActionRegister))
                {
                    target = owner;
                    register = PrintFormatToStringThenFail<FSharpOption<global::App.Xml.ActionRegister>, FSharpOption<global::App.Xml.ActionRegister>>(new PrintfFormat<FSharpOption<global::App.Xml.ActionRegister>, Unit, string, FSharpOption<global::App.Xml.ActionRegister>, Unit>("Expected the operation action register"));
                }
                else
                {
                    target = owner;
                    register = FSharpOption<global::App.Xml.ActionRegister>.Some((global::App.Xml.ActionRegister)candidate);
                }
            }
            else
            {
                target = owner;
                register = null;
            }
            // Resolves to the FSharpOption<ActionRegister> overload, which overwrites
            // actionRegister.
            target.SetParentScope(register);
        }

        /// <summary>
        /// Exposes the register as an EditSnapshot. The explicit cast throws if the register value
        /// does not implement it.
        /// </summary>
        public FSharpOption<A.EditSnapshot> ActionSource()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                global::App.Xml.ActionRegister value = register.Value;
                return FSharpOption<A.EditSnapshot>.Some((A.EditSnapshot)value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Passes the question to the register's Element; with no register the owner is null.
        /// </summary>
        public global::D.IGraphElement ActionOwner()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                global::App.Xml.ActionRegister value = register.Value;
                return value.Element.ActionOwner();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Records a decoration on the register's EditHistory. SetTitle and SetEnabledFlag call
        /// this, so without a register their edits are not recorded, but the fields still change.
        /// </summary>
        public void Apply(A.Decoration decoration)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).Apply(decoration);
            }
        }

        /// <summary>
        /// Calls ApplyChange on the register value itself, with no cast to EditHistory.
        /// </summary>
        public void ApplyChange(global::D.IEditMessage message)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                register.Value.ApplyChange(message);
            }
        }

        /// <summary>
        /// Converts the kind with ToString() and reuses the string overload, so both forms reach
        /// the same register call.
        /// </summary>
        internal void SetNotifiedLabel(A.LabelKind kind)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.SetNotifiedLabel(kind.ToString());
        }

        internal void SetNotifiedLabelFlag(A.LabelKind kind, bool flag)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.SetNotifiedLabelFlag(kind.ToString(), flag);
        }

        /// <summary>
        /// Passes the text on to the register's EditHistory; it has no effect when no register is
        /// set.
        /// </summary>
        public void SetNotifiedLabel(string text)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).SetNotifiedLabel(text);
            }
        }

        /// <summary>
        /// Like SetNotifiedLabel, with an extra flag passed through unchanged.
        /// </summary>
        public void SetNotifiedLabelFlag(string text, bool flag)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).SetNotifiedLabelFlag(text, flag);
            }
        }

        /// <summary>
        /// ExecuteAction, SetFlag and Activate each pass straight to the register's EditHistory and
        /// do nothing without a register.
        /// </summary>
        public void ExecuteAction()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).ExecuteAction();
            }
        }

        public void SetFlag(bool flag)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).SetFlag(flag);
            }
        }

        public void Activate()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            FSharpOption<global::App.Xml.ActionRegister> register = this.actionRegister;
            if (register != null)
            {
                ((EditHistory)register.Value).Activate();
            }
        }

        /// <summary>
        /// Deactivate and Reset have no effect beyond the init guard; they do not consult the
        /// register.
        /// </summary>
        public void Deactivate()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public void Reset()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        /// <summary>
        /// The five methods from here are aliases: NotifyTitle to SetNotifiedLabel, NotifyLabel to
        /// SetNotifiedLabelFlag, ExecuteReset to ExecuteAction, ApplyFlag to SetFlag and Complete
        /// to Activate.
        /// </summary>
        public void NotifyTitle(string text)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.SetNotifiedLabel(text);
        }

        public void NotifyLabel(string text, bool flag)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.SetNotifiedLabelFlag(text, flag);
        }

        public void ExecuteReset()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.ExecuteAction();
        }

        public void ApplyFlag(bool flag)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.SetFlag(flag);
        }

        public void Complete()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.Activate();
        }

        /// <summary>
        /// Clears the connection key, after which ConnectWith no longer treats this node as already
        /// joined to a node with the same key.
        /// </summary>
        public virtual void ClearTag()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.currentTag = null;
        }

        /// <summary>
        /// The key ConnectWith compares before linking. ConnectWith(other, direction) writes it
        /// through the string-option SetParentScope overload when Key has that type.
        /// </summary>
        internal FSharpOption<string> CurrentTag()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.currentTag;
        }

        /// <summary>
        /// Overload for the string option: it stores the tag without comparing it and without
        /// raising events.
        /// </summary>
        internal void SetParentScope(FSharpOption<string> value)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.currentTag = value;
        }

        /// <summary>
        /// The base class reports the node as neither read-only nor locked; subclasses override to
        /// change that.
        /// </summary>
        public virtual bool IsReadOnly()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return false;
        }

        public virtual bool IsLocked()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return false;
        }

        /// <summary>
        /// OnRaisedA through OnRaisedD each call the matching Raise method directly.
        /// </summary>
        public void OnRaisedA(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.RaiseA(args);
        }

        public void OnRaisedB(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.RaiseB(args);
        }

        public void OnRaisedC(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.RaiseC(args);
        }

        public void OnRaisedD(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.RaiseD(args);
        }

        /// <summary>
        /// An untyped slot that callers may fill as they like; the setter stores without events.
        /// </summary>
        public object UserData()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.userData;
        }

        public void SetUserData(object value)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.userData = value;
        }

        /// <summary>
        /// Empty virtual handlers; OnRaisedE and OnRaisedF call them, so a subclass override is the
        /// only way those calls do anything.
        /// </summary>
        public virtual void HandleRaisedE(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void HandleRaisedF(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public void OnRaisedE(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.HandleRaisedE(args);
        }

        public void OnRaisedF(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.HandleRaisedF(args);
        }

        /// <summary>
        /// A second untyped slot, handled the same way as UserData.
        /// </summary>
        public object ExtraData()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.extraData;
        }

        public void SetExtraData(object value)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.extraData = value;
        }

        /// <summary>
        /// Empty virtual handlers called by OnRaisedG and OnRaisedH, in the same pattern as E and
        /// F.
        /// </summary>
        public virtual void HandleRaisedG(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void HandleRaisedH(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public void OnRaisedG(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.HandleRaisedG(args);
        }

        public void OnRaisedH(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.HandleRaisedH(args);
        }

        public string Title()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.title;
        }

        /// <summary>
        /// Sets the title and records the change on the register as a TitleEdit holding the old and
        /// new text, between the OnTitleChanging and OnTitleChanged hooks.
        /// </summary>
        public void SetTitle(string value)
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            // An unchanged title skips both hooks and records no edit.
            if (!string.Equals(this.title, value))
            {
                // Runs while the old title is still stored, so overrides can read the value being
                // replaced.
                this.OnTitleChanging(EventArgs.Empty);
                // The edit is built before the store, so this.title still holds the old value.
                // Example: "A" to "B" records TitleEdit(this, "A", "B").
                node.Apply(new global::Graph.TitleEdit(this, this.title, value));
                // The title is stored even when no register is set, because Apply simply does
                // nothing in that case.
                this.title = value;
                // Runs after the store; it does not trigger titleChanged, so TitleChanged
                // subscribers are not told about SetTitle changes.
                this.OnTitleChanged(EventArgs.Empty);
            }
        }

        public virtual void OnTitleChanging(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public virtual void OnTitleChanged(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        public bool IsEnabled()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.isEnabled;
        }

        /// <summary>
        /// Sets the enabled flag using the same sequence as SetTitle: a before hook, the recorded
        /// edit, the store, then an after hook.
        /// </summary>
        public void SetEnabledFlag(bool value)
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            // An unchanged value raises neither event and records nothing.
            if (this.isEnabled != value)
            {
                // OnEnabledChanged fires enabledEvent while isEnabled still holds the old value.
                OnEnabledChanged(EventArgs.Empty);
                // The old and new flags are captured before the store. Example: true to false
                // records (this, true, false).
                node.Apply(new global::Graph.RelationFactory(this, this.isEnabled, value));
                this.isEnabled = value;
                // OnDisabledChanged fires disabledEvent after the store, whichever way the flag
                // moved.
                OnDisabledChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// enabledEvent and disabledEvent are triggered only through the two virtual On methods
        /// below, so an override that skips the base call stops the event.
        /// </summary>
        public IEvent<EventHandler, EventArgs> EnabledEvent()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.enabledEvent.Publish;
        }

        public IEvent<EventHandler, EventArgs> DisabledEvent()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.disabledEvent.Publish;
        }

        public virtual void OnEnabledChanged(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.enabledEvent.Trigger(this, args);
        }

        public virtual void OnDisabledChanged(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.disabledEvent.Trigger(this, args);
        }

        /// <summary>
        /// hoverStarted and hoverEnded are triggered by OnDragStarted and OnDragEnded, not by
        /// OnHoverStarted and OnHoverEnded, which use hoverIn and hoverOut.
        /// </summary>
        public IEvent<EventHandler, EventArgs> HoverStartedEvent()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.hoverStarted.Publish;
        }

        public IEvent<EventHandler, EventArgs> HoverEndedEvent()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.hoverEnded.Publish;
        }

        /// <summary>
        /// Each of these virtual methods triggers one event field with this node as the sender;
        /// overrides should call the base method to keep subscribers informed.
        /// </summary>
        public virtual void OnActionEvent(global::e.ActionEventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.actionEvent.Trigger(this, args);
        }

        public virtual void OnHoverStarted(global::d.HoverEventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.hoverIn.Trigger(this, args);
        }

        public virtual void OnHoverEnded(global::d.HoverEventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.hoverOut.Trigger(this, args);
        }

        public virtual void OnDragStarted(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.hoverStarted.Trigger(this, args);
        }

        public virtual void OnDragEnded(EventArgs args)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.hoverEnded.Trigger(this, args);
        }

        /// <summary>
        /// The base Dispose does nothing beyond the init guard. IDisposable.Dispose calls this
        /// virtual method, so one override covers both paths.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
        }

        /// <summary>
        /// The explicit interface members from here on call the public members of the same name.
        /// Calls made through an interface therefore get the same results, including the defaults
        /// when no register is set.
        /// </summary>
        string A.Element.Label()
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return node.Label();
        }

        FSharpOption<A.Context> A.Element.ParentScope()
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return node.ParentScope();
        }

        FSharpOption<A.Element> A.Element.OperationScope()
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return node.OperationScope();
        }

        /// <summary>
        /// The EditSnapshot members pass their arguments through unchanged, so the register's
        /// EditHistory sees the same context and values.
        /// </summary>
        bool A.EditSnapshot.HasActiveAction(A.IEditContext context)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.HasActiveAction(context);
        }

        bool A.EditSnapshot.IsIdle()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.IsIdle();
        }

        void A.EditSnapshot.RunAction(A.IEditContext context)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.RunAction(context);
        }

        void A.EditSnapshot.RunCompleteAction(A.IEditContext context)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.RunCompleteAction(context);
        }

        FSharpOption<A.EditSnapshot> A.EditSnapshot.ActionSource()
        {
            GraphNode node = this;
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return node.ActionSource();
        }

        void A.EditSnapshot.Apply(A.Decoration decoration)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.Apply(decoration);
        }

        void A.EditSnapshot.SetNotifiedLabel(string text)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.SetNotifiedLabel(text);
        }

        void A.EditSnapshot.SetNotifiedLabelFlag(string text, bool flag)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.SetNotifiedLabelFlag(text, flag);
        }

        void A.EditSnapshot.ExecuteAction()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.ExecuteAction();
        }

        void A.EditSnapshot.SetFlag(bool flag)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.SetFlag(flag);
        }

        void A.EditSnapshot.Activate()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.Activate();
        }

        /// <summary>
        /// The IGraphElement members use the public overloads without a context, which fill in the
        /// Primary edit context where needed.
        /// </summary>
        global::D.IGraphElement global::D.IGraphElement.ActionOwner()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.ActionOwner();
        }

        bool global::D.IGraphElement.HasActiveAction()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.HasActiveAction();
        }

        bool global::D.IGraphElement.IsRunning()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.IsRunning();
        }

        bool global::D.IGraphElement.IsIdle()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            return this.IsIdle();
        }

        void global::D.IGraphElement.ApplyChange(global::D.IEditMessage message)
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.ApplyChange(message);
        }

        void global::D.IGraphElement.RunAction()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.RunAction();
        }

        void global::D.IGraphElement.RunCompleteAction()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.RunCompleteAction();
        }

        /// <summary>
        /// The guard runs twice on this path, once here and once in the public Dispose; both check
        /// the same condition.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this.initCount < 1)
            {
                IntrinsicFunctions.FailInit();
            }
            this.Dispose();
        }

        /// <summary>
        /// Turns an input connection event into a recorded edit when an action is active. Prototype
        /// endpoints are skipped, and the event is dropped when neither edit context is active.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal void HandleInputConnection(a.InputConnector connector, a.NodeChangeArgs args)
        {
            // Relation() is read twice, once per endpoint, and the same relation is read again
            // when building the edit.
            GraphNode2 source = args.Relation().Source;
            GraphNode2 target = args.Relation().Target;
            // Goes on only when neither endpoint is a prototype; if either one is a prototype, the
            // method returns with nothing recorded.
            if (!(!source.IsPrototype() && !target.IsPrototype()))
            {
                return;
            }
            // The call goes through self.contents, so CheckThis fails if the self reference has
            // not been set yet.
            bool primary = CheckThis(this.self.contents).HasActiveAction(global::A.IEditContext.Primary);
            // The && short-circuits, so Secondary is queried only when Primary is inactive, and at
            // most one flag is true. Example: Primary active gives (true, false) with no second
            // query; Primary idle and Secondary active gives (false, true).
            bool secondary =
              !primary && CheckThis(this.self.contents).HasActiveAction(global::A.IEditContext.Secondary);
            // With no active action in either context, including the case of no register, no edit
            // is created.
            if (!primary && !secondary)
            {
                return;
            }
            // The factory receives the connector, the relation and both flags, so it can tell
            // which context triggered it.
            CheckThis(this.self.contents).Apply(new global::Graph.RelationOperationFactory(connector, args.Relation(), primary, secondary));
        }

        /// <summary>
        /// Records added output items as an OutputEdit, but only while a Primary action is active.
        /// The Secondary context is not consulted here.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal void HandleOutputConnection(a.OutputConnector connector, a.NodeSequence sequence)
        {
            if (!CheckThis(this.self.contents).HasActiveAction(global::A.IEditContext.Primary))
            {
                return;
            }
            // The edit captures the connector, this node and the sequence's items; Apply then
            // passes it to the register's EditHistory.
            CheckThis(this.self.contents).Apply(new global::Graph.OutputEdit(connector, CheckThis(this.self.contents), sequence.Items()));
        }

        /// <summary>
        /// Requires that child's parent is set and is this node; in every other case it throws
        /// "Invalid graph".
        /// </summary>
        internal void ValidateGraph(GraphNode2 child)
        {
            FSharpOption<GraphNode> parent = child.Parent();
            if (parent != null)
            {
                // Uses generic equality on the two nodes, so a matching parent returns early and
                // skips the failure.
                if (GenericEqualityIntrinsic<GraphNode>(parent.Value, CheckThis(this.self.contents)))
                {
                    return;
                }
            }
            // Reached when the parent is None or is another node.
            PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("Invalid graph"));
        }

        /// <summary>
        /// Throws if child already has a parent. It is the opposite condition of ValidateGraph:
        /// that one requires this node as the parent, this one requires no parent.
        /// </summary>
        internal void CheckGraph(GraphNode2 child)
        {
            if (child.Parent() != null)
            {
                PrintFormatToStringThenFail<Unit, Unit>(new PrintfFormat<Unit, Unit, string, Unit, Unit>("Invalid graph"));
            }
        }

        internal void VisitNode(GraphNode2 child)
        {
        }

        internal void VisitEdge(GraphNode2 child)
        {
        }

        internal void VisitPort(GraphNode2 child)
        {
        }

        internal void VisitSlot(GraphNode2 child)
        {
        }

        internal void VisitLink(GraphNode2 child)
        {
        }

        internal void VisitGroup(GraphNode2 child)
        {
        }

        internal void VisitScope(GraphNode2 child)
        {
        }
    }
}
