using Core2;
using System;

namespace CodeDomAdapters
{
    /// <summary>
    /// Base node with two owner, link and peer slots, chosen by index 0 or 1, so one node can sit
    /// in two collections at once. It forwards each lifecycle and interaction event to scope.
    /// </summary>
    public abstract class NodeBase : DataUnit
    {
        private App.Expressions.NodeCollection firstOwner;
        private App.Expressions.NodeCollection secondOwner;
        private NodeBase firstLink;
        private NodeBase secondLink;
        private NodeBase firstPeer;
        private NodeBase secondPeer;

        /// <summary>
        /// Only indexes 0 and 1 are valid and any other throws ArgumentException. The same holds
        /// for every getter and setter here.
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
        /// Setters overwrite without checking the old value. Keeping owner, link and peer
        /// consistent across both collections is up to the caller.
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

        /// <summary>
        /// All slots start null and are filled only through the setters.
        /// </summary>
        protected NodeBase(ChangeArgs args) : base(args)
        {
        }

        /// <summary>
        /// In these handlers the base runs first, so scope sees the node after its own handling is
        /// done.
        /// </summary>
        protected override void OnCategoryChanging()
        {
            base.OnCategoryChanging();
            scope.OnPointerPressed(this);
        }

        protected override void OnCategoryChanged()
        {
            base.OnCategoryChanged();
            scope.OnPointerReleased(this);
        }

        protected override void OnStyleChanging()
        {
            base.OnStyleChanging();
            scope.OnBlurred(this);
        }

        protected override void OnEnabledChanging()
        {
            base.OnEnabledChanging();
            scope.OnTextChanged(this);
        }

        protected override void OnStyleChanged()
        {
            base.OnStyleChanged();
            scope.OnStyleChanged(this);
        }

        protected override void OnEnabledChanged()
        {
            base.OnEnabledChanged();
            scope.OnVisibilityChanged(this);
        }

        protected override void OnPriorityChanging()
        {
            base.OnPriorityChanging();
            scope.OnCollapsed(this);
        }

        protected override void OnPriorityChanged()
        {
            base.OnPriorityChanged();
            scope.CreateReference(this);
        }

        protected override void OnLinked()
        {
            base.OnLinked();
            scope.OnShown(this);
        }

        protected override void OnKeyRefined()
        {
            base.OnKeyRefined();
            scope.OnHidden(this);
        }

        protected override void OnKeyReleased()
        {
            base.OnKeyReleased();
            scope.OnFocused(this);
        }

        protected override void OnKeyCreated()
        {
            base.OnKeyCreated();
            scope.OnResized(this);
        }

        protected override void OnDirty()
        {
            base.OnDirty();
            scope.OnEnabled(this);
        }

        protected override void OnKeyFinished()
        {
            base.OnKeyFinished();
            scope.OnDisabled(this);
        }

        /// <summary>
        /// Key events pass the raw args to scope unchanged.
        /// </summary>
        protected override void OnValue(object args)
        {
            base.OnValue(args);
            scope.OnKeyDown(this, args);
        }

        protected override void RaiseValueCallback(object args)
        {
            base.RaiseValueCallback(args);
            scope.OnKeyUp(this, args);
        }

        protected override void OnValueChanging()
        {
            base.OnValueChanging();
            scope.OnDragged(this);
        }

        protected override void OnFrameChanging()
        {
            base.OnFrameChanging();
            scope.OnDragStarted(this);
        }

        protected override void OnFrameChanged()
        {
            base.OnFrameChanged();
            scope.OnDragEnded(this);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            scope.OnValueChanged(this);
        }

        protected override void OnClean()
        {
            base.OnClean();
            scope.OnSelected(this);
        }

        /// <summary>
        /// Here the other unit comes first in the call to scope and this node second. In the
        /// handlers further down this node comes first.
        /// </summary>
        protected override void OnInputAdded(DataUnit unit)
        {
            base.OnInputAdded(unit);
            scope.OnScrolled(unit, this);
        }

        protected override void OnInputRemoved(DataUnit unit)
        {
            base.OnInputRemoved(unit);
            scope.OnDragEntered(unit, this);
        }

        protected override void NotifyInput(DataUnit unit)
        {
            base.NotifyInput(unit);
            scope.OnScrolled(this, unit);
        }

        protected override void NotifyOutput(DataUnit unit)
        {
            base.NotifyOutput(unit);
            scope.OnDragEntered(this, unit);
        }

        protected override void OnOutputAdded(DataUnit unit)
        {
            base.OnOutputAdded(unit);
            scope.OnDragOver(this, unit);
        }

        protected override void OnOutputRemoved(DataUnit unit)
        {
            base.OnOutputRemoved(unit);
            scope.OnDragLeft(this, unit);
        }

        protected override void OnParentAdded(DataUnit unit)
        {
            base.OnParentAdded(unit);
            scope.OnDropped(this, unit);
        }

        protected override void OnParentRemoved(DataUnit unit)
        {
            base.OnParentRemoved(unit);
            scope.OnFocusGained(this, unit);
        }

        protected override void OnActivationAdded(DataUnit unit)
        {
            base.OnActivationAdded(unit);
            scope.OnFocusLost(this, unit);
        }

        protected override void OnActivationRemoved(DataUnit unit)
        {
            base.OnActivationRemoved(unit);
            scope.OnHovered(this, unit);
        }

        protected override void OnActivating()
        {
            base.OnActivating();
            scope.OnDeselected(this);
        }

        protected override void OnScheduled(IRunnable runnable)
        {
            base.OnScheduled(runnable);
            scope.CreatePartial(this, runnable);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            scope.OnUpdated(this);
        }

        protected override void MarkPersistent()
        {
            base.MarkPersistent();
            scope.OnMarkedPersistent(this);
        }

        /// <summary>
        /// Start tells scope before the base runs, so scope sees the node before it has started.
        /// </summary>
        public override void Start()
        {
            scope.OnStarting(this);
            base.Start();
        }

        /// <summary>
        /// Dispose tells scope first, while the node is still intact, and then runs the base
        /// disposal.
        /// </summary>
        public override void Dispose()
        {
            scope.OnDisposing(this);
            base.Dispose();
        }

        /// <summary>
        /// Initialized and disposed are reported after the base has raised them.
        /// </summary>
        protected override void RaiseInitialized()
        {
            base.RaiseInitialized();
            scope.OnInitialized(this);
        }

        protected override void RaiseDisposed()
        {
            base.RaiseDisposed();
            scope.OnDisposed(this);
        }

        /// <summary>
        /// Both refresh steps report after their base call, so scope sees the result of each base
        /// step.
        /// </summary>
        protected override void BeforeRefresh()
        {
            base.BeforeRefresh();
            scope.OnLayoutChanged(this);
        }

        protected override void AfterRefresh()
        {
            base.AfterRefresh();
            scope.OnReleased(this);
        }

        protected override void OnPrepare()
        {
            base.OnPrepare();
            scope.OnPointerMoved(this);
        }

        protected override void OnCommit()
        {
            base.OnCommit();
            scope.OnCommitted(this);
        }
    }
}
