/*
 * Root of child path nodes. For a key, it builds a ChildPathNode from the matching element among
 * its items. When its content changes and leaves it with no children, and it is neither disposing
 * nor pinned, it takes itself off its host.
 */
#define TRACE
using System.Diagnostics;
using App.Core;
using Elements;
using Keys;
using Runtime;

namespace App.Trees
{
    public class RootNode : ChildrenNodeBase
    {
        public RootNode(NodeVisitor visitor, LeafTreeNode items)
            : base(visitor, items)
        {
        }

        protected override ElementKey CreateElementForKey(NodeKey key)
        {
            ElementKey parent = items.Elements().Find(key);
            Trace.Assert(parent != null, "parent != null");
            return new ChildPathNode(this, (TerminalTreeNode)parent);
        }

        protected override void OnContentChanged()
        {
            base.OnContentChanged();
            if (!this.IsDisposing() && !this.IsPinned() && Children().Count == 0)
            {
                host.Remove((TreeElement)this);
            }
        }
    }
}
