using System;
using App.Definitions;
using App.Elements;
using App.Kinds;
using Computations;
using Flows;
using Nodes;
using Options;
using StockFlow.Connectors;

namespace App.Auxiliaries {

    /// <summary>
    /// Represents a stock that computes its value from the connected flows.
    /// </summary>
    public abstract partial class ModelViewBase : ComponentBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelViewBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public ModelViewBase(String key) : base(key) {
        }

        /// <summary>
        /// Refreshes the view and releases the binding to the outflows.
        /// </summary>
        /// <param name="e">An instance of event data.</param>
        public override void OnRefresh (EventArgs e) {
            // The base refresh runs first so the binding is dropped only after the component has
            // updated its own state; a later activation rebinds.
            base.OnRefresh(e);
            if (IsAttached()) {
                ReleaseBinding();
            }
        }

        /// <summary>
        /// Activates the view and updates the binding to the outflows.
        /// </summary>
        /// <param name="e">An instance of event data.</param>
        public override void OnActivate (EventArgs e) {
            // Rebinding happens after the base activation, so the stock settings and solver items
            // read by the binding reflect the activated state.
            base.OnActivate(e);
            if (IsAttached()) {
                UpdateBinding();
            }
        }

        /// <summary>
        /// It is raised when the stock has changed.
        /// </summary>
        /// <param name="change">The change.</param>
        protected override void OnStockChanged (StockChange change) {
            base.OnStockChanged(change);
            // Only the initialization change re-evaluates the binding, because that is when the
            // stock mode may first become non-normal; other changes just repaint the caption.
            if (change == StockChange.Initialized) {
                UpdateBinding();
            }
            RefreshCaption();
        }

        /// <summary>
        /// It is raised before the step is prepared.
        /// </summary>
        /// <param name="flag">The state flag.</param>
        protected override void OnPrepareStep (StateFlag flag) {
            base.OnPrepareStep(flag);
            RefreshCaption();
        }

        /// <summary>
        /// Invalidate the caption if it exists.
        /// </summary>
        private void RefreshCaption () {
            if (GetCaption() is not null) {
                GetCaption().Invalidate();
            }
        }

        /// <summary>
        /// Determines whether the view supports rerunning.
        /// </summary>
        public override Boolean SupportsRerun {
            get {
                return true;
            }
        }

        /// <summary>
        /// Get the name of the initial text.
        /// </summary>
        protected override String InitialText {
            get {
                return "init-text";
            }
        }

        /// <summary>
        /// Bind or unbind the outflows depending on the stock mode.
        /// </summary>
        private void UpdateBinding () {
            // In non-normal mode the relay watches the current outflows so their value changes
            // repaint the caption; in normal mode an existing relay is unbound but kept for reuse.
            // Nothing happens while detached.
            if (IsAttached()) {
                if (HasSpecialMode) {
                    // The relay is created lazily, at most once per view, and then rebound on each
                    // call.
                    if (changeRelay == null) {
                        changeRelay = new ElementChangeRelay(this);
                    }
                    changeRelay.Bind(Solver.GetItems(ToggleKind.Outflow));
                    return;
                }
                if (changeRelay != null) {
                    changeRelay.Bind(null);
                }
            }
        }

        /// <summary>
        /// Unbind the outflows.
        /// </summary>
        private void ReleaseBinding () {
            // Unbinding passes null rather than discarding the relay, so a later UpdateBinding
            // reuses the same instance.
            if (changeRelay != null) {
                changeRelay.Bind(null);
            }
        }

        /// <summary>
        /// Determines whether the stock is not in the normal mode.
        /// </summary>
        private Boolean HasSpecialMode {
            get {
                return GetSettings().GetMode() != StockMode.Normal;
            }
        }

        /// <summary>
        /// Computes the value of the stock.
        /// </summary>
        protected partial class FormulaEvaluator : ComputedNode.Evaluator {

            /// <summary>
            /// Suspends the outflow trackers before the calculation.
            /// </summary>
            protected override void OnPreCalculate () {
                base.OnPreCalculate();
                // Trackers are suspended only in non-normal modes, matching the modes where the
                // relay is bound; outflows whose source is not an endpoint, or has no spec, are
                // skipped.
                if (owner.GetSettings().GetMode() != StockMode.Normal) {
                    foreach (object item in owner.Solver.GetItems(ToggleKind.Outflow)) {
                        FlowTracker tracker = GetTracker((ChildItem)item);
                        if (tracker is not null) {
                            tracker.Suspend();
                        }
                    }
                }
            }

