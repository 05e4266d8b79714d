namespace App.Boundaries
{
    /// <summary>
    /// The base node that is always flagged.
    /// </summary>
    public abstract class FlagBase : LabeledNodeBase
    {
        public FlagBase(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Every subclass reports itself as flagged; this cannot be switched off per node.
        /// </summary>
        public override bool IsFlagged()
        {
            return true;
        }
    }
}
