/*
 * Proxy node narrowed to a path-node owner and a content-node store.
 */
namespace App.Trees
{
    public abstract class ViewNodeBase : ProxyNodeBase
    {
        protected ViewNodeBase(PathNodeBase owner, ContentNodeBase store)
            : base(owner, store)
        {
        }
    }
}
