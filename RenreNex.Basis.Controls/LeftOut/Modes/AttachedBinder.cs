/*
 * Wraps an ItemSource in a ModeBinder. The constructor passes the source straight to the base
 * class and adds no fields of its own.
 */
namespace Modes
{
    public class AttachedBinder : global::SubDomains.ModeBinder
    {
        public AttachedBinder(global::ItemSource source)
            : base(source)
        {
        }

        public void SubscribeTable(global::Domains.ItemTable handler)
        {
        }

        public void UnsubscribeTable(global::Domains.ItemTable handler)
        {
        }
    }
}
