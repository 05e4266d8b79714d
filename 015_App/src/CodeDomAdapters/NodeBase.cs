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
        protected override void OnPointerPressed()
        {
            base.OnPointerPressed();
            scope.OnPointerPressed(this);
        }

        protected override void OnPointerReleased()
        {
            base.OnPointerReleased();
            scope.OnPointerReleased(this);
        }

        protected override void OnBlurred()
        {
            base.OnBlurred();
            scope.OnBlurred(this);
        }

        protected override void OnTextChanged()
        {
            base.OnTextChanged();
            scope.OnTextChanged(this);
        }

        protected override void OnStyleChanged()
        {
            base.OnStyleChanged();
            scope.OnStyleChanged(this);
        }

        protected override void OnVisibilityChanged()
        {
            base.OnVisibilityChanged();
            scope.OnVisibilityChanged(this);
        }

        protected override void OnCollapsed()
        {
            base.OnCollapsed();
            scope.OnCollapsed(this);
        }

        protected override void CreateReference()
        {
            base.CreateReference();
            scope.CreateReference(this);
        }

        protected override void OnShown()
        {
            base.OnShown();
            scope.OnShown(this);
        }

        protected override void OnHidden()
        {
            base.OnHidden();
            scope.OnHidden(this);
        }

        protected override void OnFocused()
        {
            base.OnFocused();
            scope.OnFocused(this);
        }

        protected override void OnResized()
        {
            base.OnResized();
            scope.OnResized(this);
        }

        protected override void OnDirty()
        {
            base.OnDirty();
            scope.OnEnabled(this);
        }

        protected override void OnDisabled()
        {
            base.OnDisabled();
            scope.OnDisabled(this);
        }

        /// <summary>
        /// Key events pass the raw args to scope unchanged.
        /// </summary>
        protected override void OnKeyDown(object args)
        {
            base.OnKeyDown(args);
            scope.OnKeyDown(this, args);
        }

        protected override void OnKeyUp(object args)
        {
            base.OnKeyUp(args);
            scope.OnKeyUp(this, args);
        }

        protected override void OnDragged()
        {
            base.OnDragged();
            scope.OnDragged(this);
        }

        protected override void OnDragStarted()
        {
            base.OnDragStarted();
            scope.OnDragStarted(this);
        }

        protected override void OnDragEnded()
        {
            base.OnDragEnded();
            scope.OnDragEnded(this);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            scope.OnValueChanged(this);
        }

        protected override void OnSelected()
        {
            base.OnSelected();
            scope.OnSelected(this);
        }

        /// <summary>
        /// Here the other unit comes first in the call to scope and this node second. In the
        /// handlers further down this node comes first.
        /// </summary>
        protected override void OnScrolled(DataUnit unit)
        {
            base.OnScrolled(unit);
            scope.OnScrolled(unit, this);
        }

        protected override void OnDragEntered(DataUnit unit)
        {
            base.OnDragEntered(unit);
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

        protected override void OnDragOver(DataUnit unit)
        {
            base.OnDragOver(unit);
            scope.OnDragOver(this, unit);
        }

        protected override void OnDragLeft(DataUnit unit)
        {
            base.OnDragLeft(unit);
            scope.OnDragLeft(this, unit);
        }

        protected override void OnDropped(DataUnit unit)
        {
            base.OnDropped(unit);
            scope.OnDropped(this, unit);
        }

        protected override void OnFocusGained(DataUnit unit)
        {
            base.OnFocusGained(unit);
            scope.OnFocusGained(this, unit);
        }

        protected override void OnFocusLost(DataUnit unit)
        {
            base.OnFocusLost(unit);
            scope.OnFocusLost(this, unit);
        }

        protected override void OnHovered(DataUnit unit)
        {
            base.OnHovered(unit);
            scope.OnHovered(this, unit);
        }

        protected override void OnDeselected()
        {
            base.OnDeselected();
            scope.OnDeselected(this);
        }

        protected override void CreatePartial(IRunnable runnable)
        {
            base.CreatePartial(runnable);
            scope.CreatePartial(this, runnable);
        }

        protected override void OnUpdated()
        {
            base.OnUpdated();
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
