/*
 * An abstract data unit that forwards each lifecycle and graph-change hook to the inherited scope
 * object. Almost every override runs the base handler first and then passes this node to a
 * matching scope method, sometimes along with a related unit, value or runnable. Start and Dispose
 * reverse this and notify scope before the base. The node also holds two owner slots, two link
 * slots and two peer slots, each read and written by index 0 or 1. NodeCursor walks the peer slot
 * whose index its collection supplies.
 */
using ModelGraph;
using System;

namespace CodeDomAdapters
{
    public abstract class NodeBase : DataUnit
    {
        private App.Expressions.NodeCollection firstOwner;
        private App.Expressions.NodeCollection secondOwner;
        private NodeBase firstLink;
        private NodeBase secondLink;
        private NodeBase firstPeer;
        private NodeBase secondPeer;

        /// <summary>
        /// Index 0 selects the first owner slot and 1 the second; any other index throws
        /// ArgumentException. The link and peer getters below follow the same rule.
        /// </summary>
        internal App.Expressions.NodeCollection GetOwner(int index)
        {
            switch (index)
            {
                case 0:
                    return firstOwner;
                case 1:
                    return secondOwner;
                default:
                    throw new ArgumentException();
            }
        }

        internal NodeBase GetLink(int index)
        {
            switch (index)
            {
                case 0:
                    return firstLink;
                case 1:
                    return secondLink;
                default:
                    throw new ArgumentException();
            }
        }

