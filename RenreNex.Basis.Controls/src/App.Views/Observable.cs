namespace App.Views
{
    /// <summary>
    /// The adapter through which a model node is shown.
    /// </summary>
    public abstract class Observable
    {
        /// <summary>
        /// Gets the level of the node in the shown tree.
        /// </summary>
        public abstract int Level { get; }
    }
}
