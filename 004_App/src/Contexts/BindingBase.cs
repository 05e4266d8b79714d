namespace Contexts
{
    public class BindingBase : global::Domains2.ContextBase
    {
        /// <summary>
        /// ItemBinder subclass with nothing overridden, only a parameterless constructor.
        /// </summary>
        private class ItemBinderAdapter : global::ItemBinding.ItemBinder
        {
            public ItemBinderAdapter()
            {
            }
        }
    }
}
