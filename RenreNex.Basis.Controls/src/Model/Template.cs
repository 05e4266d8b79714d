namespace Model
{
    /// <summary>
    /// Creates the domains of a collection; a subdomain collection keeps it as its parent.
    /// </summary>
    public abstract class Template
    {
        /// <summary>
        /// Creates a new domain.
        /// </summary>
        public abstract Domain Create();
    }
}
