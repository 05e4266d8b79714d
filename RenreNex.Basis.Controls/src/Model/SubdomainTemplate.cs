namespace Model
{
    /// <summary>
    /// Makes the subdomains of a project, each over a content node of its own.
    /// </summary>
    public class SubdomainTemplate : Template
    {
        private const string defaultName = "Subdomain";

        public override Domain Create()
        {
            return new Subdomain(new Content());
        }

        /// <summary>
        /// The content node of a subdomain.
        /// </summary>
        private class Content : App.Views.ViewHost
        {
            public Content()
                : base(defaultName)
            {
            }
        }
    }
}
