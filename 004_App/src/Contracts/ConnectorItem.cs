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
            owner.Attach(this);
        }

        public ConnectorOwner GetOwner()
        {
            return owner;
        }
    }
}
