/*
 * Tracks, for each segment, how many items exist and how many are ready. It tells the owning
 * CountedNodeBase when the segment becomes available, meaning every item is ready, or stops being
 * available. The same bookkeeping runs per element kind in the readyCounts and totalCounts arrays,
 * and each kind also reports whether it has any items at all. The kind-only overloads find the
 * array slot through KindTable.IndexOf and pass it to the indexed overloads. The counters only
 * stay meaningful if every AddItem is matched by a RemoveItem and every MarkReady by a
 * MarkNotReady.
 */
using App.Core;
using Models;
using Runtime;

namespace App.Queries
{
    public abstract partial class CountedNodeBase : IndexedNodeBase
    {
        protected abstract partial class CountedSegment : IndexedNodeBase.IndexedSegment
        {
            private void NotifyAvailable(bool available)
            {
                ((CountedNodeBase)((SegmentedNodeBase.Segment)this).Owner()).SetAvailable(available);
            }

            private void NotifyKindAvailable(ElementKind kind, int index, bool available)
            {
                ((CountedNodeBase)((SegmentedNodeBase.Segment)this).Owner()).SetKindAvailable(kind, index, available);
            }

            private void NotifyKindPresent(ElementKind kind, int index, bool present)
            {
                ((CountedNodeBase)((SegmentedNodeBase.Segment)this).Owner()).SetKindPresent(kind, index, present);
            }

            private void AddItem()
            {
                // The comparison happens before the increment. With 2 ready of 2 the segment was
                // available, so adding a third item reports it unavailable. If an item was already
                // not ready, nothing is reported.
                if (readyCount == totalCount++)
                {
                    this.NotifyAvailable(false);
                }
            }

            private void MarkReady()
            {
                if (++readyCount == totalCount)
                {
                    this.NotifyAvailable(true);
                }
            }

            private void RemoveItem()
            {
                // The comparison happens after the decrement. With 2 ready of 3, removing the one
                // unready item leaves 2 of 2 and reports the segment available again.
                if (readyCount == --totalCount)
                {
                    this.NotifyAvailable(true);
                }
            }

            private void MarkNotReady()
            {
                // The comparison happens before the decrement, so only the step from all ready to
                // one not ready is reported.
                if (readyCount-- == totalCount)
                {
                    this.NotifyAvailable(false);
                }
            }

            private void AddItem(ElementKind kind, int index)
            {
                // A kind becomes present with its first item, and the presence notice goes out
                // before the availability notice.
                if (totalCounts[index] == 0)
                {
                    this.NotifyKindPresent(kind, index, true);
                }
                // An empty kind has 0 ready of 0, so its first item also reports the kind
                // unavailable.
                if (readyCounts[index] == totalCounts[index]++)
                {
                    this.NotifyKindAvailable(kind, index, false);
                }
            }

            private void MarkReady(ElementKind kind, int index)
            {
                if (++readyCounts[index] == totalCounts[index])
                {
                    this.NotifyKindAvailable(kind, index, true);
                }
            }

            private void RemoveItem(ElementKind kind, int index)
            {
                // Availability is reported before presence. Removing the only item of a kind with
                // 0 ready turns 0 of 1 into 0 of 0, which reports the kind available and then not
                // present.
                if (readyCounts[index] == --totalCounts[index])
                {
                    this.NotifyKindAvailable(kind, index, true);
                }
                if (totalCounts[index] == 0)
                {
                    this.NotifyKindPresent(kind, index, false);
                }
            }

            private void MarkNotReady(ElementKind kind, int index)
            {
                if (readyCounts[index]-- == totalCounts[index])
                {
                    this.NotifyKindAvailable(kind, index, false);
                }
            }

            private void AddItem(ElementKind kind)
            {
                this.AddItem(kind, KindTable.IndexOf(kind));
            }

            private void MarkReady(ElementKind kind)
            {
                this.MarkReady(kind, KindTable.IndexOf(kind));
            }

            private void RemoveItem(ElementKind kind)
            {
                this.RemoveItem(kind, KindTable.IndexOf(kind));
            }

            private void MarkNotReady(ElementKind kind)
            {
                this.MarkNotReady(kind, KindTable.IndexOf(kind));
            }
        }
    }
}
