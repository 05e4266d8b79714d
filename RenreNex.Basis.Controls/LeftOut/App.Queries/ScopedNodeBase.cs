/*
 * Items in a scoped segment cache the node that owns their segment. On every refresh they report
 * that node available exactly when the item's value is non-null.
 */
using Data;
using Runtime;

namespace App.Queries
{
    public abstract partial class ScopedNodeBase : CountedNodeBase
    {
        protected abstract partial class ScopedSegment : CountedNodeBase.CountedSegment
        {
            protected abstract partial class ScopedSegmentItem : DataCollectionBase.CollectionSegment.CollectionItem
            {
                protected ScopedSegmentItem(ScopedNodeBase.ScopedSegment segment)
                    : base(segment)
                {
                    scope = (ScopedNodeBase)((SegmentedNodeBase.Segment)segment).Owner();
                }

                protected override void OnRefresh()
                {
                    // Base refresh runs first, so Value() reflects the refreshed state.
                    base.OnRefresh();
                    scope.SetAvailable(base.Value() != null);
                }
            }
        }
    }
}
