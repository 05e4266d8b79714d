/*
 * Proxy node with a ChildPathNode owner and a BoundNode store.
 */
namespace App.Trees
{
    public class ProxyPathNode : ViewNodeBase
    {
        public ProxyPathNode(ChildPathNode owner, BoundNode store)
            : base(owner, store)
        {
        }
    }
}
