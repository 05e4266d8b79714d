namespace App.Kinds
{
    /// <summary>
    /// An item of a chain of owned items, with a size of two whole numbers.
    /// </summary>
    public class SizedItemBase
    {
        private readonly object owner;
        private readonly int first;
        private readonly int second;

        public SizedItemBase(object owner, int first, int second)
        {
            this.owner = owner;
            this.first = first;
            this.second = second;
        }

        /// <summary>
        /// Gets the item that owns this one, or null for the first of the chain.
        /// </summary>
        public object GetOwner()
        {
            return owner;
        }

        public int GetFirst()
        {
            return first;
        }

        public int GetSecond()
        {
            return second;
        }
    }
}
