namespace App.Controls.Base;
/// <summary>Represents a node that becomes active once all of its parts are ready.</summary>
public abstract partial class CounterBase
{
    protected abstract partial class CounterState : SectionNaming.SectionNameBase
    {
        // How many parts there are, and how many of them are ready.
        private int count;
        private int readyCount;

        /// <summary>A part comes in not yet ready.</summary>
        internal void AddPart()
        {
            this.IncrementPost();
        }
        /// <summary>A part that is not ready leaves.</summary>
        internal void RemovePart()
        {
            this.DecrementPre();
        }
        /// <summary>A part becomes ready.</summary>
        internal void OpenPart()
        {
            this.IncrementPre();
        }
        /// <summary>A ready part stops being ready.</summary>
        internal void ClosePart()
        {
            this.DecrementPost();
        }
        private void SetActive(bool active)
        {
            ((CounterBase)this.GetHost()).SetIsLoaded(active);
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