            /// <summary>
            /// Resumes the outflow trackers after the calculation.
            /// </summary>
            protected override void OnPostCalculate () {
                base.OnPostCalculate();
                // This must mirror the suspension in OnPreCalculate item for item; if the mode
                // changed during the calculation, the suspended trackers would not be resumed.
                if (owner.GetSettings().GetMode() != StockMode.Normal) {
                    foreach (object item in owner.Solver.GetItems(ToggleKind.Outflow)) {
                        FlowTracker tracker = GetTracker((ChildItem)item);
                        if (tracker is not null) {
                            tracker.Resume();
                        }
                    }
                }
            }

            /// <summary>
            /// Computes the value depending on the stock mode.
            /// </summary>
            /// <returns>The computed value or null on error.</returns>
            protected override Computation ComputeValue () {
                // The pending flag is cleared before evaluation, so only a Fail during this
                // computation marks the state as pending for FinishRun to commit.
                ClearPendingState();
                Computation value = base.ComputeValue();
                // A missing base value records no error code, only a null result.
                if (value is null) {
                    return Fail(StateCode.None);
                }
                if (owner.GetSettings().GetMode() == StockMode.Bounded) {
                    return ComputeBounded(value);
                }
                if (owner.GetSettings().GetMode() == StockMode.Normal) {
                    return ComputeBalance(value);
                }
                // Any mode other than bounded or normal yields no value and records the
                // unsupported-mode state.
                return Fail(StateCode.UnsupportedMode);
            }

            /// <summary>
            /// Computes the balance of the inflows and outflows.
            /// </summary>
            /// <param name="value">The base value.</param>
            private Computation ComputeBalance (Computation value) {
                // The balance starts at zero, adds every inflow rate and subtracts every outflow
                // rate, then multiplies by the base value. For inflows 5 and 3, outflow 2 and base
                // value 0.5: (5 + 3 - 2) * 0.5 = 3.
                Computation result = value.Constant((Computation)0);
                foreach (object inflow in owner.Solver.GetItems(ToggleKind.Inflow)) {
                    Computation rate = GetRate((ChildItem)inflow);
                    // One missing rate fails the whole balance; rates already summed are
                    // discarded.
                    if (rate is null) {
                        return Fail(StateCode.MissingInput);
                    }
                    result = result.Apply((x, y) => x + y, rate);
                }
                foreach (object outflow in owner.Solver.GetItems(ToggleKind.Outflow)) {
                    Computation rate = GetRate((ChildItem)outflow);
                    if (rate is null) {
                        return Fail(StateCode.MissingInput);
                    }
                    result = result.Apply((x, y) => x - y, rate);
                }
                return result.Apply((x, y) => Computation.Multiply(x, y), value);
            }

            /// <summary>
            /// Computes the value limited by the bounds.
            /// </summary>
            /// <param name="value">The base value.</param>
            private Computation ComputeBounded (Computation value) {
                FlowLimits limits = FlowLimits.From(owner.Solver);
                StateCode state = limits.GetState();
                // A configuration error reported by the limits is returned before any limit value
                // is read.
                if (state != StateCode.None) {
                    return Fail(state);
                }
                // All three limits are read before checking the state, so a missing one among them
                // yields a single missing-input failure.
                Computation capacity = GetLimit(limits.GetCapacity(), ref state);
                Computation lowerBound = GetLimit(limits.GetLowerBound(), ref state);
                Computation upperBound = GetLimit(limits.GetUpperBound(), ref state);
                if (state != StateCode.None) {
                    return Fail(state);
                }
                // An absent capacity or upper bound becomes positive infinity and an absent lower
                // bound becomes zero, so only the limits that exist constrain the result.
                if (capacity is null) {
                    capacity = value.Constant((Computation)double.PositiveInfinity);
                }
                // With no inflows the combined rate is zero rather than missing.
                Computation inflow = CombineRates(owner.Solver.GetItems(ToggleKind.Inflow), value);
                if (inflow is null) {
                    return Fail(StateCode.MissingInput);
                }
                if (lowerBound is null) {
                    lowerBound = value.Constant((Computation)0);
                }
                if (upperBound is null) {
                    upperBound = value.Constant((Computation)double.PositiveInfinity);
                }
                return value.Apply((current, rate, limit, lower, upper) => Computation.Bound(rate, limit, lower, upper, current), inflow, capacity, lowerBound, upperBound);
            }

