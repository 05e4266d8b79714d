/*
 * Keeps a ready count and a total count for a shared segment, with no per-kind counts. It notifies
 * the owning SharedNodeBase only when the segment crosses between all items ready and not all
 * items ready, in the same way as the counted segment.
 */
namespace App.Queries
{
    public abstract partial class SharedNodeBase : ReferenceNodeBase
    {
        protected abstract partial class SharedSegment : ReferenceNodeBase.ReferenceSegment
        {
            private void NotifyAvailable(bool available)
            {
                ((SharedNodeBase)this.Owner()).SetAvailable(available);
            }

            private void AddItem()
            {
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
                // The comparison happens after the decrement: 1 ready of 2 becomes 1 of 1, and the
                // segment is reported available.
                if (readyCount == --totalCount)
                {
                    this.NotifyAvailable(true);
                }
            }

            private void MarkNotReady()
            {
                if (readyCount-- == totalCount)
                {
                    this.NotifyAvailable(false);
                }
            }
        }
    }
}
