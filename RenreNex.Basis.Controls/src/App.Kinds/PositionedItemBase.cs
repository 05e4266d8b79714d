namespace App.Kinds
{
    /// <summary>
    /// An item of a chain of owned items, at a position of its owner.
    /// </summary>
    public class PositionedItemBase
    {
        private readonly object owner;
        private readonly int position;

        public PositionedItemBase(object owner, int position)
        {
            this.owner = owner;
            this.position = position;
        }

        /// <summary>
        /// Gets the item that owns this one.
        /// </summary>
        public object GetOwner()
        {
            return owner;
        }

        public int GetPosition()
        {
            return position;
        }
    }
}