            /// <summary>
            /// Clear the pending state of the owner.
            /// </summary>
            private void ClearPendingState () {
                owner.ClearPending();
            }

            /// <summary>
            /// Set the state of the owner and return no value.
            /// </summary>
            /// <param name="state">The state.</param>
            private Computation Fail (StateCode state) {
                owner.SetState(state);
                return null;
            }

            /// <summary>
            /// Finish the run and reset the state of the owner.
            /// </summary>
            protected override void FinishRun () {
                base.FinishRun();
                owner.ResetState();
            }

            /// <summary>
            /// Get the tracker of the specified item.
            /// </summary>
            /// <param name="item">The item.</param>
            private static FlowTracker GetTracker (ChildItem item) {
                FlowEndpoint endpoint = item.GetSource() as FlowEndpoint;
                if (endpoint == null) {
                    return null;
                }
                return GetTracker(endpoint);
            }

            /// <summary>
            /// Get the tracker of the specified endpoint.
            /// </summary>
            /// <param name="endpoint">The endpoint.</param>
            private static FlowTracker GetTracker (FlowEndpoint endpoint) {
                ISpec spec = endpoint.GetSpec();
                if (spec == null) {
                    return null;
                }
                return ExpressionNode.Lookup.GetTracker((TextNodeSpec)spec);
            }

            /// <summary>
            /// Get the value of the specified limit.
            /// </summary>
            /// <param name="endpoint">The endpoint of the limit.</param>
            /// <param name="state">The state, set when the value is missing.</param>
            private static Computation GetLimit (FlowEndpoint endpoint, ref StateCode state) {
                // An absent endpoint returns null without touching the state; only an endpoint
                // whose value cannot be found sets missing input.
                Computation result = null;
                if (endpoint != null) {
                    result = ExpressionNode.Lookup.GetValue((TextNodeSpec)endpoint.GetSpec());
                    if (result is null) {
                        state = StateCode.MissingInput;
                    }
                }
                return result;
            }

