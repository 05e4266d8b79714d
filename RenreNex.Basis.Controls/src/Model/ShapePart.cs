namespace Model
{
    /// <summary>
    /// The layer of an element that turns its changes into undoable records.
    /// </summary>
    public abstract class ShapePart
    {
        /// <summary>
        /// Gets the item the layer shows, or null when it shows none.
        /// </summary>
        public virtual object GetItem()
        {
            return null;
        }

        /// <summary>
        /// Gets the value the layer shows, or null when it shows none.
        /// </summary>
        public virtual object GetValue()
        {
            return null;
        }
    }
}
