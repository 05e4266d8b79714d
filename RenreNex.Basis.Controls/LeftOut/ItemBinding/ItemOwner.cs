/*
 * Declares an owner type whose nested HostBase adapter keeps the ItemOwner it was created for.
 */
namespace ItemBinding
{
    public class ItemOwner
    {
        protected class OwnerAdapter : global::b.HostBase
        {
            private readonly ItemOwner owner;

            public OwnerAdapter(ItemOwner owner)
            {
                this.owner = owner;
            }
        }
    }
}
