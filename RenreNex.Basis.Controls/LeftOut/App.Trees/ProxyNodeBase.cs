/*
 * Node that represents a branch inside a list node's store. It passes the branch as its element,
 * takes the store's binding instead of creating one, and remembers the branch's visitor. After the
 * base handling of each attach and detach phase, it reports that phase to the store under the
 * visitor.
 */
using App.Core;
using Runtime;

namespace App.Trees
{
    public abstract partial class ProxyNodeBase : NodeBase
    {
        protected ProxyNodeBase(BranchNodeBase owner, NodeListBase store)
            : base((ElementKey)owner, store)
        {
            this.owner = owner.Visitor();
            this.store = store;
        }

        public NodeVisitor Owner
        {
            get { return owner; }
        }

        public override ElementFactory Store
        {
            get { return store; }
        }

        public override INodeList Parent
        {
            get { return null; }
        }

        protected override void OnAttaching()
        {
            base.OnAttaching();
            store.NotifyAttaching(owner, this);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            store.NotifyAttached(owner, this);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            store.NotifyDetaching(owner, this);
        }

        protected override void OnDetached()
        {
            base.OnDetached();
            store.NotifyDetached(owner, this);
        }
    }
}
