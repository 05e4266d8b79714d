/*
 * Path node under a RootNode whose view is a proxy for its section's BoundNode. Once it is neither
 * attached nor pending, it removes itself from the root. If that leaves the root empty, and the
 * root is neither disposing nor pinned, it also takes the root off its host.
 */
#define TRACE
using System.Diagnostics;
using App.Core;

namespace App.Trees
{
    public class ChildPathNode : PathNodeBase
    {
        public ChildPathNode(RootNode parent, TerminalTreeNode section)
            : base(parent, section)
        {
        }

        protected override ElementFactory CreateView()
        {
            ElementFactory view = section.View();
            Trace.Assert(view != null, "parent != null");
            // The cast requires the section's view to be a BoundNode and throws
            // InvalidCastException otherwise.
            return new ProxyPathNode(this, (BoundNode)view);
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            if (!this.IsAttached() && !IsPending())
            {
                parent.RemoveChild((ElementKey)this);
                if (!parent.IsDisposing() && !parent.IsPinned() && parent.Children().Count == 0)
                {
                    parent.Host().Remove(parent);
                }
            }
        }
    }
}
