namespace RenreNex.Domains {
    using System.Text;
    using RenreNex.Lang;
    
    
    /// <summary>
    /// Holds the subdomain being read. The error text is loaded once per type from the resources.
    /// </summary>
    public class SubdomainReader {
        
        private static readonly string invalidSubdomainIdMessage;
        
        protected readonly Model.Domain subdomain;
        
        static SubdomainReader() {
            // Looks up the resources named after this type. A missing "invalidSubdomainId" entry
            // leaves the message null.
            System.Resources.ResourceManager temp_manager = new System.Resources.ResourceManager(typeof(SubdomainReader));
            invalidSubdomainIdMessage = temp_manager.GetString("invalidSubdomainId");
        }
        
        public SubdomainReader(Model.Domain subdomain) {
            this.subdomain = subdomain;
        }
    }
}
