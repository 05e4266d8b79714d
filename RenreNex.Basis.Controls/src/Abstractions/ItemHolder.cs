/*
 * Abstract base whose subclasses supply an IAnimatable through GetItem; it holds no state.
 */
namespace Abstractions
{
    public abstract class ItemHolder
    {
        public abstract IAnimatable GetItem();

        protected ItemHolder()
        {
        }
    }
}
