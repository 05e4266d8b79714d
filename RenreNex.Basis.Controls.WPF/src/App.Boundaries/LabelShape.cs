using App.Arrows;

namespace App.Boundaries
{
    /// <summary>
    /// Represents a label shape.
    /// </summary>
    public abstract class LabelShape : LabelShapeBase
    {
        public LabelShape(string name) : base(name)
        {
        }

        /// <summary>
        /// Create the model.
        /// </summary>
        protected override ElementState CreateModel()
        {
            // Every label gets its own LabelState.
            return new LabelState(this);
        }

        /// <summary>
        /// Whether the shape is locked.
        /// </summary>
        protected override bool IsLocked => false;

        /// <summary>
        /// Represents the state of the label shape.
        /// </summary>
        protected class LabelState : GraphicElement.OffsetLayout
        {
            private readonly LabelShape owner;
            /// <summary>
            /// Identifier returned by StateId for label state.
            /// </summary>
            private static readonly int stateId = 19;

            public LabelState(LabelShape owner) : base(owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Get the state identifier.
            /// </summary>
            public override int StateId => stateId;
        }
    }
}