            /// <summary>
            /// Combine the rates of the specified items.
            /// </summary>
            /// <param name="items">The items.</param>
            /// <param name="value">The base value.</param>
            private static Computation CombineRates (SourceItem items, Computation value) {
                // With no items, the combination is the constant zero.
                if (items.Count == 0) {
                    return value.Constant((Computation)0);
                }
                Computation result = null;
                for (int i = 0; i < items.Count; i++) {
                    Computation rate = GetRate(items.GetAt(i));
                    if (rate is null) {
                        return null;
                    }
                    if (result is null) {
                        // The first rate is taken as is, lifted into the shape of the base value;
                        // later rates are folded in with Accumulate.
                        result = value.Apply((x, y) => y, rate);
                    } else {
                        result = result.Apply(Accumulate, rate);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Refreshes the caption when the bound entries change.
        /// </summary>
        private class ElementChangeRelay : SourceWatcher {

            /// <summary>
            /// Initializes a new instance of the <see cref="ElementChangeRelay" /> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            public ElementChangeRelay (ModelViewBase owner) {
                this.owner = owner;
            }

            protected override void OnEntryAdded (SourceEntry entry) {
                base.OnEntryAdded(entry);
                owner.RefreshCaption();
            }

            protected override void OnEntryChanged (SourceEntry entry) {
                base.OnEntryChanged(entry);
                // A changed entry repaints the caption only once its value is available; the item
                // is assumed to be a TextNodeSpec.
                if (((TextNodeSpec)entry.GetItem()).GetValue() != null) {
                    owner.RefreshCaption();
                }
            }

            protected override void OnEntryRemoved (SourceEntry entry) {
                base.OnEntryRemoved(entry);
                if (entry.IsValueChanged()) {
                    owner.RefreshCaption();
                }
            }

            protected override void OnEntryUpdated (SourceEntry entry) {
                base.OnEntryUpdated(entry);
                if (entry.IsValueChanged()) {
                    owner.RefreshCaption();
                }
            }

            /// <summary>
            /// Represents the owner view.
            /// </summary>
            private ModelViewBase owner;
        }

        /// <summary>
        /// The relay that watches the outflows.
        /// </summary>
        private ElementChangeRelay changeRelay;
    }

    /// <summary>
    /// Represents a node that connects the inflows and outflows.
    /// </summary>
    public abstract partial class FlowSolverBase : StateHolderBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowSolverBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        protected FlowSolverBase(String key) : base(key) {
            // The relay is created in the constructor, so Solver is never null for a constructed
            // instance.
            relay = new FlowSolverRelay(this);
        }

        /// <summary>
        /// It is raised when the stock has changed.
        /// </summary>
        /// <param name="change">The change.</param>
        protected override void OnStockChanged (StockChange change) {
            base.OnStockChanged(change);
            if (change == StockChange.Initialized) {
                // When handling, the same end-step and finalize-step sequence runs, but a status
                // is reported first and the node is then marked modified.
                if (IsHandling()) {
                    ReportStatus("Check the flow prioritization and specialization", true);
                    // StartFlow raises the end-step notification and FinishFlow the finalize-step
                    // one; the order must stay end then finalize.
                    relay.StartFlow(StateFlag.Source);
                    relay.FinishFlow(StateFlag.Target);
                    SetModified();
                    return;
                }
                relay.StartFlow(StateFlag.Source);
                relay.FinishFlow(StateFlag.Target);
            }
        }

        /// <summary>
        /// Get the solver of the flows.
        /// </summary>
        public ToggleParent Solver {
            get {
                return relay;
            }
        }

        protected virtual void OnPrepareStep (StateFlag flag) {
        }

        protected virtual void OnBeginStep (StateFlag flag) {
        }

        protected virtual void OnEndStep (StateFlag flag) {
        }

        protected virtual void OnFinalizeStep (StateFlag flag) {
        }

        /// <summary>
        /// Relays the flow changes to the owner.
        /// </summary>
        private class FlowSolverRelay : ToggleBase {

            /// <summary>
            /// Initializes a new instance of the <see cref="FlowSolverRelay" /> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            public FlowSolverRelay (FlowSolverBase owner) {
                this.owner = owner;
            }

            internal void AddInflow (ChildItem item) {
                Register(ToggleBase.InflowKeyOf(item), item);
            }

            internal void AddOutflow (ChildItem item) {
                Register(ToggleBase.OutflowKeyOf(item), item);
            }

            internal void ConnectInflow (ChildItem item) {
                Link(ToggleBase.InflowKeyOf(item), item);
            }

            internal void ConnectOutflow (ChildItem item) {
                Link(ToggleBase.OutflowKeyOf(item), item);
            }

            public override Boolean HasInflowTrigger (ToggleKind kind) {
                if (kind == ToggleKind.Inflow) {
                    // Inflow and outflow triggers exist only when the stock is not in normal mode.
                    return owner.GetSettings().GetMode() != StockMode.Normal;
                }
                return base.HasInflowTrigger(kind);
            }

            public override Boolean HasOutflowTrigger (ToggleKind kind) {
                if (kind == ToggleKind.Outflow) {
                    return owner.GetSettings().GetMode() != StockMode.Normal;
                }
                return base.HasOutflowTrigger(kind);
            }

            protected override ChildState GetOutflowSet (ToggleKind kind) {
                if (kind == ToggleKind.Outflow) {
                    return CombineStates(base.GetItems(ToggleKind.Outflow));
                }
                return base.GetOutflowSet(kind);
            }

            protected override void OnPrepareStep (StateFlag flag) {
                base.OnPrepareStep(flag);
                // Step notifications reach the owner only while notifySteps is set; the relay's
                // own base handling always runs.
                if (owner.notifySteps) {
                    owner.OnPrepareStep(flag);
                }
            }

            protected override void OnBeginStep (StateFlag flag) {
                base.OnBeginStep(flag);
                if (owner.notifySteps) {
                    owner.OnBeginStep(flag);
                }
            }

            protected override void OnEndStep (StateFlag flag) {
                base.OnEndStep(flag);
                if (owner.notifySteps) {
                    owner.OnEndStep(flag);
                }
            }

            protected override void OnFinalizeStep (StateFlag flag) {
                base.OnFinalizeStep(flag);
                if (owner.notifySteps) {
                    owner.OnFinalizeStep(flag);
                }
            }

            internal void StartFlow (StateFlag flag) {
                OnEndStep(flag);
            }

            internal void FinishFlow (StateFlag flag) {
                OnFinalizeStep(flag);
            }

            /// <summary>
            /// Combine the states of the specified items.
            /// </summary>
            /// <param name="items">The items.</param>
            private static ChildState CombineStates (SourceItem items) {
                // Each distinct state among Inactive, Active and Blocked is counted once; the loop
                // stops early once all three are seen.
                bool hasInactive = false;
                bool hasActive = false;
                bool hasBlocked = false;
                int found = 0;
                foreach (ChildItem item in items) {
                    if (item.GetState() == ChildState.Inactive) {
                        if (!hasInactive) {
                            hasInactive = true;
                            found++;
                        }
                    } else if (item.GetState() == ChildState.Active) {
                        if (!hasActive) {
                            hasActive = true;
                            found++;
                        }
                    } else if (item.GetState() == ChildState.Blocked && !hasBlocked) {
                        hasBlocked = true;
                        found++;
                    }
                    if (found == 3) {
                        break;
                    }
                }
                if (found >= 2) {
                    return ChildState.Mixed;
                }
                // When only one state occurs, the result is that state, so an empty list yields
                // Inactive.
                if (hasInactive) {
                    return ChildState.Inactive;
                }
                if (hasBlocked) {
                    return ChildState.Blocked;
                }
                if (hasActive) {
                    return ChildState.Active;
                }
                return ChildState.Inactive;
            }

            /// <summary>
            /// Represents the owner.
            /// </summary>
            private FlowSolverBase owner;
        }

