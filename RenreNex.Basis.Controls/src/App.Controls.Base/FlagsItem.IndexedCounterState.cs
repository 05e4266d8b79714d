namespace App.Controls.Base;
/// <summary>Represents a node that tracks readiness in total and per direction.</summary>
public abstract partial class FlagsItem
{
    protected abstract partial class IndexedCounterState : RelationOwner.LabelState
    {
        // Parts in total and ready, and the same per direction slot (ToExtendedIndex gives 0 to 3).
        private int count;
        private int readyCount;
        private readonly int[] indexedCounts = new int[4];
        private readonly int[] indexedReadyCounts = new int[4];

        private void SetActive(bool active)
        {
            ((FlagsItem)this.GetOwner()).SetFlagAll(active);
        }
        private void SetIndexedActive(App.TreeNodes.Direction direction, int index, bool active)
        {
            ((FlagsItem)this.GetOwner()).SetFlagA(direction, index, active);
        }
        private void ClearIndexedActive(App.TreeNodes.Direction direction, int index, bool active)
        {
            ((FlagsItem)this.GetOwner()).SetFlagB(direction, index, active);
        }
        /// <summary>
        /// Adding a part: count is compared before it grows, so if every part was ready (for
        /// example 3 of 3), the node becomes 3 of 4 and SetFlagAll(false) runs.
        /// </summary>
        private void IncrementPost()
        {
            if (this.readyCount == this.count++)
            {
                this.SetActive(false);
            }
        }
        /// <summary>
        /// Marking one part ready: SetFlagAll(true) runs only when ready reaches count exactly, for
        /// example 2 of 3 becoming 3 of 3.
        /// </summary>
        private void IncrementPre()
        {
            int ready = this.readyCount + 1;
            this.readyCount = ready;
            if (ready == this.count)
            {
                this.SetActive(true);
            }
        }
        /// <summary>
        /// Removing a part that was not ready: if the rest are all ready, SetFlagAll(true) runs,
        /// for example 2 of 3 becoming 2 of 2.
        /// </summary>
        private void DecrementPre()
        {
            int ready = this.readyCount;
            int total = this.count - 1;
            this.count = total;
            if (ready == total)
            {
                this.SetActive(true);
            }
        }
        /// <summary>
        /// Removing a ready part: readyCount is compared before it drops, so 3 of 3 becoming 2 of 3
        /// calls SetFlagAll(false).
        /// </summary>
        private void DecrementPost()
        {
            if (this.readyCount-- == this.count)
            {
                this.SetActive(false);
            }
        }
        /// <summary>
        /// The index must be 0 to 3, or the arrays throw. The first part in an empty slot sets
        /// SetFlagB first. The 0 == 0 check then also calls SetFlagA(false).
        /// </summary>
        private void AcquireIndexed(App.TreeNodes.Direction direction, int index)
        {
            if (this.indexedCounts[index] == 0)
            {
                this.ClearIndexedActive(direction, index, true);
            }
            if (this.indexedReadyCounts[index] == this.indexedCounts[index]++)
            {
                this.SetIndexedActive(direction, index, false);
            }
        }
        private void IncrementIndexed(App.TreeNodes.Direction direction, int index)
        {
            ref int ready = ref this.indexedReadyCounts[index];
            int value = ready + 1;
            ready = value;
            if (value == this.indexedCounts[index])
            {
                this.SetIndexedActive(direction, index, true);
            }
        }
        /// <summary>
        /// When the last part leaves, ready and total are both 0, so SetFlagA(true) runs before
        /// SetFlagB(false) clears the slot.
        /// </summary>
        private void ReleaseIndexed(App.TreeNodes.Direction direction, int index)
        {
            int ready = this.indexedReadyCounts[index];
            ref int total = ref this.indexedCounts[index];
            int value = total - 1;
            total = value;
            if (ready == value)
            {
                this.SetIndexedActive(direction, index, true);
            }
            if (this.indexedCounts[index] == 0)
            {
                this.ClearIndexedActive(direction, index, false);
            }
        }
        private void DecrementIndexed(App.TreeNodes.Direction direction, int index)
        {
            if (this.indexedReadyCounts[index]-- == this.indexedCounts[index])
            {
                this.SetIndexedActive(direction, index, false);
            }
        }
        private void AcquireItem(App.TreeNodes.Direction direction)
        {
            this.AcquireIndexed(direction, App.Rules.NameRegistry.ToExtendedIndex(direction));
        }
        private void IncrementItem(App.TreeNodes.Direction direction)
        {
            this.IncrementIndexed(direction, App.Rules.NameRegistry.ToExtendedIndex(direction));
        }
        private void ReleaseItem(App.TreeNodes.Direction direction)
        {
            this.ReleaseIndexed(direction, App.Rules.NameRegistry.ToExtendedIndex(direction));
        }
        private void DecrementItem(App.TreeNodes.Direction direction)
        {
            this.DecrementIndexed(direction, App.Rules.NameRegistry.ToExtendedIndex(direction));
        }
    }
}
