namespace Factories
{
    /// <summary>
    /// One entry of a change history: a change that can be undone and redone, that can take in
    /// the entry recorded right after it, and that can be dropped when it changes nothing.
    /// </summary>
    public abstract class ChangeRecord : System.IDisposable
    {
        /// <summary>
        /// Releases what the record holds once it leaves the history or is never kept.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Restores the state from before the change.
        /// </summary>
        public virtual void Undo()
        {
        }

        /// <summary>
        /// Applies the change again.
        /// </summary>
        public virtual void Redo()
        {
        }

        /// <summary>
        /// Tells whether the specified later record can be merged into this one.
        /// </summary>
        public virtual bool CanMerge(ChangeRecord record)
        {
            return false;
        }

        /// <summary>
        /// Merges the specified later record into this one.
        /// </summary>
        public virtual void Merge(ChangeRecord record)
        {
        }

        /// <summary>
        /// Tells whether undoing or redoing the record would change nothing.
        /// </summary>
        public virtual bool IsEmpty()
        {
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the record opens a group of records.
        /// </summary>
        public virtual bool IsStart
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the record closes a group of records.
        /// </summary>
        public virtual bool IsMarked
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the group opened by the record has been completed.
        /// </summary>
        public virtual bool IsFinished
        {
            get { return true; }
        }

        /// <summary>
        /// Called when the group opened by the record is undone.
        /// </summary>
        public virtual void Finish()
        {
        }

        /// <summary>
        /// Called when the group closed by the record is redone.
        /// </summary>
        public virtual void Close()
        {
        }

        /// <summary>
        /// Tells whether the record pairs with the specified one as the two ends of a group.
        /// </summary>
        public virtual bool Matches(ChangeRecord record)
        {
            return false;
        }

        /// <summary>
        /// Completes the group opened by the record with the specified closing record.
        /// </summary>
        public virtual void CompleteWith(ChangeRecord record)
        {
        }
    }
}
