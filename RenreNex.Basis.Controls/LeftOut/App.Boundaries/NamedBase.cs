namespace App.Boundaries
{
    /// <summary>
    /// Represents a named node.
    /// </summary>
    public abstract class NamedBase : ShapeNode
    {
        /// <summary>
        /// The name is passed straight to ShapeNode.
        /// </summary>
        public NamedBase(string name) : base(name)
        {
        }
    }
}
