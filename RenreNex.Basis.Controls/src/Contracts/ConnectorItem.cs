namespace Contracts
{
    /// <summary>
    /// A connector of an element; it belongs to its owner from the start.
    /// </summary>
    public class ConnectorItem
    {
        private readonly ConnectorOwner owner;

        public ConnectorItem(ConnectorOwner owner)
        {
            this.owner = owner;
        }

        public ConnectorOwner GetOwner()
        {
            return owner;
        }
    }
}
