/*
 * Implements a graph node that publishes F# events for structural, selection, visibility and value
 * changes, and forwards most command calls to an optional action register. Connect and Merge work
 * on the graph object returned by Network(), and Connect stamps both nodes with a shared path id
 * that guards against connecting the same pair twice. Selection and focus setters compare old and
 * new values, and they fire events only when the value really changes; focus changes also detach
 * and reattach the input and dependency collections. Title and visibility setters wrap each change
 * in an operation that goes through Apply, so the change is recorded only when an action register
 * is set. The explicit interface members at the end map the INamedItem, ParentNode,
 * IOperationTarget and IDisposable contracts onto these public methods.
 */
namespace App.Bases {
    [System.Serializable]
    public partial class Node : System.IDisposable, App.Transactions.ITransactional, App.Operations.IOperationTarget, App.Contracts.ParentNode, App.Contracts.INamedItem
    {
        /// <summary>
        /// Accessors from here to Items return the stored field as it is, so callers work on the
        /// same collections and dictionary the node uses internally.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.IDictionary Options()
        {
            return options;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal App.Contracts.ElementSource<GraphNode> Inputs()
        {
            return inputs;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal App.Contracts.ElementSource<GraphNode> Outputs()
        {
            return outputs;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal App.Contracts.ElementSource<GraphNode> Dependencies()
        {
            return dependencies;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal App.Contracts.ElementSource<GraphNode> Dependents()
        {
            return dependents;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.IEnumerable<App.Model.GraphElementHolder> Items()
        {
            return items;
        }

        /// <summary>
        /// Each event accessor returns the Publish side of a stored F# event, so callers can add
        /// and remove handlers but cannot raise the event; only code in this class calls Trigger.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.ResizeEventHandler, App.Events.ResizeEventArgs> Resizing()
        {
            return resizing.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.ResizeEventHandler, App.Events.ResizeEventArgs> Resized()
        {
            return resized.Publish;
        }

        /// <summary>
        /// Connect and Merge act on the graph returned here, so it must be set before either is
        /// called.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public App.Events.Graph Network()
        {
            return network;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public App.Events.PendingGraph Mode()
        {
            return mode;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public App.Events.TaskGraph Scope()
        {
            return scope;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public App.Events.CompletedGraph Layout()
        {
            return layout;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.ItemChangedHandler, App.Events.ItemChangedArgs> NodeAdded()
        {
            return nodeAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.ItemChangedHandler, App.Events.ItemChangedArgs> NodeRemoved()
        {
            return nodeRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> PortAdded()
        {
            return portAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> PortRemoved()
        {
            return portRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> SlotAdded()
        {
            return slotAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> SlotRemoved()
        {
            return slotRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> ConnectionAdded()
        {
            return connectionAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> ConnectionRemoved()
        {
            return connectionRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> EdgeAdded()
        {
            return edgeAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> EdgeRemoved()
        {
            return edgeRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> BranchAdded()
        {
            return branchAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> BranchRemoved()
        {
            return branchRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> LeafAdded()
        {
            return leafAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> LeafRemoved()
        {
            return leafRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> RootAdded()
        {
            return rootAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> RootRemoved()
        {
            return rootRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> ItemAdded()
        {
            return itemAdded.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<App.Events.SourceEventHandler, App.Events.LinkChangedArgs> ItemRemoved()
        {
            return itemRemoved.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> ValueChanging()
        {
            return valueChanging.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> ValueChanged()
        {
            return valueChanged.Publish;
        }

        /// <summary>
        /// Builds a fresh change id from a new GUID in lower-case text, wraps it in Some, and
        /// passes it to the internal overload. For example, if this node has no path, or other has
        /// a different path, the two are linked and both get the new id. If both already hold the
        /// same id, nothing happens.
        /// </summary>
        public void Connect(Node other)
        {
            // A None path counts as not yet connected, so a node without a path is always linked,
            // even when other has no path either.
            if (this.GetPath() == null || !Equals(this.GetPath(), other.GetPath()))
            {
                this.Connect(other, new App.Contracts.ChangeMode(Microsoft.FSharp.Core.FSharpOption<string>.Some((System.Guid.NewGuid()).ToString().ToLower())));
            }
        }

        /// <summary>
        /// Repeats the path guard so that callers inside the assembly who pass their own ChangeMode
        /// get the same protection against linking the same pair twice.
        /// </summary>
        internal void Connect(Node other, App.Contracts.ChangeMode changeMode)
        {
            if (this.GetPath() == null || !Equals(this.GetPath(), other.GetPath()))
            {
                // An empty graph (zero links) is started from other's graph; a graph that already
                // has links is joined to it, so both calls use the same change mode.
                if (this.Network().LinkCount() == 0)
                {
                    this.Network().Start(other.Network(), changeMode);
                }
                else
                {
                    this.Network().Join(other.Network(), changeMode);
                }
                // Giving both nodes the same id makes any later Connect between them a no-op until
                // one side calls ClearPath or SetPath.
                this.SetPath(changeMode.Id);
                other.SetPath(changeMode.Id);
            }
        }

        /// <summary>
        /// Unlike Connect, Merge checks no path and stamps no id, so it can be repeated on the same
        /// pair.
        /// </summary>
        public void Merge(Node other)
        {
            this.Network().Merge(other.Network());
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> Activated()
        {
            return activated.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> Deactivated()
        {
            return deactivated.Publish;
        }

        /// <summary>
        /// None means no source/target binding is active; in that case BindConnection and
        /// UnbindConnection do nothing at all.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> GetSelection()
        {
            return selection;
        }

        /// <summary>
        /// Replaces the current binding and raises the activation events only when the value really
        /// differs, using the local comparer below.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetSelection(Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> value)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> current = selection;

            // Treats two None values (both null) or the same option instance as equal, treats one
            // None as unequal, and otherwise compares the wrapped bindings with Equals. Example:
            // None against Some(b) gives false, so the events fire.
            bool areEqual(Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> first, Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> second)
            {
                if (first == second)
                    return true;
                if (first == null)
                    return false;
                if (second == null)
                    return false;
                return first.Value.Equals(second.Value);
            }

            // Assigning a value equal to the current one returns here without firing either event.
            if (!areEqual(current, value))
            {
                // Deactivated fires while the old selection is still stored. Activated fires after
                // the new value is in place. Handlers that read GetSelection see the old value in
                // the first event and the new value in the second.
                deactivated.Trigger(this, System.EventArgs.Empty);
                selection = value;
                activated.Trigger(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Virtual hooks from here to OnMarkRemoved do nothing unless overridden. In this file,
        /// only OnNodeAdded and OnNodeRemoved are called, by the Raise methods, and OnLeafAdded and
        /// OnLeafRemoved are called, by BindConnection and UnbindConnection; the others depend on
        /// outside callers.
        /// </summary>
        public virtual void OnNodeAdded(App.Events.ItemChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnNodeRemoved(App.Events.ItemChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnPortAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnPortRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnSlotAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnSlotRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnConnectionAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnConnectionRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnEdgeAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnEdgeRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnBranchAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnBranchRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnLeafAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnLeafRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnRootAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnRootRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnItemAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnItemRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnGroupAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnGroupRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnTrackAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnTrackRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnSpanAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnSpanRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnMarkAdded(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnMarkRemoved(App.Events.LinkChangedArgs args)
        {
            // by default doing nothing
        }

        /// <summary>
        /// Triggers the public event before calling the virtual hook, so subscribers run before an
        /// override. If a handler throws, the exception propagates and the hook is not called.
        /// </summary>
        internal void RaiseNodeAdded(App.Events.ItemChangedArgs args)
        {
            nodeAdded.Trigger(this, args);
            this.OnNodeAdded(args);
        }

        /// <summary>
        /// Same order as RaiseNodeAdded: the event subscribers first, then the OnNodeRemoved
        /// override.
        /// </summary>
        internal void RaiseNodeRemoved(App.Events.ItemChangedArgs args)
        {
            nodeRemoved.Trigger(this, args);
            this.OnNodeRemoved(args);
        }

        /// <summary>
        /// Registers args.Source() on the graph of the other end of the current selection. The
        /// direction flag is true when this node is the binding's source and false when it is the
        /// target.
        /// </summary>
        internal void BindConnection(App.Events.LinkChangedArgs args)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> current = selection;
            // With no selection there is nothing to bind to, so the method returns without calling
            // the hook.
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> binding = current;
                Node target = binding.Value.Target;
                Node source = binding.Value.Source;
                // Reference comparison: this node must be the exact instance named as source or
                // target in the binding.
                if (this == source)
                {
                    target.Network().Bind(args.Source(), source, true);
                }
                else if (this == target)
                {
                    source.Network().Bind(args.Source(), target, false);
                }
                else
                {
                    // Reached when the selection names two other nodes, so the binding does not
                    // involve this node.
                    throw new System.Exception("Invalid binding.");
                }
                // The leaf hook runs only after a successful Bind, never on the throw path.
                this.OnLeafAdded(args);
            }
        }

        /// <summary>
        /// Mirror of BindConnection: it removes args.Source() from the other end's graph with the
        /// same direction flag, then calls OnLeafRemoved.
        /// </summary>
        internal void UnbindConnection(App.Events.LinkChangedArgs args)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> current = selection;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Events.NodeBinding> binding = current;
                Node target = binding.Value.Target;
                Node source = binding.Value.Source;
                // Same rule as binding: this node must be the source or the target, or the method
                // throws.
                if (this == source)
                {
                    target.Network().Unbind(args.Source(), source, true);
                }
                else if (this == target)
                {
                    source.Network().Unbind(args.Source(), target, false);
                }
                else
                {
                    throw new System.Exception("Invalid binding.");
                }
                this.OnLeafRemoved(args);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetLabel()
        {
            return label;
        }

        /// <summary>
        /// Changes the label. When a focus is set, the inputs and dependencies are detached before
        /// the change and reattached after it, and the two value events surround that swap.
        /// </summary>
        internal void SetLabel(string value)
        {
            // string.Equals is null-safe, so going from null to null, or setting the same text
            // again, does nothing.
            if (!string.Equals(label, value))
            {
                // Without a focus, only the field changes: nothing is detached, reattached or
                // raised.
                if (focus != null)
                {
                    valueChanged.Trigger(this, System.EventArgs.Empty);
                    this.DetachInputs(new App.Events.LinkChangedArgs(inputs));
                    this.DetachDependencies(new App.Events.LinkChangedArgs(dependencies));
                }
                // The focus is not touched here, so the second check gives the same result as the
                // first.
                label = value;
                // Reattaching uses new LinkChangedArgs built from the same inputs and dependencies
                // collections, so the attach calls see the node with its new label.
                if (focus != null)
                {
                    this.AttachInputs(new App.Events.LinkChangedArgs(inputs));
                    this.AttachDependencies(new App.Events.LinkChangedArgs(dependencies));
                    valueChanging.Trigger(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// INamedItem.Parent returns this value, and GetContext unwraps it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> GetFocus()
        {
            return focus;
        }

        /// <summary>
        /// Detaching depends on the old focus and attaching on the new one. Example: None to
        /// Some(d) only attaches and raises ValueChanging; Some(d) to None only raises ValueChanged
        /// and detaches; Some(a) to Some(b) does both.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFocus(Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> value)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> current = focus;

            // Same comparison rules as in SetSelection: two None values are equal, one None is
            // unequal, and otherwise the wrapped values are compared with Equals.
            bool areEqual(Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> first, Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> second)
            {
                if (first == second)
                    return true;
                if (first == null)
                    return false;
                if (second == null)
                    return false;
                return first.Value.Equals(second.Value);
            }

            if (!areEqual(current, value))
            {
                // This check runs before the field changes, so it tests the old focus.
                if (focus != null)
                {
                    valueChanged.Trigger(this, System.EventArgs.Empty);
                    this.DetachInputs(new App.Events.LinkChangedArgs(inputs));
                    this.DetachDependencies(new App.Events.LinkChangedArgs(dependencies));
                }
                // The new focus is stored between the detach and the attach, so the attach calls
                // already see it.
                focus = value;
                // This check tests the new focus; clearing the focus skips the attach step and the
                // closing event.
                if (focus != null)
                {
                    this.AttachInputs(new App.Events.LinkChangedArgs(inputs));
                    this.AttachDependencies(new App.Events.LinkChangedArgs(dependencies));
                    valueChanging.Trigger(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gives the focus as a plain object, or null when there is no focus.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public object GetContext()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> current = this.GetFocus();
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> context = current;
                return context.Value;
            }
            return null;
        }

        /// <summary>
        /// Accepts null or an IDocumentNode and goes through SetFocus, so it causes the same
        /// detach, attach and events as a direct focus change.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetContext(object value)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> context;
            // Null clears the focus; an IDocumentNode is wrapped in Some.
            if (value == null)
            {
                context = null;
            }
            else if (value is App.Contracts.IDocumentNode)
            {
                context = Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode>.Some((App.Contracts.IDocumentNode)value);
            }
            else
            {
                // Any other type is rejected before the focus is touched, so a wrong argument
                // leaves the state unchanged.
                throw new System.Exception("Expected the operation context");
            }
            this.SetFocus(context);
        }

        /// <summary>
        /// The handler is a plain field: setting it raises no event. INamedItem.Next returns it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<App.Contracts.INamedItem> GetHandler()
        {
            return handler;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetHandler(Microsoft.FSharp.Core.FSharpOption<App.Contracts.INamedItem> value)
        {
            handler = value;
        }

        /// <summary>
        /// This and the members down to Reset delegate to the action register through its
        /// ParentNode interface. With no register, CanRun gives false, which also stops RouteNode
        /// and RouteLink.
        /// </summary>
        public bool CanRun(App.Contracts.Marker marker)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                return ((App.Contracts.ParentNode)register.Value).CanRun(marker);
            }
            return false;
        }

        /// <summary>
        /// Same as CanRun(Marker.Primary): false when no register is set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool CanAccept()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                return ((App.Contracts.ParentNode)register.Value).CanRun(App.Contracts.Marker.Primary);
            }
            return false;
        }

        /// <summary>
        /// Defaults to true when no register is set, unlike CanRun and IsReady, so a node without a
        /// register never blocks closing.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool CanClose()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                return ((App.Contracts.ParentNode)register.Value).CanClose();
            }
            return true;
        }

        /// <summary>
        /// Asks the register's Host rather than the register itself; false when no register is set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsReady()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                App.Model.ActionRegister value = register.Value;
                return value.Host.IsReady();
            }
            return false;
        }

        /// <summary>
        /// Silently does nothing when no register is set; the same holds for ExecuteDefault, Undo
        /// and UndoDefault.
        /// </summary>
        public void Execute(App.Contracts.Marker marker)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Execute(marker);
            }
        }

        /// <summary>
        /// Runs the Primary marker, the same marker CanAccept checks.
        /// </summary>
        public void ExecuteDefault()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Execute(App.Contracts.Marker.Primary);
            }
        }

        public void Undo(App.Contracts.Marker marker)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Undo(marker);
            }
        }

        public void UndoDefault()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Undo(App.Contracts.Marker.Primary);
            }
        }

        /// <summary>
        /// The action register drives every delegating member above and below; replacing it through
        /// SetAction raises no event.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> GetAction()
        {
            return action;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetAction(Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> value)
        {
            action = value;
        }

        /// <summary>
        /// Gives the register as a plain object, or null when none is set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public object GetActionObject()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = this.GetAction();
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                return register.Value;
            }
            return null;
        }

        /// <summary>
        /// Accepts null or an ActionRegister; any other type throws before the field changes.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetActionObject(object value)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register;
            if (value == null)
            {
                register = null;
            }
            else if (value is App.Model.ActionRegister)
            {
                register = Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister>.Some((App.Model.ActionRegister)value);
            }
            else
            {
                throw new System.Exception("Expected the operation action register");
            }
            this.SetAction(register);
        }

        /// <summary>
        /// Returns the register itself, seen as its ParentNode interface, and not the register's
        /// Host.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Core.FSharpOption<App.Contracts.ParentNode> GetHost()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                App.Model.ActionRegister value = register.Value;
                return Microsoft.FSharp.Core.FSharpOption<App.Contracts.ParentNode>.Some(value);
            }
            return null;
        }

        /// <summary>
        /// Goes through the register's Host to get the target; null when no register is set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public App.Operations.IOperationTarget GetTarget()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                App.Model.ActionRegister value = register.Value;
                return value.Host.GetTarget();
            }
            return null;
        }

        /// <summary>
        /// SetTitle, SetVisible, RouteNode and RouteLink all send their operations through here.
        /// With no register, the operation is dropped, although the setters still change their
        /// fields.
        /// </summary>
        public void Apply(App.Contracts.IOperationSource operation)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Apply(operation);
            }
        }

        /// <summary>
        /// Calls the register's own ApplyChange directly instead of going through the ParentNode
        /// interface.
        /// </summary>
        public void ApplyChange(App.Contracts.IUndoable change)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                register.Value.ApplyChange(change);
            }
        }

        /// <summary>
        /// Uses the enum member's name from ToString as the document name passed to Open2.
        /// </summary>
        internal void Toggle(App.Contracts.DocumentKind kind)
        {
            this.Open2(kind.ToString());
        }

        internal void Toggle(App.Contracts.DocumentKind kind, bool flag)
        {
            this.Open2(kind.ToString(), flag);
        }

        /// <summary>
        /// Opens through the register's ParentNode interface; no-op without a register. Open and
        /// ParentNode.Open both lead here.
        /// </summary>
        public void Open2(string name)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Open(name);
            }
        }

        public void Open2(string name, bool flag)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Open(name, flag);
            }
        }

        /// <summary>
        /// Close, activation and reset follow the same pattern: forward to the register, or do
        /// nothing when none is set.
        /// </summary>
        public void Close2()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Close();
            }
        }

        public void SetActive2(bool active)
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).SetActive(active);
            }
        }

        public void Reset()
        {
            Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> current = action;
            if (current != null)
            {
                Microsoft.FSharp.Core.FSharpOption<App.Model.ActionRegister> register = current;
                ((App.Contracts.ParentNode)register.Value).Reset();
            }
        }

        /// <summary>
        /// Empty and not virtual, so calls to OnClosed and OnOpened have no effect and subclasses
        /// cannot override them.
        /// </summary>
        public void OnClosed()
        {
        }

        public void OnOpened()
        {
        }

        /// <summary>
        /// Open, CloseCurrent, SetActive and ResetAll are public aliases that forward to the
        /// numbered methods, so both names reach the register the same way.
        /// </summary>
        public void Open(string name)
        {
            this.Open2(name);
        }

        public void Open(string name, bool flag)
        {
            this.Open2(name, flag);
        }

        public void CloseCurrent()
        {
            this.Close2();
        }

        public void SetActive(bool active)
        {
            this.SetActive2(active);
        }

        public void ResetAll()
        {
            this.Reset();
        }

        /// <summary>
        /// Clearing the path lets a later Connect link this node again, since a None path always
        /// passes the guard.
        /// </summary>
        public virtual void ClearPath()
        {
            path = null;
        }

        /// <summary>
        /// Holds the shared change id set by Connect; None until the first successful Connect.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal Microsoft.FSharp.Core.FSharpOption<string> GetPath()
        {
            return path;
        }

        /// <summary>
        /// Assigns directly, without the checks Connect makes, so two nodes can be given equal
        /// paths without linking their graphs.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetPath(Microsoft.FSharp.Core.FSharpOption<string> value)
        {
            path = value;
        }

        /// <summary>
        /// Defaults for subclasses: not hidden and not locked unless overridden.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsHidden()
        {
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsLocked()
        {
            return false;
        }

        /// <summary>
        /// Each Notify method only forwards its args to the matching Handle method.
        /// </summary>
        public void NotifyOpened(System.EventArgs args)
        {
            this.HandleOpened(args);
        }

        public void NotifyClosed(System.EventArgs args)
        {
            this.HandleClosed(args);
        }

        public void NotifyChanging(System.EventArgs args)
        {
            this.HandleChanging(args);
        }

        public void NotifyChanged(System.EventArgs args)
        {
            this.HandleChanged(args);
        }

        /// <summary>
        /// Tag and Data are untyped slots that are stored and returned without checks or events.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public object GetTag()
        {
            return tag;
        }

        public void SetTag(object value)
        {
            tag = value;
        }

        /// <summary>
        /// RaiseChanging and RaiseChanged call only these virtual hooks; no public event is raised
        /// for them.
        /// </summary>
        public virtual void OnChanging(System.EventArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnChanged(System.EventArgs args)
        {
            // by default doing nothing
        }

        public void RaiseChanging(System.EventArgs args)
        {
            this.OnChanging(args);
        }

        public void RaiseChanged(System.EventArgs args)
        {
            this.OnChanged(args);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public object GetData()
        {
            return data;
        }

        public void SetData(object value)
        {
            data = value;
        }

        /// <summary>
        /// RaiseEnter and RaiseLeave call only these hooks; overriding them is the only way to
        /// react.
        /// </summary>
        public virtual void OnEnter(System.EventArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnLeave(System.EventArgs args)
        {
            // by default doing nothing
        }

        public void RaiseEnter(System.EventArgs args)
        {
            this.OnEnter(args);
        }

        public void RaiseLeave(System.EventArgs args)
        {
            this.OnLeave(args);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetTitle()
        {
            return title;
        }

        /// <summary>
        /// The operation is built while the field still holds the old title, so both old and new
        /// titles reach Apply. The title changes even when no register is set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTitle(string value)
        {
            // string.Equals is null-safe, so setting the same title, or null over null, skips both
            // hooks and the operation.
            if (!string.Equals(title, value))
            {
                this.OnTitleChanging(System.EventArgs.Empty);
                // Passing through Apply is what records the change; Apply drops it when there is
                // no action register.
                this.Apply(new App.Model.NodeCreationOperation(this, title, value));
                title = value;
                this.OnTitleChanged(System.EventArgs.Empty);
            }
        }

        public virtual void OnTitleChanging(System.EventArgs args)
        {
            // by default doing nothing
        }

        public virtual void OnTitleChanged(System.EventArgs args)
        {
            // by default doing nothing
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetVisible()
        {
            return visible;
        }

        /// <summary>
        /// Same pattern as SetTitle: the Showing event fires, the operation gets the old and new
        /// flags, then the field changes and the Shown event fires.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetVisible(bool value)
        {
            if (visible != value)
            {
                this.OnShowing(System.EventArgs.Empty);
                // Built before the assignment so that it carries the old visible flag alongside
                // the new one.
                this.Apply(new App.Model.PresentableFactory(this, visible, value));
                visible = value;
                this.OnShown(System.EventArgs.Empty);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> Showing()
        {
            return showing.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> Shown()
        {
            return shown.Publish;
        }

        /// <summary>
        /// Raising the public event lives in these virtual methods, so an override that does not
        /// call the base version stops Showing or Shown subscribers from being notified.
        /// </summary>
        public virtual void OnShowing(System.EventArgs args)
        {
            showing.Trigger(this, args);
        }

        public virtual void OnShown(System.EventArgs args)
        {
            shown.Trigger(this, args);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> Loading()
        {
            return loading.Publish;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Microsoft.FSharp.Control.IEvent<System.EventHandler, System.EventArgs> Loaded()
        {
            return loaded.Publish;
        }

        /// <summary>
        /// The same holds here: each virtual method is the only place its event fires, so overrides
        /// should call the base version to keep subscribers informed.
        /// </summary>
        public virtual void OnValidating(App.Validation.ValidationEventArgs args)
        {
            validating.Trigger(this, args);
        }

        public virtual void OnCommitted(App.Transactions.TransactionEventArgs args)
        {
            committed.Trigger(this, args);
        }

        public virtual void OnRollback(App.Transactions.TransactionEventArgs args)
        {
            rolledBack.Trigger(this, args);
        }

        public virtual void OnDisposing(System.EventArgs args)
        {
            loading.Trigger(this, args);
        }

        public virtual void OnDisposed(System.EventArgs args)
        {
            loaded.Trigger(this, args);
        }

        /// <summary>
        /// Virtual and empty; the explicit IDisposable.Dispose forwards here, so one override
        /// covers both ways of disposing.
        /// </summary>
        public virtual void Dispose()
        {
            // by default doing nothing
        }

        /// <summary>
        /// INamedItem maps to the node's own state: the name is the label, the parent is the focus
        /// and the next item is the handler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        string App.Contracts.INamedItem.Name()
        {
            return this.GetLabel();
        }

        [System.Runtime.CompilerServices.SpecialName]
        Microsoft.FSharp.Core.FSharpOption<App.Contracts.IDocumentNode> App.Contracts.INamedItem.Parent()
        {
            return this.GetFocus();
        }

        [System.Runtime.CompilerServices.SpecialName]
        Microsoft.FSharp.Core.FSharpOption<App.Contracts.INamedItem> App.Contracts.INamedItem.Next()
        {
            return this.GetHandler();
        }

        /// <summary>
        /// These ParentNode members forward to the public methods, so a call through the interface
        /// goes on to the action register in the same way.
        /// </summary>
        bool App.Contracts.ParentNode.CanRun(App.Contracts.Marker marker)
        {
            return this.CanRun(marker);
        }

        [System.Runtime.CompilerServices.SpecialName]
        bool App.Contracts.ParentNode.CanClose()
        {
            return this.CanClose();
        }

        void App.Contracts.ParentNode.Execute(App.Contracts.Marker marker)
        {
            this.Execute(marker);
        }

        void App.Contracts.ParentNode.Undo(App.Contracts.Marker marker)
        {
            this.Undo(marker);
        }

        [System.Runtime.CompilerServices.SpecialName]
        Microsoft.FSharp.Core.FSharpOption<App.Contracts.ParentNode> App.Contracts.ParentNode.GetHost()
        {
            return this.GetHost();
        }

        void App.Contracts.ParentNode.Apply(App.Contracts.IOperationSource operation)
        {
            this.Apply(operation);
        }

        void App.Contracts.ParentNode.Open(string name)
        {
            this.Open2(name);
        }

        void App.Contracts.ParentNode.Open(string name, bool flag)
        {
            this.Open2(name, flag);
        }

        void App.Contracts.ParentNode.Close()
        {
            this.Close2();
        }

        void App.Contracts.ParentNode.SetActive(bool active)
        {
            this.SetActive2(active);
        }

        void App.Contracts.ParentNode.Reset()
        {
            this.Reset();
        }

        /// <summary>
        /// These IOperationTarget members forward to the public methods above, keeping the same
        /// defaults when no register is set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        App.Operations.IOperationTarget App.Operations.IOperationTarget.GetTarget()
        {
            return this.GetTarget();
        }

        [System.Runtime.CompilerServices.SpecialName]
        bool App.Operations.IOperationTarget.CanAccept()
        {
            return this.CanAccept();
        }

        [System.Runtime.CompilerServices.SpecialName]
        bool App.Operations.IOperationTarget.IsReady()
        {
            return this.IsReady();
        }

        [System.Runtime.CompilerServices.SpecialName]
        bool App.Operations.IOperationTarget.CanClose()
        {
            return this.CanClose();
        }

        void App.Operations.IOperationTarget.ApplyChange(App.Contracts.IUndoable change)
        {
            this.ApplyChange(change);
        }

        void App.Operations.IOperationTarget.ExecuteDefault()
        {
            this.ExecuteDefault();
        }

        void App.Operations.IOperationTarget.UndoDefault()
        {
            this.UndoDefault();
        }

        /// <summary>
        /// Routes the interface call to the virtual Dispose so that subclass overrides run.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            this.Dispose();
        }

        /// <summary>
        /// Turns a node relation change into an operation, unless either end of the changed item is
        /// a prototype.
        /// </summary>
        internal void RouteNode(App.Events.RelationOp sender, App.Events.ItemChangedArgs args)
        {
            GraphNode from = args.Item().Source;
            GraphNode to = args.Item().Target;
            // The check ends at the first prototype end, so a change touching a prototype produces
            // no operation.
            if (!from.IsPrototype() && !to.IsPrototype())
            {
                bool primary = this.CanRun(App.Contracts.Marker.Primary);
                // Secondary is checked only when Primary is refused, so at most one flag is true.
                // Example: Primary allowed gives (true, false); Primary refused and Secondary
                // allowed gives (false, true); both refused applies nothing.
                bool secondary = !primary && this.CanRun(App.Contracts.Marker.Secondary);
                if (primary || secondary)
                {
                    this.Apply(new App.Model.OperationFactory(sender, args.Item(), primary, secondary));
                }
            }
        }

        /// <summary>
        /// Sends a serializer operation for the changed link source, but only when the Primary
        /// marker may run; without a register, nothing happens.
        /// </summary>
        internal void RouteLink(App.Events.NodeRangeOp sender, App.Events.LinkChangedArgs args)
        {
            if (this.CanRun(App.Contracts.Marker.Primary))
            {
                this.Apply(new App.Model.NodeListSerializer(sender, this, args.Source()));
            }
        }

        /// <summary>
        /// Throws unless the node's parent is present and is this exact instance, so nodes owned by
        /// another parent, or by none, are rejected.
        /// </summary>
        internal void ValidateNode(GraphNode node)
        {
            Microsoft.FSharp.Core.FSharpOption<Node> parent = node.Parent2();
            if ((parent == null) || (parent.Value != this))
            {
                throw new System.Exception("Invalid graph");
            }
        }

        /// <summary>
        /// The opposite rule: throws if the node already has any parent, so only detached nodes
        /// pass.
        /// </summary>
        internal void ValidateGraph(GraphNode node)
        {
            if (node.Parent2() != null)
            {
                throw new System.Exception("Invalid graph");
            }
        }

        /// <summary>
        /// These traversal callbacks down to OnVisit are empty and not virtual, so calls to them
        /// have no effect and subclasses cannot override them.
        /// </summary>
        internal void OnStart(GraphNode node)
        {
        }

        internal void OnFinish(GraphNode node)
        {
        }

        internal void OnEnterNode(GraphNode node)
        {
        }

        internal void OnExitNode(GraphNode node)
        {
        }

        internal void OnEnterEdge(GraphNode node)
        {
        }

        internal void OnExitEdge(GraphNode node)
        {
        }

        internal void OnVisit(GraphNode node)
        {
        }
    }
}
