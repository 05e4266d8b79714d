namespace Modes
{
    public class SinkBinder : global::Domains2.ModeBinder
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
