/*
 * Links flow elements through two ordered lists, one per direction, and turns list activity into
 * events that carry Permissions flags. Each LinkSide is a FlowList that asks its owning connector
 * whether to recompute, which default kind to use and where to send status and refresh calls, and
 * it reports range and kind changes to the connector's connecting handlers. When the handler a
 * side gives an element fires, the connector moves that element to the opposite list. OnConnected
 * and OnDisconnected rerun prioritization or specialization on the sides named in the flags before
 * raising their own events.
 */
namespace SfmElements {
    using App.Graphing;
    using Captions;
    using Contracts;
    using System;
    using System.Threading;

    public abstract partial class FlowConnector : IDocumentIndex
    {
        /// <summary>
        /// There are four separate handler lists. Attach and Detach edit connecting, Insert and
        /// Remove edit disconnecting, and the Connected and Disconnected pairs edit their own
        /// fields, each with the compare-exchange loop FlowList uses.
        /// </summary>
        private MarkerChangedHandler connecting;
        private MarkerChangedHandler disconnecting;
        private MarkerChangedHandler connected;
        private MarkerChangedHandler disconnected;
        /// <summary>
        /// Created once in the constructor, each holding a back reference to this connector.
        /// </summary>
        private LinkSide forward;
        private LinkSide backward;

