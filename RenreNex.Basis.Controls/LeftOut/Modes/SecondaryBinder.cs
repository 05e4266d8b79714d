/*
 * Wraps a GroupSource in a ModeBinder. The constructor passes the source straight to the base
 * class, and the class keeps no fields of its own.
 */
namespace Modes
{
    public class SecondaryBinder : global::SubDomains.ModeBinder
    {
        public SecondaryBinder(global::GroupSource source)
            : base(source)
        {
        }

        public void SubscribeItemEvent(global::Domains.ItemChangeEvent handler)
        {
        }

        public void UnsubscribeItemEvent(global::Domains.ItemChangeEvent handler)
        {
        }
    }
}