        /// <summary>
        /// The relay of the flows.
        /// </summary>
        private FlowSolverRelay relay;
    }

    /// <summary>
    /// Represents a node that holds the state of the evaluation.
    /// </summary>
    public abstract partial class StateHolderBase : StockNodeBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="StateHolderBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public StateHolderBase(String key) : base(key) {
        }

        /// <summary>
        /// Get the current state.
        /// </summary>
        protected StateCode CurrentState {
            get {
                return state;
            }
        }

        /// <summary>
        /// Set the current state.
        /// </summary>
        /// <param name="value">The new state.</param>
        protected void SetState (StateCode value) {
            // Setting an equal state is a no-op; otherwise the change is bracketed by the changing
            // and applied hooks and marked pending.
            if (state != value) {
                OnStateChanging(EventArgs.Empty);
                state = value;
                pending = true;
                OnStateApplied(EventArgs.Empty);
            }
        }

        protected virtual void OnStateChanging (EventArgs e) {
        }

        protected virtual void OnStateApplied (EventArgs e) {
        }

        /// <summary>
        /// Clear the pending flag.
        /// </summary>
        protected void ClearPending () {
            pending = false;
        }

        /// <summary>
        /// Commit the pending state or reset the state.
        /// </summary>
        protected void ResetState () {
            // If a state was set since the last clearing, it is committed rather than reset;
            // otherwise any leftover error state returns to None.
            if (pending) {
                CommitState();
                return;
            }
            if (state != StateCode.None) {
                OnStateChanging(EventArgs.Empty);
                state = StateCode.None;
                OnStateApplied(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Get the error text to display.
        /// </summary>
        protected override String GetDisplayError () {
            // A non-None state takes precedence over the base error text.
            if (CurrentState != StateCode.None) {
                return RenreNex.Diagrams.SFM.Variables.StockModelErrorConvert.ToMessage(CurrentState);
            }
            return base.GetDisplayError();
        }

        /// <summary>
        /// The current state.
        /// </summary>
        private StateCode state;

        /// <summary>
        /// Indicates whether the state has been set since the last clearing.
        /// </summary>
        private Boolean pending;
    }

    /// <summary>
    /// Represents a component.
    /// </summary>
    public abstract class ComponentBase : FlowSolverBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public ComponentBase(String key) : base(key) {
        }
    }
}
