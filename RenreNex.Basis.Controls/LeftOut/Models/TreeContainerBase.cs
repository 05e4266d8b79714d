/*
 * A tree item entry keeps the element it is bound to as its parent node when that element is a
 * BranchNodeBase. It drops the parent on unbinding and refuses to be added without one.
 */
using System;
using App.Trees;
using Data;
using Keys;
using Runtime;

namespace Models
{
    public abstract partial class TreeContainerBase : DataContainerBase
    {
        protected abstract partial class TreeItemScope : EntryNodeBase.EntryScope
        {
            protected partial class TreeItemScopeEntry : EntryNodeBase.EntryScope.Entry
            {
                public TreeItemScopeEntry(TreeContainerBase.TreeItemScope scope, ScopePath path)
                    : base(scope, path)
                {
                }

                protected override void OnUnbound()
                {
                    base.OnUnbound();
                    this.Node();
                    this.ReleaseParent();
                }

                protected override void OnBound()
                {
                    base.OnBound();
                    this.AcquireParent();
                    this.Element();
                }

                private void AcquireParent()
                {
                    // The first branch acquired stays until unbinding; a non-branch element leaves
                    // parentNode null through the as cast.
                    if (parentNode == null)
                    {
                        parentNode = base.Element() as BranchNodeBase;
                    }
                }

                private void ReleaseParent()
                {
                    if (parentNode != null)
                    {
                        parentNode = null;
                    }
                }

                protected override void OnAdded()
                {
                    base.OnAdded();
                    // Base OnAdded runs before this check, so binding to a BranchNodeBase must
                    // happen before the entry is added.
                    if (parentNode == null)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
    }
}
