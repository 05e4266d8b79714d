using System;
using App.Axes;

namespace App.Overlays
{
    /// <summary>
    /// Represents a named object that raises notifications when its state or data changes.
    /// </summary>
    public abstract class EventfulNamedObject : ObservableNode
    {
        private event EventHandler stateChanged;
        private event EventHandler dataChanged;
        private bool subscribed;

        public EventfulNamedObject(string name) : base(name)
        {
        }

        /// <summary>
        /// Handlers are kept in a private event, so outside code subscribes only through these
        /// methods.
        /// </summary>
        public void AddStateChangedHandler(EventHandler handler)
        {
            stateChanged += handler;
        }

        public void RemoveStateChangedHandler(EventHandler handler)
        {
            stateChanged -= handler;
        }

        public void AddDataChangedHandler(EventHandler handler)
        {
            dataChanged += handler;
        }

        public void RemoveDataChangedHandler(EventHandler handler)
        {
            dataChanged -= handler;
        }

        protected virtual void OnStateChanged(EventArgs e)
        {
            stateChanged?.Invoke(this, e);
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            dataChanged?.Invoke(this, e);
        }

        /// <summary>
        /// After the base attach, the node subscribes to diagram changes.
        /// </summary>
        public override void OnAttached(EventArgs e)
        {
            base.OnAttached(e);
            if (!subscribed)
            {
                GetDiagram().GetChanged().AddHandler(OnDiagramChanged);
                subscribed = true;
            }
        }

        /// <summary>
        /// The node unsubscribes from diagram changes, and state is refreshed after the base
        /// detach so it reflects the detached node.
        /// </summary>
        public override void OnDetached(EventArgs e)
        {
            Unsubscribe();
            base.OnDetached(e);
            RefreshState();
        }

        /// <summary>
        /// Unsubscribing from diagram changes on disposal stops a disposed node from refreshing its
        /// state.
        /// </summary>
        protected override void OnDisposing(EventArgs e)
        {
            base.OnDisposing(e);
            Unsubscribe();
        }

        protected override void OnReset(EventArgs e)
        {
            base.OnReset(e);
            RefreshState();
        }

        /// <summary>
        /// The flag makes this safe to call more than once; the handler is removed only while it is
        /// marked as subscribed.
        /// </summary>
        private void Unsubscribe()
        {
            if (subscribed)
            {
                GetDiagram().GetChanged().RemoveHandler(OnDiagramChanged);
                subscribed = false;
            }
        }

        private void OnDiagramChanged(object sender, EventArgs e)
        {
            RefreshState();
        }
    }
}
