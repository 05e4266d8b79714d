using App.Arrows;

namespace App.Boundaries
{
    /// <summary>
    /// Represents a status node.
    /// </summary>
    public abstract class StatusBase : StatusShapeBase
    {
        public StatusBase(string name) : base(name)
        {
        }

        /// <summary>
        /// Create the model.
        /// </summary>
        protected override ElementState CreateModel()
        {
            // Every status node gets its own StatusState.
            return new StatusState(this);
        }

        /// <summary>
        /// Whether the element can be stretched.
        /// </summary>
        protected override bool AllowsStretch => false;

        /// <summary>
        /// Represents the state of the status node.
        /// </summary>
        protected class StatusState : ArrowShapeBase.ArrowShapeView
        {
            private readonly StatusBase owner;
            /// <summary>
            /// Identifier returned by StateId for status node state.
            /// </summary>
            private static readonly int stateId = 5;

            public StatusState(StatusBase owner) : base(owner)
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
