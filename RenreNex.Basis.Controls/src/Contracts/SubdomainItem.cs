namespace Contracts
{
    /// <summary>
    /// An item of the subdomain registry: the subdomain it came from, or null for a subdomain
    /// still to be created. The name being edited is the registry's name of the item.
    /// </summary>
    public class SubdomainItem
    {
        private Model.Subdomain subdomain;

        public SubdomainItem(Model.Subdomain subdomain)
        {
            this.subdomain = subdomain;
        }

        public Model.Subdomain GetSubdomain()
        {
            return subdomain;
        }

        public void SetSubdomain(Model.Subdomain value)
        {
            subdomain = value;
        }
    }
}
