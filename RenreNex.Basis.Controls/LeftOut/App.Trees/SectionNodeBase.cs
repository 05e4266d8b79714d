/*
 * Section node whose scope keeps an open flag set by its segment items and offers a one-item
 * enumerator. Segment items label themselves "(var)" and render their target's path through
 * ScopePath.Format.
 */
using System.Collections;
using App.Queries;
using Elements;
using Keys;

namespace App.Trees
{
    public abstract partial class SectionNodeBase : KeyedNodeBase
    {
        protected SectionNodeBase(TreeElement element, NodeKey key)
            : base(element, key)
        {
        }

        protected partial class SectionScope : ScopedNodeBase.ScopedSegment
        {
            protected partial class SectionSegment : ScopedNodeBase.ScopedSegment.ScopedSegmentItem
            {
                public SectionSegment(SectionNodeBase.SectionScope scope)
                    : base(scope)
                {
                    owner = scope;
                }

                public override string Label
                {
                    get { return "(var)"; }
                }

                public override string Text()
                {
                    return ScopePath.Format(this.Target().Path);
                }

                public override void Open()
                {
                    // The flag is set before base Open runs, so code reached from it already sees
                    // the scope as open.
                    owner.isOpen = true;
                    base.Open();
                }

                public override void Close()
                {
                    owner.isOpen = false;
                    base.Close();
                }
            }

            protected partial class SectionEnumerator : IEnumerator
            {
                public void Reset()
                {
                    moved = false;
                }

                public bool MoveNext()
                {
                    // Yields item once: the first MoveNext returns true, and later calls return
                    // false until Reset.
                    if (!moved)
                    {
                        return moved = true;
                    }
                    return false;
                }

                public object Current
                {
                    // Returns item whether or not MoveNext has been called.
                    get { return item; }
                }
            }
        }
    }
}
