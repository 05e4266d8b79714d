namespace App.Boundaries
{
    /// <summary>
    /// Represents a text node.
    /// </summary>
    public abstract class TextBase : ShapeNode
    {
        /// <summary>
        /// The name is passed straight to ShapeNode.
        /// </summary>
        public TextBase(string name) : base(name)
        {
        }
    }
}
