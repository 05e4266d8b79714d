/*
 * Mirrors every child attach and detach, for one child or a batch, onto the counters of the
 * element that owns each child's content. The -ing phase calls BeginAttach or BeginDetach and the
 * -ed phase calls EndAttach or EndDetach, each with the kind of this node's category. Base
 * handlers run before the counters are touched. Every child is cast to PathNodeBase. The nested
 * ChildScopeEntry resolves its source to an element and then selects that element's child under
 * this node's ChildKey.
 */
using System.Collections;
using App.Core;
using Keys;
using Runtime;

namespace App.Trees
{
    public abstract class ChildrenNodeBase : HostedNodeBase
    {
        protected ChildrenNodeBase(NodeVisitor visitor, ItemNodeBase items)
            : base(visitor, items)
        {
        }

        protected override void OnChildAttaching(ElementKey child)
        {
            base.OnChildAttaching(child);
            this.NotifyAttaching((PathNodeBase)child);
        }

        protected override void OnChildAttached(ElementKey child)
        {
            base.OnChildAttached(child);
            this.NotifyAttached((PathNodeBase)child);
        }

        protected override void OnChildDetaching(ElementKey child)
        {
            base.OnChildDetaching(child);
            this.NotifyDetaching((PathNodeBase)child);
        }

        protected override void OnChildDetached(ElementKey child)
        {
            base.OnChildDetached(child);
            this.NotifyDetached((PathNodeBase)child);
        }

        protected override void OnChildrenAttaching(ICollection children)
        {
            base.OnChildrenAttaching(children);
            // The foreach cast throws InvalidCastException at the first element that is not a
            // PathNodeBase, after the base handler has already run.
            foreach (PathNodeBase child in children)
            {
                this.NotifyAttaching(child);
            }
        }

        protected override void OnChildrenAttached(ICollection children)
        {
            base.OnChildrenAttached(children);
            foreach (PathNodeBase child in children)
            {
                this.NotifyAttached(child);
            }
        }

        protected override void OnChildrenDetaching(ICollection children)
        {
            base.OnChildrenDetaching(children);
            foreach (PathNodeBase child in children)
            {
                this.NotifyDetaching(child);
            }
        }

        protected override void OnChildrenDetached(ICollection children)
        {
            base.OnChildrenDetached(children);
            foreach (PathNodeBase child in children)
            {
                this.NotifyDetached(child);
            }
        }

        private void NotifyAttaching(PathNodeBase child)
        {
            child.Content().Owner().Counters().BeginAttach(category.Kind());
        }

        private void NotifyAttached(PathNodeBase child)
        {
            child.Content().Owner().Counters().EndAttach(category.Kind());
        }

        private void NotifyDetaching(PathNodeBase child)
        {
            child.Content().Owner().Counters().BeginDetach(category.Kind());
        }

        private void NotifyDetached(PathNodeBase child)
        {
            child.Content().Owner().Counters().EndDetach(category.Kind());
        }

        protected class ChildScope : App.Queries.SharedNodeBase.SharedSegment
        {
            protected class ChildScopeEntry : Models.ContextNode.ContextSegment.ContextSegmentEntry
            {
                public ChildScopeEntry(ChildrenNodeBase.ChildScope scope, ScopePath path)
                    : base(scope, path)
                {
                }

                protected override void OnRefresh()
                {
                    base.OnRefresh();
                    // Resolve maps the entry's source to an element. A null result clears this
                    // entry's element and skips the child lookup.
                    ElementKey element = EntryNodeBase.EntryScope.Entry.Resolve(base.Source());
                    if (element == null)
                    {
                        base.SetElement(null);
                        return;
                    }
                    // The child is looked up on the resolved element's type, under the key of the
                    // ChildrenNodeBase this entry belongs to.
                    ElementKey child = element.Type.Find(((ChildrenNodeBase)this.Node()).ChildKey());
                    this.SetElement(child);
                }
            }
        }
    }
}
