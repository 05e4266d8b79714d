using Model;

namespace Factories
{
    /// <summary>
    /// Makes the log records of the changes of a subdomain collection.
    /// </summary>
    public static class ChangeEntries
    {
        /// <summary>
        /// Makes the record of a change of a subdomain, such as its rename.
        /// </summary>
        public static ChangeRecord ChildChanged(SubdomainCollection collection, ChangeHistory logger, ChildChange change)
        {
            return new Arcs.LogMessage("Changing the subdomain " + change.GetName());
        }
    }
}
