/*
 * Creates each domain as a new SubDomainLogger around a new SubDomainContext, and both share the
 * factory's logSink.
 */
namespace SubDomains
{
    public partial class SubDomainFactory : global::Domains.SubDomainFactoryBase
    {
        public override global::Domains.DomainBase CreateDomain()
        {
            return new SubDomainLogger(new global::Contexts.SubDomainContext(context, source, logSink), logSink);
        }
    }
}
