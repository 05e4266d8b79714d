/*
 * Declares a context type that nests a private ItemBinder subclass with an empty constructor.
 */
namespace Contexts
{
    public class BindingBase : global::SubDomains.ContextBase
    {
        private class ItemBinderAdapter : global::ItemBinding.ItemBinder
        {
            public ItemBinderAdapter()
            {
            }
        }
    }
}
