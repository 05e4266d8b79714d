using Presentation;

namespace App.Axes
{
    /// <summary>
    /// Represents a base for text nodes.
    /// </summary>
    public abstract class TextNodeBase : DiagramNodeBase
    {
        /// <summary>
        /// Adds no behaviour; the name goes straight to the base.
        /// </summary>
        public TextNodeBase(string name) : base(name)
        {
        }
    }
}
