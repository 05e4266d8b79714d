using System;

using App.Arrows;
using App.Kinds;
using Connections;

namespace App.Containers {

    /// <summary>
    /// Represents an element that can be connected.
    /// </summary>
    public abstract class ConnectableElementBase : ShapeElementBase, IConnectable {

        protected override ShapeView CreateView () {
            return new ConnectableElementView(this);
        }

        /// <summary>
        /// It is raised when the element has been enabled.
        /// </summary>
        public event EventHandler Selected;

        /// <summary>
        /// It is raised when the element has been disabled.
        /// </summary>
        public event EventHandler Deselected;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectableElementBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        protected ConnectableElementBase (string key) : base(key) {
        }

        protected bool IsEnabled () {
            return enabled;
        }

        protected virtual void OnEnabled (EventArgs e) {
            if (Selected != null) {
                Selected(this, e);
            }
        }

        protected virtual void OnDisabled (EventArgs e) {
            if (Deselected != null) {
                Deselected(this, e);
            }
        }

        /// <summary>
        /// Enabling sets the flag before raising Selected, so handlers see the element as enabled;
        /// the method then always returns true.
        /// </summary>
        bool IConnectable.Enable (ConnectionContext context) {
            enabled = true;
            OnEnabled(EventArgs.Empty);
            return enabled;
        }

        void IConnectable.Disable (ConnectionContext context) {
            enabled = false;
            OnDisabled(EventArgs.Empty);
        }

        ConnectionInfo IConnectable.Info {
            get {
                return GetConnectionInfo();
            }
        }

        /// <summary>
        /// Represents the view of the element.
        /// </summary>
        protected class ConnectableElementView : ShapeElementBase.ShapeElementView, IConnectableView {

            public ConnectableElementView (ConnectableElementBase element) : base(element) {
                this.element = element;
            }

            public IConnectable GetElement () {
                return element;
            }

            private ConnectableElementBase element;
        }

        /// <summary>
        /// Tests whether the element can be selected.
        /// </summary>
        protected class ConnectableElementHitTester : ShapeElementBase.ShapeElementHitTester {

            public ConnectableElementHitTester (ConnectableElementBase element) : base(element) {
                this.element = element;
            }

            /// <summary>
            /// Only enabled elements can be selected by hit testing.
            /// </summary>
            public override bool IsSelectable () {
                return element.IsEnabled();
            }

            private ConnectableElementBase element;
        }

        /// <summary>
        /// Indicates whether the element is enabled.
        /// </summary>
        private bool enabled;
    }
}
