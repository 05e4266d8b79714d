namespace Nodes;

/// <summary>
/// Represents a base class for all reference nodes.
/// </summary>
public abstract class ReferenceNodeBase : App.Elements.CompositeNode
{
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="nickname">The reference nickname being initialized.</param>
    public ReferenceNodeBase(string nickname) : base(nickname)
    {
    }

    /// <inheritdoc/>
    protected override App.Arrows.X CreateLayoutProvider()
    {
        // Every reference node gets the same fixed-size offset layout.
        return new ReferenceLayoutProvider(this);
    }

    /// <summary>
    /// Represents a layout provider for the reference node.
    /// </summary>
    protected class ReferenceLayoutProvider : App.Arrows.GraphicElement.OffsetLayout
    {
        /// <summary>
        /// This size is used for every reference node and does not depend on the node's content.
        /// </summary>
        private static readonly int defaultSize = 20;

        private readonly ReferenceNodeBase node;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="node">The wrapped node.</param>
        public ReferenceLayoutProvider(ReferenceNodeBase node) : base(node)
        {
            // memorize the argument
            this.node = node;
        }

        /// <summary>
        /// Gets the default size.
        /// </summary>
        public override int GetSize() => defaultSize;
    }
}
