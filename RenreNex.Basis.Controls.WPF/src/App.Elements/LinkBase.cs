using App.Arrows;

namespace App.Elements
{
    /// <summary>
    /// Represents a link.
    /// </summary>
    public abstract class LinkBase : BindingBase
    {
        public LinkBase(string name) : base(name)
        {
        }

        /// <summary>
        /// Create the model.
        /// </summary>
        protected override ElementState CreateModel()
        {
            // Every link gets its own LinkState.
            return new LinkState(this);
        }

        /// <summary>
        /// Represents the state of the link.
        /// </summary>
        protected class LinkState : GraphicElement.OffsetLayout
        {
            private readonly LinkBase owner;
            /// <summary>
            /// Identifier returned by StateId for link state.
            /// </summary>
            private static readonly int stateId = 20;

            public LinkState(LinkBase owner) : base(owner)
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
