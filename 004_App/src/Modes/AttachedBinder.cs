namespace Modes
{
    public class AttachedBinder : global::Domains2.ModeBinder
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
