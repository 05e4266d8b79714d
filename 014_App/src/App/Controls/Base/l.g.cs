namespace App.Controls.Base;
/// <summary>Represents a node that becomes active once all of its parts are ready.</summary>
public abstract partial class CounterBase
{
    protected abstract partial class CounterState : SectionNaming.SectionNameBase
    {
        private void SetActive(bool active)
        {
            ((CounterBase)((global::Nodes.SessionBase.SessionEntry)this).GetOwner()).SetActive(active);
        }
        private void IncrementPost()
        {
            if (this.readyCount == this.count++)
            {
                this.SetActive(false);
            }
        }
        private void IncrementPre()
        {
            int ready = this.readyCount + 1;
            this.readyCount = ready;
            if (ready == this.count)
            {
                this.SetActive(true);
            }
        }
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
        private void DecrementPost()
        {
            if (this.readyCount-- == this.count)
            {
                this.SetActive(false);
            }
        }
    }
}
