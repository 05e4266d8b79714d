namespace Listening
{
    /// <summary>
    /// An item connected to the item that owns it.
    /// </summary>
    public class ConnectedItemBase
    {
        private object owner;

        /// <summary>
        /// Gets the item that owns this one, or null while it has none.
        /// </summary>
        public object GetOwner()
        {
            return owner;
        }

        public void SetOwner(object value)
        {
            owner = value;
        }
    }
}
