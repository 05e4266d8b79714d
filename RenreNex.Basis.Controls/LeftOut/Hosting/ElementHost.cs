namespace Hosting
{
    public partial class ElementHost
    {
        /// <summary>
        /// An element that belongs to its host.
        /// </summary>
        protected partial class HostedElement : RecordSinkBase
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            public HostedElement(ElementHost host)
            {
                // The host is stored so the element can reach its owner later.
                this.host = host;
            }
        }
    }
}
