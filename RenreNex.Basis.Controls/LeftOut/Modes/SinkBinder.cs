/*
 * Wraps a ContextSource in a ModeBinder. The constructor passes the source straight to the base
 * class, and the class keeps no fields of its own.
 */
namespace Modes
{
    public class SinkBinder : global::SubDomains.ModeBinder
    {
        public SinkBinder(global::ContextSource source)
            : base(source)
        {
        }

        public void SubscribeTextChange(global::Domains.TextChangeArgs handler)
        {
        }

        public void UnsubscribeTextChange(global::Domains.TextChangeArgs handler)
        {
        }
    }
}
