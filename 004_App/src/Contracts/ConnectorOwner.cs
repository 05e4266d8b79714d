using System.Collections.Generic;

namespace Contracts
{
    /// <summary>
    /// An element that owns connectors: each connector made for it is listed here.
    /// </summary>
    public class ConnectorOwner
    {
        private readonly List<ConnectorItem> connectors = new List<ConnectorItem>();

        /// <summary>
        /// Gets the connectors of the element, in the order they were made.
        /// </summary>
        public IList<ConnectorItem> GetConnectors()
        {
            return connectors.AsReadOnly();
        }

        internal void Attach(ConnectorItem connector)
        {
            connectors.Add(connector);
        }
    }
}
