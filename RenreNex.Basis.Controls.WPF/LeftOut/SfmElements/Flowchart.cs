/*
 * Keeps an ordered list of flow elements whose integer values and kinds are recomputed as elements
 * are added, removed or moved, plus a controller that mirrors an external row collection into such
 * a list. FlowList decides whether to recompute from three virtual switches (IsUpdateEnabled,
 * IsReadOnly and IsFixedSize), and each recompute pass goes through OnStatusMessage and ends in
 * Refresh. FlowController turns recomputation off and instead tracks a syncing flag, gated by a
 * suspend counter: item edits and property updates set it, and releasing, refreshing or attaching
 * a source clears it. The remaining types are thin panels and notifiers, chiefly a two-banner
 * document view with a status line.
 */
namespace SfmElements {
    using Abstractions;
    using App.Graphing;
    using Captions;
    using Contracts;
    using System;
    using System.Collections;
    using System.Threading;

    public abstract partial class FlowList : IFlowItems, IRowCollection, IFlowSequence, IFlowObserver, ICollection, IEnumerable
    {
        /// <summary>
        /// Changed is raised at the end of every UpdatePrioritization call and Refreshed at the end
        /// of every UpdateSpecialization call, even when IsUpdateEnabled is false and no element
        /// was touched.
        /// </summary>
        public event EventHandler Changed;
        public event EventHandler Refreshed;

        protected FlowList()
        {
        }