        public void Attach(MarkerChangedHandler handler)
        {
            MarkerChangedHandler original;
            MarkerChangedHandler current = this.connecting;
            do
            {
                original = current;
                MarkerChangedHandler value = (MarkerChangedHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<MarkerChangedHandler>(ref this.connecting, value, original);
            }
            while (current != original);
        }

        public void Detach(MarkerChangedHandler handler)
        {
            MarkerChangedHandler original;
            MarkerChangedHandler current = this.connecting;
            do
            {
                original = current;
                MarkerChangedHandler value = (MarkerChangedHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<MarkerChangedHandler>(ref this.connecting, value, original);
            }
            while (current != original);
        }

        public void Insert(MarkerChangedHandler handler)
        {
            MarkerChangedHandler original;
            MarkerChangedHandler current = this.disconnecting;
            do
            {
                original = current;
                MarkerChangedHandler value = (MarkerChangedHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<MarkerChangedHandler>(ref this.disconnecting, value, original);
            }
            while (current != original);
        }

        public void Remove(MarkerChangedHandler handler)
        {
            MarkerChangedHandler original;
            MarkerChangedHandler current = this.disconnecting;
            do
            {
                original = current;
                MarkerChangedHandler value = (MarkerChangedHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<MarkerChangedHandler>(ref this.disconnecting, value, original);
            }
            while (current != original);
        }

        public void AddConnected(MarkerChangedHandler handler)
        {
            MarkerChangedHandler original;
            MarkerChangedHandler current = this.connected;
            do
            {
                original = current;
                MarkerChangedHandler value = (MarkerChangedHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<MarkerChangedHandler>(ref this.connected, value, original);
            }
            while (current != original);
        }

        public void RemoveConnected(MarkerChangedHandler handler)
        {
            MarkerChangedHandler original;
            MarkerChangedHandler current = this.connected;
            do
            {
                original = current;
                MarkerChangedHandler value = (MarkerChangedHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<MarkerChangedHandler>(ref this.connected, value, original);
            }
            while (current != original);
        }

        public void AddDisconnected(MarkerChangedHandler handler)
        {
            MarkerChangedHandler original;
            MarkerChangedHandler current = this.disconnected;
            do
            {
                original = current;
                MarkerChangedHandler value = (MarkerChangedHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<MarkerChangedHandler>(ref this.disconnected, value, original);
            }
            while (current != original);
        }

        public void RemoveDisconnected(MarkerChangedHandler handler)
        {
            MarkerChangedHandler original;
            MarkerChangedHandler current = this.disconnected;
            do
            {
                original = current;
                MarkerChangedHandler value = (MarkerChangedHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<MarkerChangedHandler>(ref this.disconnected, value, original);
            }
            while (current != original);
        }

        /// <summary>
        /// Element attach, detach, swap, order, range and kind changes all report here, with flags
        /// naming the side and the kind of change.
        /// </summary>
        protected virtual void OnConnecting(Permissions change)
        {
            if (this.connecting != null)
            {
                this.connecting.Invoke(this, new ChangeEventArgs(change));
            }
        }

        protected virtual void OnDisconnecting(Permissions change)
        {
            if (this.disconnecting != null)
            {
                this.disconnecting.Invoke(this, new ChangeEventArgs(change));
            }
        }

        /// <summary>
        /// Flags are tested bit by bit. A value with both Forward and Backward set reruns
        /// prioritization on both lists before the connected handlers run; with neither set, only
        /// the event is raised.
        /// </summary>
        protected virtual void OnConnected(Permissions change)
        {
            if ((change & Permissions.Forward) == Permissions.Forward)
            {
                this.forward.ApplyPrioritization();
            }
            if ((change & Permissions.Backward) == Permissions.Backward)
            {
                this.backward.ApplyPrioritization();
            }
            if (this.connected != null)
            {
                this.connected.Invoke(this, new ChangeEventArgs(change));
            }
        }

        /// <summary>
        /// Follows the same pattern as OnConnected but reruns specialization instead.
        /// </summary>
        protected virtual void OnDisconnected(Permissions change)
        {
            if ((change & Permissions.Forward) == Permissions.Forward)
            {
                this.forward.ApplySpecialization();
            }
            if ((change & Permissions.Backward) == Permissions.Backward)
            {
                this.backward.ApplySpecialization();
            }
            if (this.disconnected != null)
            {
                this.disconnected.Invoke(this, new ChangeEventArgs(change));
            }
        }

        protected FlowConnector()
        {
            this.forward = new ForwardLinkSide(this);
            this.backward = new BackwardLinkSide(this);
        }

        /// <summary>
        /// IsEnabled gates every recompute in both side lists through LinkSide.IsUpdateEnabled; the
        /// status and refresh hooks below do nothing until overridden.
        /// </summary>
        protected virtual bool IsEnabled()
        {
            return true;
        }

        protected virtual void OnStatusMessage(string message, bool flag)
        {
        }

        protected virtual void OnStatusMessage(string message)
        {
        }

        protected virtual void OnRefresh()
        {
        }

        /// <summary>
        /// e() decides which call defines the end: when it is true, the element must be the one
        /// GetSuccessor returns, and otherwise the one GetPredecessor returns. IsFirst swaps the
        /// two.
        /// </summary>
        protected static bool IsLast(FlowElement element)
        {
            return (element == (element.e() ? GetSuccessor(element) : GetPredecessor(element)));
        }

        protected static bool IsFirst(FlowElement element)
        {
            return (element == (element.e() ? GetPredecessor(element) : GetSuccessor(element)));
        }

        protected static FlowElement GetSuccessor(FlowElement element)
        {
            return element.E().BT();
        }

        protected static FlowElement GetPredecessor(FlowElement element)
        {
            return element.E().Bt();
        }

        /// <summary>
        /// SideOf and OppositeSideOf depend only on e(), while SideFromLast uses IsLast, so any
        /// element that is not last yields Backward.
        /// </summary>
        protected static Mode SideOf(FlowElement element)
        {
            if (!element.e())
            {
                return Mode.Backward;
            }
            return Mode.Forward;
        }

        protected static Mode OppositeSideOf(FlowElement element)
        {
            if (!element.e())
            {
                return Mode.Forward;
            }
            return Mode.Backward;
        }

        protected static Mode SideFromLast(FlowElement element)
        {
            if (!IsLast(element))
            {
                return Mode.Backward;
            }
            return Mode.Forward;
        }

        /// <summary>
        /// Maps a side to its single Permissions flag. Any Mode other than Forward and Backward
        /// throws ArgumentException, as it also does in GetProperty, IsPrioritizedOn,
        /// IsSpecializedOn and GetKindForSide.
        /// </summary>
        private static Permissions PermissionsOf(Mode side)
        {
            switch (side)
            {
                case Mode.Forward:
                    return Permissions.Forward;

                case Mode.Backward:
                    return Permissions.Backward;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns the side list itself through its IRowCollection interface, so callers act on the
        /// live list.
        /// </summary>
        public IRowCollection GetProperty(Mode side)
        {
            switch (side)
            {
                case Mode.Forward:
                    return this.forward;

                case Mode.Backward:
                    return this.backward;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Both sides answer false by default, which keeps LinkSide.IsReadOnly false; Prioritize
        /// and AdjustTailPriority therefore run on a side only if an override returns true for it.
        /// </summary>
        public virtual bool IsPrioritizedOn(Mode side)
        {
            switch (side)
            {
                case Mode.Forward:
                    return false;

                case Mode.Backward:
                    return false;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Has the same default for the fixed-size switch, which controls whether Specialize runs
        /// on that side.
        /// </summary>
        public virtual bool IsSpecializedOn(Mode side)
        {
            switch (side)
            {
                case Mode.Forward:
                    return false;

                case Mode.Backward:
                    return false;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Supplies LinkSide.GetDefaultKind, which applies when an element's H() is true and its
        /// f() is zero.
        /// </summary>
        protected virtual Density GetKindForSide(Mode side)
        {
            switch (side)
            {
                case Mode.Forward:
                    return Density.Default;

                case Mode.Backward:
                    return Density.Default;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// The element is added before the event, so connecting handlers see it in the list. An
        /// unknown Mode adds nothing, and then PermissionsOf throws ArgumentException.
        /// </summary>
        protected void AttachElement(Mode side, FlowElement element)
        {
            switch (side)
            {
                case Mode.Forward:
                    this.forward.AddItem((FlowItem) element);
                    break;

                case Mode.Backward:
                    this.backward.AddItem((FlowItem) element);
                    break;
            }
            this.OnConnecting(PermissionsOf(side) | Permissions.Inserted);
        }

        /// <summary>
        /// Removal is reported through OnConnecting with the Removed flag, not through
        /// OnDisconnecting.
        /// </summary>
        protected void DetachElement(Mode side, FlowElement element)
        {
            switch (side)
            {
                case Mode.Forward:
                    this.forward.a((FlowItem) element);
                    break;

                case Mode.Backward:
                    this.backward.a((FlowItem) element);
                    break;
            }
            this.OnConnecting(PermissionsOf(side) | Permissions.Removed);
        }

        /// <summary>
        /// Reached from ForwardLinkSide.HandleInserted. The element from the event args is passed
        /// to the forward list's a and added to the backward list, and then a single event flags
        /// both sides as swapped.
        /// </summary>
        private void MoveToBackward(object sender, ConnectorBase e)
        {
            FlowElement element = e.GetConnectorKind();
            this.forward.a((FlowItem) element);
            this.backward.AddItem((FlowItem) element);
            this.OnConnecting(Permissions.Forward | Permissions.Backward | Permissions.Swapped);
        }

        /// <summary>
        /// The mirror of MoveToBackward, reached from BackwardLinkSide.HandleInserted.
        /// </summary>
        private void MoveToForward(object sender, ConnectorBase e)
        {
            FlowElement element = e.GetConnectorKind();
            this.backward.a((FlowItem) element);
            this.forward.AddItem((FlowItem) element);
            this.OnConnecting(Permissions.Forward | Permissions.Backward | Permissions.Swapped);
        }

        /// <summary>
        /// Order changes on either side become Changed events tagged with that side's flag.
        /// </summary>
        private void OnForwardChanged(object sender, ConnectorBase e)
        {
            this.OnConnecting(Permissions.Forward | Permissions.Changed);
        }

        private void OnBackwardChanged(object sender, ConnectorBase e)
        {
            this.OnConnecting(Permissions.Backward | Permissions.Changed);
        }

        private abstract partial class LinkSide : FlowList
        {
            /// <summary>
            /// The side's Permissions flag, computed once so every event from this side carries it.
            /// </summary>
            protected readonly FlowConnector owner;
            protected readonly Mode side;
            protected readonly Permissions changeKind;

            /// <summary>
            /// The capacity of 3 goes to FlowList's sized constructor.
            /// </summary>
            public LinkSide(FlowConnector owner, Mode side) : base(3)
            {
                this.owner = owner;
                this.side = side;
                this.changeKind = FlowConnector.PermissionsOf(side);
            }

            /// <summary>
            /// All three FlowList switches and the default kind are answered by the owner per side,
            /// so changing the connector's answers changes how every later add, remove and update
            /// on this list behaves.
            /// </summary>
            public override bool IsReadOnly()
            {
                return this.owner.IsPrioritizedOn(this.side);
            }

            public override bool IsFixedSize()
            {
                return this.owner.IsSpecializedOn(this.side);
            }

            protected override bool IsUpdateEnabled()
            {
                return this.owner.IsEnabled();
            }

            protected override Density GetDefaultKind()
            {
                return this.owner.GetKindForSide(this.side);
            }

            /// <summary>
            /// Calls the owner first and then the base class, for both overloads.
            /// </summary>
            protected override void OnStatusMessage(string message, bool flag)
            {
                this.owner.OnStatusMessage(message, flag);
                base.OnStatusMessage(message, flag);
            }

            protected override void OnStatusMessage(string message)
            {
                this.owner.OnStatusMessage(message);
                base.OnStatusMessage(message);
            }

            /// <summary>
            /// The base refresh runs before the owner's OnRefresh.
            /// </summary>
            protected override void Refresh()
            {
                base.Refresh();
                this.owner.OnRefresh();
            }

            /// <summary>
            /// Keeps the base behaviour, which for kind changes includes invoking the crd handlers,
            /// and then raises the owner's connecting event with this side's flag.
            /// </summary>
            protected override void OnRangeChanged(FlowItem item, int offset, int count, int newOffset, int newCount)
            {
                base.OnRangeChanged(item, offset, count, newOffset, newCount);
                this.owner.OnConnecting(this.changeKind | Permissions.RangeChanged);
            }

            protected override void OnKindChanged(FlowElement element, Density oldKind, Density newKind)
            {
                base.OnKindChanged(element, oldKind, newKind);
                this.owner.OnConnecting(this.changeKind | Permissions.KindChanged);
            }

            /// <summary>
            /// Passes this side's HandleInserted and HandleOrderChanged to A and B before
            /// FlowList.InsertItem adds its own handlers; RemoveItem passes equal delegates to a
            /// and b before the base removal.
            /// </summary>
            protected override void InsertItem(FlowItem item, int index)
            {
                FlowElement element = (FlowElement) item;
                element.A(new ElementEventHandler(this.HandleInserted));
                element.B(new ElementEventHandler(this.HandleOrderChanged));
                base.InsertItem(item, index);
            }

            protected override void RemoveItem(FlowItem item, int index)
            {
                FlowElement element = (FlowElement) item;
                element.a(new ElementEventHandler(this.HandleInserted));
                element.b(new ElementEventHandler(this.HandleOrderChanged));
                base.RemoveItem(item, index);
            }

            /// <summary>
            /// Internal entry points that let FlowConnector, which does not derive from FlowList,
            /// start the protected updates from OnConnected and OnDisconnected.
            /// </summary>
            internal void ApplyPrioritization()
            {
                this.UpdatePrioritization();
            }

            internal void ApplySpecialization()
            {
                this.UpdateSpecialization();
            }
        }

        /// <summary>
        /// Routes insertions to MoveToBackward and order changes to OnForwardChanged.
        /// </summary>
        private class ForwardLinkSide : LinkSide
        {
            public ForwardLinkSide(FlowConnector owner) : base(owner, Mode.Forward)
            {
            }

            protected override void HandleInserted(object sender, ConnectorBase e)
            {
                this.owner.MoveToBackward(sender, e);
            }

            protected override void HandleOrderChanged(object sender, ConnectorBase e)
            {
                this.owner.OnForwardChanged(sender, e);
            }
        }

        /// <summary>
        /// Routes insertions to MoveToForward and order changes to OnBackwardChanged.
        /// </summary>
        private class BackwardLinkSide : LinkSide
        {
            public BackwardLinkSide(FlowConnector owner) : base(owner, Mode.Backward)
            {
            }

            protected override void HandleInserted(object sender, ConnectorBase e)
            {
                this.owner.MoveToForward(sender, e);
            }

            protected override void HandleOrderChanged(object sender, ConnectorBase e)
            {
                this.owner.OnBackwardChanged(sender, e);
            }
        }
    }
}

namespace Contracts {
    using System;

    /// <summary>
    /// Carries the Permissions value given to each FlowConnector event and returns it unchanged
    /// from GetChange.
    /// </summary>
    public class ChangeEventArgs : EventArgs
    {
        private Permissions change;

        public Permissions GetChange()
        {
            return this.change;
        }

        public ChangeEventArgs(Permissions change)
        {
            this.change = change;
        }
    }
}
