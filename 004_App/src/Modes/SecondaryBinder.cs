namespace Modes
{
    public class SecondaryBinder : global::Domains2.ModeBinder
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
