namespace App.Overlays
{
    /// <summary>
    /// Defines the base of a named element.
    /// </summary>
    public abstract class NamedElementBase : global::App.Axes.ElementBase
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="pa">The type name.</param>
        public NamedElementBase(string pa)
            : base(pa)
        {
        }
    }
}