        internal NodeBase GetPeer(int index)
        {
            switch (index)
            {
                case 0:
                    return firstPeer;
                case 1:
                    return secondPeer;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// The setters mirror the getters: only 0 and 1 are valid, and no other slot is touched.
        /// Keeping the owner, link and peer slots consistent with each other is up to the caller.
        /// </summary>
        internal void SetOwner(int index, App.Expressions.NodeCollection value)
        {
            switch (index)
            {
                case 0:
                    firstOwner = value;
                    break;
                case 1:
                    secondOwner = value;
                    break;
                default:
                    throw new ArgumentException();
            }
        }

        internal void SetLink(int index, NodeBase value)
        {
            switch (index)
            {
                case 0:
                    firstLink = value;
                    break;
                case 1:
                    secondLink = value;
                    break;
                default:
                    throw new ArgumentException();
            }
        }

        internal void SetPeer(int index, NodeBase value)
        {
            switch (index)
            {
                case 0:
                    firstPeer = value;
                    break;
                case 1:
                    secondPeer = value;
                    break;
                default:
                    throw new ArgumentException();
            }
        }

        protected NodeBase(ChangeArgs args) : base(args)
        {
        }

        /// <summary>
        /// The category pair adds this node to scope's records before the change and removes it
        /// after.
        /// </summary>
        protected override void OnCategoryChanging()
        {
            base.OnCategoryChanging();
            scope.AddRecord(this);
        }

        protected override void OnCategoryChanged()
        {
            base.OnCategoryChanged();
            scope.RemoveRecord(this);
        }

        /// <summary>
        /// Style changing adds a record link, which enabled changing removes. Style changed adds a
        /// record slot, which enabled changed removes.
        /// </summary>
        protected override void OnStyleChanging()
        {
            base.OnStyleChanging();
            scope.AddRecordLink(this);
        }

        protected override void OnEnabledChanging()
        {
            base.OnEnabledChanging();
            scope.RemoveRecordLink(this);
        }

        protected override void OnStyleChanged()
        {
            base.OnStyleChanged();
            scope.AddRecordSlot(this);
        }

        protected override void OnEnabledChanged()
        {
            base.OnEnabledChanged();
            scope.RemoveRecordSlot(this);
        }

        /// <summary>
        /// Priority changing adds the node to a record group, and priority changed releases its
        /// record.
        /// </summary>
        protected override void OnPriorityChanging()
        {
            base.OnPriorityChanging();
            scope.AddRecordGroup(this);
        }

        protected override void OnPriorityChanged()
        {
            base.OnPriorityChanged();
            scope.ReleaseRecord(this);
        }

        /// <summary>
        /// Linking adds a record item and key refinement removes it. Key release adds a record
        /// entry and key creation removes it.
        /// </summary>
        protected override void OnLinked()
        {
            base.OnLinked();
            scope.AddRecordItem(this);
        }

        protected override void OnKeyRefined()
        {
            base.OnKeyRefined();
            scope.RemoveRecordItem(this);
        }

        protected override void OnKeyReleased()
        {
            base.OnKeyReleased();
            scope.AddRecordEntry(this);
        }

        protected override void OnKeyCreated()
        {
            base.OnKeyCreated();
            scope.RemoveRecordEntry(this);
        }

        /// <summary>
        /// Dirty adds a record node and key finished removes it.
        /// </summary>
        protected override void OnDirty()
        {
            base.OnDirty();
            scope.AddRecordNode(this);
        }

        protected override void OnKeyFinished()
        {
            base.OnKeyFinished();
            scope.RemoveRecordNode(this);
        }

        /// <summary>
        /// The args object goes to scope unchanged, after the base handler has seen it. The value
        /// callback below detaches with the same args.
        /// </summary>
        protected override void OnValue(object args)
        {
            base.OnValue(args);
            scope.AttachRecordValue(this, args);
        }

        protected override void RaiseValueCallback(object args)
        {
            base.RaiseValueCallback(args);
            scope.DetachRecordValue(this, args);
        }

        /// <summary>
        /// Value changing adds a record flag and frame changing removes it. Frame changed adds a
        /// record mark, which value changed removes and clean clears.
        /// </summary>
        protected override void OnValueChanging()
        {
            base.OnValueChanging();
            scope.AddRecordFlag(this);
        }

        protected override void OnFrameChanging()
        {
            base.OnFrameChanging();
            scope.RemoveRecordFlag(this);
        }

        protected override void OnFrameChanged()
        {
            base.OnFrameChanged();
            scope.AddRecordMark(this);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            scope.RemoveRecordMark(this);
        }

        protected override void OnClean()
        {
            base.OnClean();
            scope.ClearRecordMark(this);
        }

        /// <summary>
        /// The input hooks pass the other unit first and this node second. The notify, output,
        /// parent and activation hooks below pass this node first.
        /// </summary>
        protected override void OnInputAdded(DataUnit unit)
        {
            base.OnInputAdded(unit);
            scope.LinkItemRecord(unit, this);
        }

        protected override void OnInputRemoved(DataUnit unit)
        {
            base.OnInputRemoved(unit);
            scope.UnlinkItemRecord(unit, this);
        }

        protected override void NotifyInput(DataUnit unit)
        {
            base.NotifyInput(unit);
            scope.LinkRecordPair(this, unit);
        }

        protected override void NotifyOutput(DataUnit unit)
        {
            base.NotifyOutput(unit);
            scope.UnlinkRecordPair(this, unit);
        }

        /// <summary>
        /// Output added adds a record pair, while output removed chains the pair instead of
        /// removing it.
        /// </summary>
        protected override void OnOutputAdded(DataUnit unit)
        {
            base.OnOutputAdded(unit);
            scope.AddRecordPair(this, unit);
        }

        protected override void OnOutputRemoved(DataUnit unit)
        {
            base.OnOutputRemoved(unit);
            scope.ChainRecordPair(this, unit);
        }

        /// <summary>
        /// The parent and activation hooks add and remove record pair groups and record pair items
        /// for this node and the given unit.
        /// </summary>
        protected override void OnParentAdded(DataUnit unit)
        {
            base.OnParentAdded(unit);
            scope.AddRecordPairGroup(this, unit);
        }

        protected override void OnParentRemoved(DataUnit unit)
        {
            base.OnParentRemoved(unit);
            scope.RemoveRecordPairGroup(this, unit);
        }

        protected override void OnActivationAdded(DataUnit unit)
        {
            base.OnActivationAdded(unit);
            scope.AddRecordPairItem(this, unit);
        }

        protected override void OnActivationRemoved(DataUnit unit)
        {
            base.OnActivationRemoved(unit);
            scope.RemoveRecordPairItem(this, unit);
        }

        protected override void OnActivating()
        {
            base.OnActivating();
            scope.ClearRecordEntry(this);
        }

        /// <summary>
        /// The runnable being scheduled is handed to scope together with this node.
        /// </summary>
        protected override void OnScheduled(IRunnable runnable)
        {
            base.OnScheduled(runnable);
            scope.NotifyRecord(this, runnable);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            scope.DiscardRecord(this);
        }

        /// <summary>
        /// Only the base behaviour runs here; scope is not notified.
        /// </summary>
        protected override void MarkPersistent()
        {
            base.MarkPersistent();
        }

        /// <summary>
        /// Scope starts foreground tracking before the base start runs.
        /// </summary>
        public override void Start()
        {
            scope.TrackForeground(this);
            base.Start();
        }

        /// <summary>
        /// Scope stops tracking before base disposal runs.
        /// </summary>
        public override void Dispose()
        {
            scope.UntrackBackground(this);
            base.Dispose();
        }

        /// <summary>
        /// Initialization adds a record node item and disposal removes it, each after the base
        /// handler.
        /// </summary>
        protected override void RaiseInitialized()
        {
            base.RaiseInitialized();
            scope.AddRecordNodeItem(this);
        }

        protected override void RaiseDisposed()
        {
            base.RaiseDisposed();
            scope.RemoveRecordNodeItem(this);
        }

        /// <summary>
        /// Refresh is bracketed by the start and end of a background record, and prepare and commit
        /// by a foreground record, each called after the base handler.
        /// </summary>
        protected override void BeforeRefresh()
        {
            base.BeforeRefresh();
            scope.BeginRecordBackground(this);
        }

        protected override void AfterRefresh()
        {
            base.AfterRefresh();
            scope.EndRecordBackground(this);
        }

        protected override void OnPrepare()
        {
            base.OnPrepare();
            scope.BeginRecordForeground(this);
        }

        protected override void OnCommit()
        {
            base.OnCommit();
            scope.EndRecordForeground(this);
        }
    }
}
