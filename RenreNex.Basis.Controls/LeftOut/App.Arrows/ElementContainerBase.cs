using System;

using App.Boundaries;

namespace App.Arrows {

    /// <summary>
    /// Represents an element that belongs to a diagram.
    /// </summary>
    public abstract partial class ElementContainerBase : ElementBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementContainerBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public ElementContainerBase (string key) : base(key) {
        }

        /// <summary>
        /// Get the diagram.
        /// </summary>
        public DiagramSurface GetDiagram () {
            return diagram;
        }

        /// <summary>
        /// It is raised when the element has changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// It is raised when the element has been updated.
        /// </summary>
        public event EventHandler Updated;

        protected virtual void OnChanged (EventArgs e) {
            if (Changed != null) {
                Changed(this, e);
            }
        }

        protected virtual void OnUpdated (EventArgs e) {
            if (Updated != null) {
                Updated(this, e);
            }
        }

        public override void OnInitialized (EventArgs e) {
            // The layout is refreshed before the base initialization runs, and only when attached
            // and ready.
            if (IsAttached() && IsReady()) {
                RefreshLayout();
            }
            base.OnInitialized(e);
        }
    }
}
