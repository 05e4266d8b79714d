using App.Arrows;
using Modeling;

namespace App.Kinds {
    /// <summary>
    /// Represents a shape element with its view.
    /// </summary>
    public abstract partial class ShapeElementBase : ShapeBase {

        /// <summary>
        /// Get the view of the element.
        /// </summary>
        public ShapeView GetView () {
            return view;
        }

        /// <summary>
        /// Create the view of the element.
        /// </summary>
        protected virtual ShapeView CreateView () {
            return new ShapeElementView(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeElementBase" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        protected ShapeElementBase (string key) : base(key) {
            // CreateView is virtual and is called from the base constructor, so overrides run
            // before derived-class fields are initialized.
            view = CreateView();
            hitTester = CreateHitTester();
        }

        /// <summary>
        /// While frozen, the connector skips view invalidation and label refresh on node events.
        /// </summary>
        protected bool IsFrozen () {
            return frozen;
        }

        protected void Freeze () {
            frozen = true;
        }

        protected void Unfreeze () {
            frozen = false;
        }

        /// <summary>
        /// Represents the view of the element.
        /// </summary>
        protected class ShapeElementView : ShapeView {

            public ShapeElementView (ShapeElementBase shape) : base(shape) {
            }
        }

        private ShapeView view;
        private ShapeElementHitTester hitTester;
        private bool frozen;
    }
}
