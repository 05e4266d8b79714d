using System;

namespace Contracts
{
    /// <summary>
    /// The data of the insertion or removal of a subdomain: its index and the subdomain.
    /// </summary>
    public class SubdomainChange : EventArgs
    {
        private readonly int index;
        private readonly Model.Subdomain subdomain;

        public SubdomainChange(int index, Model.Subdomain subdomain)
        {
            this.index = index;
            this.subdomain = subdomain;
        }

        public int GetIndex()
        {
            return index;
        }

        public Model.Subdomain GetSubdomain()
        {
            return subdomain;
        }
    }
}
