using App.Axes;

namespace App.Overlays
{
    /// <summary>
    /// Represents a named object.
    /// </summary>
    public abstract class NamedObject : NodeWithLinkBase
    {
        /// <summary>
        /// The name is passed straight to the base node constructor.
        /// </summary>
        public NamedObject(string name) : base(name)
        {
        }
    }
}