        /// <summary>
        /// The capacity goes straight to the base list; LinkSide passes 3.
        /// </summary>
        protected FlowList(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Hides the base indexer with a read-only typed view; the cast throws InvalidCastException
        /// if the base list holds an item that is not a FlowElement.
        /// </summary>
        public new FlowElement this[int index]
        {
            get
            {
                return (FlowElement) base[index];
            }
        }

        /// <summary>
        /// Adds to crd without a lock. Delegate.Combine builds a new invocation list, and
        /// CompareExchange installs it only if crd still holds the list it was built from;
        /// otherwise the loop retries with the value another thread stored. RemoveKindChanged runs
        /// the same loop with Delegate.Remove, and the other Add/Remove pairs in these files repeat
        /// it for their own fields.
        /// </summary>
        public void AddKindChanged(KindChangedHandler handler)
        {
            KindChangedHandler original;
            KindChangedHandler current = this.crd;
            do
            {
                original = current;
                KindChangedHandler value = (KindChangedHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<KindChangedHandler>(ref this.crd, value, original);
            }
            while (current != original);
        }

        public void RemoveKindChanged(KindChangedHandler handler)
        {
            KindChangedHandler original;
            KindChangedHandler current = this.crd;
            do
            {
                original = current;
                KindChangedHandler value = (KindChangedHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<KindChangedHandler>(ref this.crd, value, original);
            }
            while (current != original);
        }

        /// <summary>
        /// Reads IsReadOnly once and passes that same flag to B on every element, then runs
        /// Prioritize only when the flag is true, so turning read-only off leaves the current
        /// values as they are.
        /// </summary>
        protected virtual void UpdatePrioritization()
        {
            if (this.IsUpdateEnabled())
            {
                bool flag = this.IsReadOnly();
                this.OnStatusMessage("Updating the flow list prioritization", true);
                for (int i = 0; i < base.Count; i++)
                {
                    this[i].B(flag);
                }
                if (flag)
                {
                    this.Prioritize();
                }
                this.Refresh();
            }
            if (this.Changed != null)
            {
                this.Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mirrors UpdatePrioritization but is driven by IsFixedSize: the flag goes to b on each
        /// element, and Specialize runs only when the flag is set.
        /// </summary>
        protected virtual void UpdateSpecialization()
        {
            if (this.IsUpdateEnabled())
            {
                bool flag = this.IsFixedSize();
                this.OnStatusMessage("Updating the flow list specialization", true);
                for (int i = 0; i < base.Count; i++)
                {
                    this[i].b(flag);
                }
                if (flag)
                {
                    this.Specialize();
                }
                this.Refresh();
            }
            if (this.Refreshed != null)
            {
                this.Refreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wraps the element and both kinds in a ConnectorEnds and invokes the handlers registered
        /// through AddKindChanged; with none registered nothing is built.
        /// </summary>
        protected virtual void OnKindChanged(FlowElement element, Density oldKind, Density newKind)
        {
            if (this.crd != null)
            {
                this.crd(this, new ConnectorEnds(element, oldKind, newKind));
            }
        }

        /// <summary>
        /// With updates enabled, the new element is prepared as if it were already at the end.
        /// GeneralizeItemPriority receives the current Count as its index, so it compares against
        /// the present last element before base.AddItem stores the new one. Example: Count 2, last
        /// value 5 and own value 0 give max(0, 1 + max(2, 5)) = 6. With updates off, only the two
        /// flags are copied.
        /// </summary>
        public override int AddItem(FlowItem item)
        {
            FlowElement element = (FlowElement) item;
            if (this.IsUpdateEnabled())
            {
                this.OnStatusMessage("Setting up the flow properties", true);
                element.B(this.IsReadOnly());
                element.b(this.IsFixedSize());
                element.B(this.GeneralizeItemPriority(element, base.Count));
                element.B(this.GeneralizeNewItemSpecialization(element, base.Count));
                this.Refresh();
            }
            else
            {
                element.B(this.IsReadOnly());
                element.b(this.IsFixedSize());
            }
            return base.AddItem(item);
        }

        /// <summary>
        /// Passes fresh handler delegates for this list to the element's C, D and A before the base
        /// insert. Delegates over the same method and instance compare equal, so the equal
        /// delegates that RemoveItem passes to c, d and a match these.
        /// </summary>
        protected override void InsertItem(FlowItem item, int index)
        {
            FlowElement element = (FlowElement) item;
            element.C(new ElementEventHandler(this.HandleElementAttached));
            element.D(new ElementEventHandler(this.HandleElementDetached));
            element.A(new KindChangedHandler(this.HandleKindChanged));
            base.InsertItem(item, index);
        }

        protected override void RemoveItem(FlowItem item, int index)
        {
            FlowElement element = (FlowElement) item;
            element.c(new ElementEventHandler(this.HandleElementAttached));
            element.d(new ElementEventHandler(this.HandleElementDetached));
            element.a(new KindChangedHandler(this.HandleKindChanged));
            // Everything here runs before base.RemoveItem, while the element is still in the list.
            // b(false) and Refresh come first. Then, for a read-only list with index below Count,
            // AdjustTailPriority starts at the removed index, so the outgoing element is included
            // in that pass.
            if (this.IsUpdateEnabled())
            {
                this.OnStatusMessage("Making the flow parameter non-specialized", true);
                element.b(false);
                this.Refresh();
            }
            if (this.IsUpdateEnabled() && (index < base.Count))
            {
                if (this.IsReadOnly())
                {
                    this.AdjustTailPriority(index);
                }
            }
            base.RemoveItem(item, index);
        }

        private void HandleElementAttached(object sender, ConnectorBase e)
        {
        }

        private void HandleElementDetached(object sender, ConnectorBase e)
        {
        }

        /// <summary>
        /// The two GetConnectorKind calls differ only by the cast. Through ConnectorBase the call
        /// yields the element; on ConnectorEnds itself it yields the old kind, and GetEnd supplies
        /// the new kind, in the parameter order OnKindChanged expects.
        /// </summary>
        private void HandleKindChanged(object sender, ConnectorEnds e)
        {
            this.OnKindChanged(((ConnectorBase) e).GetConnectorKind(), e.GetConnectorKind(), e.GetEnd());
        }

        /// <summary>
        /// These defaults are overridden elsewhere: FlowController returns its stored flags, and
        /// LinkSide asks its FlowConnector. With both flags false, Prioritize, Specialize and
        /// AdjustTailPriority never run, although adds and removes still set up elements when
        /// updates are enabled.
        /// </summary>
        public virtual bool IsReadOnly()
        {
            return false;
        }

        public virtual bool IsFixedSize()
        {
            return false;
        }

        /// <summary>
        /// When this returns false, AddItem only copies the two flags, RemoveItem skips its
        /// recompute, and the Update methods only raise their events.
        /// </summary>
        protected virtual bool IsUpdateEnabled()
        {
            return true;
        }

        /// <summary>
        /// First walks from the last index down to 1 through GeneralizeItemPriority. The second
        /// loop then passes 1 + j to each element in index order, so a three-element list ends the
        /// pass with 1, 2 and 3.
        /// </summary>
        private void Prioritize()
        {
            this.OnStatusMessage("Prioritizing the flow list", true);
            for (int i = base.Count - 1; i > 0; i--)
            {
                this[i].B(this.GeneralizeItemPriority(this[i], i));
            }
            for (int j = 0; j < base.Count; j++)
            {
                this[j].B(1 + j);
            }
            this.Refresh();
        }

        /// <summary>
        /// Recomputes from start to the end with the Min rule in GeneralizeTailItemPriority, which
        /// can lower a value but never raise it.
        /// </summary>
        private void AdjustTailPriority(int start)
        {
            this.OnStatusMessage("Prioritizing the flow list tail", true);
            for (int i = start; i < base.Count; i++)
            {
                this[i].B(this.GeneralizeTailItemPriority(this[i], i));
            }
            this.Refresh();
        }

        private void Specialize()
        {
            this.OnStatusMessage("Specializing the flow list", true);
            for (int i = 0; i < base.Count; i++)
            {
                this[i].B(this.GeneralizeItemSpecialization(this[i], i));
            }
            this.Refresh();
        }

        /// <summary>
        /// Index 0 always gets 1. Any other index keeps its own value unless that value is below
        /// one more than the larger of the index and the predecessor's value. Example: index 3, own
        /// 10, predecessor 2 gives max(10, 1 + max(3, 2)) = 10; own 1, predecessor 5 gives 6.
        /// </summary>
        private int GeneralizeItemPriority(FlowElement element, int index)
        {
            if (index != 0)
            {
                return Math.Max(element.B(), 1 + Math.Max(index, this[index - 1].B()));
            }
            return 1;
        }

        /// <summary>
        /// Uses the same bound as GeneralizeItemPriority but takes the minimum, capping the value
        /// instead of raising it. Example: index 2, own 9, predecessor 3 gives min(9, 1 + max(2,
        /// 3)) = 4; own 2 stays 2.
        /// </summary>
        private int GeneralizeTailItemPriority(FlowElement element, int index)
        {
            if (index != 0)
            {
                return Math.Min(element.B(), 1 + Math.Max(index, this[index - 1].B()));
            }
            return 1;
        }

        /// <summary>
        /// Keeps the element's f() unless H() is true and f() is zero, in which case the list's
        /// GetDefaultKind is used; LinkSide routes that call to the connector's GetKindForSide.
        /// GeneralizeItemSpecialization applies the same rule during Specialize.
        /// </summary>
        private Density GeneralizeNewItemSpecialization(FlowElement element, int index)
        {
            if (element.H() && (element.f() == 0))
            {
                return this.GetDefaultKind();
            }
            return element.f();
        }

        private Density GeneralizeItemSpecialization(FlowElement element, int index)
        {
            if (element.H() && (element.f() == 0))
            {
                return this.GetDefaultKind();
            }
            return element.f();
        }

        protected virtual Density GetDefaultKind()
        {
            return Density.Default;
        }

        /// <summary>
        /// Does not reorder the list: both elements stay at their indexes and only their B values
        /// are exchanged. If either position is not strictly ascending against its neighbours,
        /// Prioritize first renumbers the whole list. Example: values 1, 2, 3 and Move(0, 2) end as
        /// 3, 2, 1.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            FlowElement oldItem = this[oldIndex];
            FlowElement newItem = this[newIndex];
            this.OnStatusMessage("Moving the flow element");
            if (!this.IsOrdered(oldIndex) || !this.IsOrdered(newIndex))
            {
                this.Prioritize();
            }
            int oldPriority = oldItem.B();
            int newPriority = newItem.B();
            oldItem.B(newPriority);
            newItem.B(oldPriority);
            this.Refresh();
        }

        /// <summary>
        /// Uses strict comparison: an end element checks its single neighbour, and an inner element
        /// checks both. A one-element list counts only index 0 as ordered. Example: values 1, 3, 2
        /// make index 1 unordered because 3 is not below 2; equal neighbours are also unordered.
        /// </summary>
        private bool IsOrdered(int index)
        {
            if (base.Count == 1)
            {
                return (index == 0);
            }
            if (index == 0)
            {
                return (this[index].B() < this[index + 1].B());
            }
            if (index == (base.Count - 1))
            {
                return (this[index - 1].B() < this[index].B());
            }
            return ((this[index - 1].B() < this[index].B()) && (this[index].B() < this[index + 1].B()));
        }
    }
}

namespace Flows {
    using App.Graphing;
    using SfmElements;
    using Contracts;
    using System;
    using System.Collections;
    using System.Threading;

    public partial class FlowController : FlowList
    {
        /// <summary>
        /// Read-only and fixed-size are stored here rather than derived, and they change only
        /// through SetReadOnly and SetFixedSize, each of which reruns its matching update.
        /// </summary>
        private bool readOnly;
        private bool fixedSize;
        /// <summary>
        /// Starts at 1, so ResumeSyncing has no effect until EndSuspend calls outnumber
        /// BeginSuspend calls by one; balanced Begin/End pairs leave that state unchanged.
        /// </summary>
        private int suspendCount = 1;
        private IRowCollection source;
        private EventHandler sourceDetached;
        private EventHandler sourceAttached;
        /// <summary>
        /// Set by ResumeSyncing while unsuspended, and cleared by SetSyncing(false) in
        /// ReleaseItems, RefreshItems and OnSourceAttached.
        /// </summary>
        private bool syncing;
        private EventHandler stateChanged;

        public FlowController()
        {
        }

        public override bool IsReadOnly()
        {
            return this.readOnly;
        }

        public override bool IsFixedSize()
        {
            return this.fixedSize;
        }

        /// <summary>
        /// Equal values are ignored. Otherwise the UpdatePrioritization override raises Changed and
        /// then calls ResumeSyncing, with no per-element work because IsUpdateEnabled is false in
        /// this class.
        /// </summary>
        private void SetReadOnly(bool value)
        {
            if (this.readOnly != value)
            {
                this.readOnly = value;
                this.UpdatePrioritization();
            }
        }

        private void SetFixedSize(bool value)
        {
            if (this.fixedSize != value)
            {
                this.fixedSize = value;
                this.UpdateSpecialization();
            }
        }

        public IRowCollection GetSource()
        {
            return this.source;
        }

        /// <summary>
        /// Detach runs while the old source is still stored, so OnSourceDetached resets flags and
        /// calls K against it; only then is the new value stored and attached. Passing the current
        /// instance again does nothing.
        /// </summary>
        public void SetSource(IRowCollection value)
        {
            if (this.source != value)
            {
                this.OnSourceDetached(EventArgs.Empty);
                this.source = value;
                this.OnSourceAttached(EventArgs.Empty);
            }
        }

        public void AddSourceDetached(EventHandler handler)
        {
            EventHandler original;
            EventHandler current = this.sourceDetached;
            do
            {
                original = current;
                EventHandler value = (EventHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref this.sourceDetached, value, original);
            }
            while (current != original);
        }

        public void RemoveSourceDetached(EventHandler handler)
        {
            EventHandler original;
            EventHandler current = this.sourceDetached;
            do
            {
                original = current;
                EventHandler value = (EventHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref this.sourceDetached, value, original);
            }
            while (current != original);
        }

        public void AddSourceAttached(EventHandler handler)
        {
            EventHandler original;
            EventHandler current = this.sourceAttached;
            do
            {
                original = current;
                EventHandler value = (EventHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref this.sourceAttached, value, original);
            }
            while (current != original);
        }

        public void RemoveSourceAttached(EventHandler handler)
        {
            EventHandler original;
            EventHandler current = this.sourceAttached;
            do
            {
                original = current;
                EventHandler value = (EventHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref this.sourceAttached, value, original);
            }
            while (current != original);
        }

        /// <summary>
        /// With a source present, read-only and fixed-size are forced back to false before K. B and
        /// the sourceDetached event run even when there was no source, as on the first SetSource
        /// call.
        /// </summary>
        protected virtual void OnSourceDetached(EventArgs e)
        {
            if (this.source != null)
            {
                this.SetReadOnly(false);
                this.SetFixedSize(false);
                this.K();
            }
            this.B();
            if (this.sourceDetached != null)
            {
                this.sourceDetached(this, e);
            }
        }

        /// <summary>
        /// Copies the source's two flags first. It then calls A with each index and the item that
        /// ResolveItem builds from the source row at that index, and finally calls j. Syncing is
        /// cleared after the flag changes, which can reach ResumeSyncing through the Update
        /// overrides. A null source only clears syncing and raises the event.
        /// </summary>
        protected virtual void OnSourceAttached(EventArgs e)
        {
            if (this.source != null)
            {
                this.SetReadOnly(this.source.IsReadOnly());
                this.SetFixedSize(this.source.IsFixedSize());
                for (int i = 0; i < ((ICollection) this.source).Count; i++)
                {
                    this.A(i, (FlowItem) ResolveItem(this.source[i]));
                }
                this.j();
            }
            this.SetSyncing(false);
            if (this.sourceAttached != null)
            {
                this.sourceAttached(this, e);
            }
        }

        /// <summary>
        /// Does nothing unless syncing. The suspend raises the counter around the loop, so a
        /// ResumeSyncing reached from the items' y calls cannot set syncing before it is cleared at
        /// the end.
        /// </summary>
        public void ReleaseItems()
        {
            if (this.syncing)
            {
                this.BeginSuspend();
                for (int i = 0; i < base.Count; i++)
                {
                    ((I) this[i]).y();
                }
                this.EndSuspend();
                this.SetSyncing(false);
            }
        }

        /// <summary>
        /// Needs both syncing and a source. Calls K, then Y on each item, then j, and clears
        /// syncing; unlike ReleaseItems, there is no suspend around the loop.
        /// </summary>
        public void RefreshItems()
        {
            if (this.syncing && (this.source != null))
            {
                this.K();
                for (int i = 0; i < base.Count; i++)
                {
                    ((I) this[i]).Y();
                }
                this.j();
                this.SetSyncing(false);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException while syncing, and throws NullReferenceException when
        /// no source is set. The suspend pair keeps the ResumeSyncing at the end of
        /// UpdatePrioritization from setting syncing for a change that came from the source itself.
        /// </summary>
        private void HandleSourceReadOnlyChanged(object sender, EventArgs e)
        {
            if (this.syncing)
            {
                throw new InvalidOperationException();
            }
            this.BeginSuspend();
            this.SetReadOnly(this.source.IsReadOnly());
            this.EndSuspend();
        }

        private void HandleSourceFixedSizeChanged(object sender, EventArgs e)
        {
            if (this.syncing)
            {
                throw new InvalidOperationException();
            }
            this.BeginSuspend();
            this.SetFixedSize(this.source.IsFixedSize());
            this.EndSuspend();
        }

        /// <summary>
        /// Each item must implement I, or the cast throws InvalidCastException. Its handlers are
        /// hooked before the insert, and syncing resumes after it.
        /// </summary>
        protected override void InsertItem(FlowItem item, int index)
        {
            this.AttachItem((I) item);
            base.InsertItem(item, index);
            this.ResumeSyncing();
        }

        /// <summary>
        /// Handlers are unhooked before the base removal; DetachItem also passes null to A on the
        /// value returned by k().
        /// </summary>
        protected override void RemoveItem(FlowItem item, int index)
        {
            this.DetachItem((I) item);
            base.RemoveItem(item, index);
            this.ResumeSyncing();
        }

        protected override void OnRangeChanged(FlowItem item, int offset, int count, int newOffset, int newCount)
        {
            base.OnRangeChanged(item, offset, count, newOffset, newCount);
        }

        protected override void OnKindChanged(FlowElement element, Density oldKind, Density newKind)
        {
            base.OnKindChanged(element, oldKind, newKind);
        }

        protected override void UpdatePrioritization()
        {
            base.UpdatePrioritization();
            this.ResumeSyncing();
        }

        protected override void UpdateSpecialization()
        {
            base.UpdateSpecialization();
            this.ResumeSyncing();
        }

        private void AttachItem(I item)
        {
            item.BD(new EventHandler(this.HandleItemChanged));
            item.B(new EventHandler(this.HandleItemUpdated));
        }

        private void DetachItem(I item)
        {
            item.Bd(new EventHandler(this.HandleItemChanged));
            item.b(new EventHandler(this.HandleItemUpdated));
            item.k().A((p) null);
        }

        /// <summary>
        /// An item change resumes syncing only when the sender's aA() returns true, whereas
        /// HandleItemUpdated resumes it unconditionally.
        /// </summary>
        private void HandleItemChanged(object sender, EventArgs e)
        {
            this.ResumeIf(((I) sender).aA());
        }

        private void HandleItemUpdated(object sender, EventArgs e)
        {
            this.ResumeSyncing();
        }

        /// <summary>
        /// Compares the element with E().BT() and E().Bt(), the same calls FlowConnector's
        /// GetSuccessor and GetPredecessor make. The first match returns s() and the second returns
        /// T(); any other element throws InvalidOperationException. The helper is filled from E()
        /// before either test.
        /// </summary>
        protected static I ResolveItem(FlowElement element)
        {
            h helper = new h();
            helper.A(element.E());
            if (element == element.E().BT())
            {
                return helper.s();
            }
            if (element == element.E().Bt())
            {
                return helper.T();
            }
            throw new InvalidOperationException();
        }

        public bool IsSyncing()
        {
            return this.syncing;
        }

        /// <summary>
        /// True only at exactly zero, the same test ResumeSyncing uses.
        /// </summary>
        protected bool IsNotSuspended()
        {
            return (this.suspendCount == 0);
        }

        public void AddStateChanged(EventHandler handler)
        {
            EventHandler original;
            EventHandler current = this.stateChanged;
            do
            {
                original = current;
                EventHandler value = (EventHandler) Delegate.Combine(original, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref this.stateChanged, value, original);
            }
            while (current != original);
        }

        public void RemoveStateChanged(EventHandler handler)
        {
            EventHandler original;
            EventHandler current = this.stateChanged;
            do
            {
                original = current;
                EventHandler value = (EventHandler) Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref this.stateChanged, value, original);
            }
            while (current != original);
        }

        protected virtual void OnStateChanged(EventArgs e)
        {
            if (this.stateChanged != null)
            {
                this.stateChanged(this, e);
            }
        }

        /// <summary>
        /// stateChanged fires only on a real change, so repeated ResumeSyncing calls while already
        /// syncing raise nothing.
        /// </summary>
        protected void SetSyncing(bool value)
        {
            if (this.syncing != value)
            {
                this.syncing = value;
                this.OnStateChanged(EventArgs.Empty);
            }
        }

        protected void ResumeSyncing()
        {
            if (this.suspendCount == 0)
            {
                this.SetSyncing(true);
            }
        }

        protected void ResumeIf(bool condition)
        {
            if (condition)
            {
                this.ResumeSyncing();
            }
        }

        /// <summary>
        /// There is no bounds check: a count driven below zero also blocks ResumeSyncing, which
        /// needs exactly zero.
        /// </summary>
        protected void EndSuspend()
        {
            this.suspendCount--;
        }

        protected void BeginSuspend()
        {
            this.suspendCount++;
        }

        protected override bool IsUpdateEnabled()
        {
            return false;
        }
    }
}

namespace SfmElements {
    using Abstractions;

    /// <summary>
    /// Adds nothing to ChangeNotifier; FlowTypeTwo and FlowTypeThree below are the same.
    /// </summary>
    public class FlowTypeOne : ChangeNotifier
    {
        public FlowTypeOne()
        {
        }
    }
}

namespace SfmElements {
    using Abstractions;

    public class FlowTypeTwo : ChangeNotifier
    {
        public FlowTypeTwo()
        {
        }
    }
}

namespace SfmElements {
    using Abstractions;

    public class FlowTypeThree : ChangeNotifier
    {
        public FlowTypeThree()
        {
        }
    }
}

namespace Presentation {
    using App.Series;

    /// <summary>
    /// Only forwards the model to TextView.
    /// </summary>
    public class FlowPresenter : TextView
    {
        public FlowPresenter(Contracts.e model) : base(model)
        {
        }
    }
}

namespace Captions {
    using App.Graphing;
    using App.Layout;
    using App.Panels;
    using App.Tree;
    using Contracts;
    using System;

    public partial class FlowDocumentView : PairPanel
    {
        private IStockHolder stockHolder;
        private IStyleSettings styleSettings;
        private IStock stock;

        /// <summary>
        /// Both halves of the pair are fresh Banners. GetBodyPanel reads one back through
        /// FirstItem, and GetFooterPanel reads the other through GetPadding. The status line added
        /// here is what GetStatusLine expects at position 0.
        /// </summary>
        public FlowDocumentView(IStockHolder holder, IStyleSettings settings) : base(new Banner(), new Banner())
        {
            this.stockHolder = holder;
            this.styleSettings = settings;
            this.stock = null;
            this.GetChildCollection().B(new FlowStatusLine(this));
        }

        public IStockHolder GetOwnerTree()
        {
            return this.stockHolder;
        }

        public IStyleSettings GetParentPanel()
        {
            return this.styleSettings;
        }

        protected override TreeItem CreateInnerPanel()
        {
            return new FlowDocumentLayout();
        }

        /// <summary>
        /// Passes the style settings' Y axis to A before the body text is rebuilt.
        /// </summary>
        private void HandleStyleChanged(object sender, EventArgs e)
        {
            this.A(this.styleSettings.GetAxisY());
            this.RefreshOnStyle();
        }

        private void HandleArrowAdded(object sender, ArrowStyle e)
        {
            this.RefreshOnArrow();
        }

        private void HandleArrowRemoved(object sender, ArrowStyle e)
        {
            this.RefreshOnStyle();
        }

        private void HandleValueChanged(object sender, EventArgs e)
        {
            this.RefreshOnValue();
        }

        /// <summary>
        /// The only handler that also rewrites the status line, using ParameterNames.A over the
        /// style settings.
        /// </summary>
        private void HandleSettingsChanged(object sender, EventArgs e)
        {
            this.RefreshOnSettings();
            this.RefreshStatusLine();
        }

        private void RefreshOnStyle()
        {
            this.RefreshBody();
        }

        private void RefreshOnArrow()
        {
            this.RefreshBody();
        }

        private void RefreshOnValue()
        {
            this.RefreshBody();
        }

        private void RefreshOnSettings()
        {
            this.RefreshBody();
        }

        /// <summary>
        /// Each RefreshOn method ends here, replacing the body banner's text with the result of
        /// n().
        /// </summary>
        private void RefreshBody()
        {
            this.GetBodyPanel().SetText(this.n());
        }

        private void RefreshFooter()
        {
            // The footer text is a fixed closing brace.
            this.GetFooterPanel().SetText("}");
        }

        private void RefreshStatusLine()
        {
            this.GetStatusLine().SetText(ParameterNames.A(this.styleSettings));
        }

        protected Banner GetBodyPanel()
        {
            return (Banner) this.FirstItem();
        }

        protected Banner GetFooterPanel()
        {
            return (Banner) this.GetPadding();
        }

        /// <summary>
        /// The cast throws InvalidCastException if position 0 of the child collection holds
        /// anything other than the status line added in the constructor.
        /// </summary>
        private FlowStatusLine GetStatusLine()
        {
            return (FlowStatusLine) this.GetChildCollection().A(0);
        }

        private class FlowDocumentLayout : ItemPanel
        {
            public FlowDocumentLayout() : base(1)
            {
            }

            /// <summary>
            /// Adds 24 to whatever column width the base panel computes.
            /// </summary>
            protected override int GetColumnWidth()
            {
                return (base.GetColumnWidth() + 24);
            }
        }

        private class FlowStatusLine : App.Series.i
        {
            private FlowDocumentView owner;
            private string text = "";

            public FlowStatusLine(FlowDocumentView owner) : base(owner.GetOwnerTree())
            {
                this.owner = owner;
            }

            protected override string GetText()
            {
                return this.text;
            }

            /// <summary>
            /// Stores the text and calls b only when the value differs, so setting the same string
            /// twice calls b once.
            /// </summary>
            internal void SetText(string value)
            {
                if (this.text != value)
                {
                    this.text = value;
                    this.b(EventArgs.Empty);
                }
            }
        }
    }
}
