using Factories;
using Model;

namespace App.Layout
{
    /// <summary>
    /// Records the changes of a described item.
    /// </summary>
    public class DescriptionLayer: LayerBase
    {
        /// <summary>
        /// Creates a new recorder.
        /// </summary>
        /// <param name="layer">The item that should be recorded.</param>
        public DescriptionLayer(DescribedItem layer): base(layer)
        {            
        }

        /// <summary>
        /// Records the item member changing event.
        /// </summary>
        /// <param name="member">The item member that is changed.</param>
        public void OnChanging(Item member)
        {
            // This follows the same rule as the curve recorder: nothing is recorded while no one
            // listens or while an entry is replaying a value.
            if (base.HasListeners() && !suppressed)
            {
                switch (member)
                {
                    // Description is the only member handled here; any other Item value throws.
                    case Item.Description:
                        DispatchChange(
                            new DescriptionChange(
                                HasListeners().GetDescription(), this));
                        break;
                    default:
                        throw new System.ArgumentException(
                            "Invalid descriptive layer member: " + member.ToString());
                }
            }
        }

        /// <summary>
        /// Records the item member changed event.
        /// </summary>
        /// <param name="member">The item member that is changed.</param>
        public void OnChanged(Item member)
        {
            if (base.HasListeners() && !suppressed)
            {
                switch (member)
                {
                    case Item.Description:
                        // This after-entry carries the new text and is merged into the pending
                        // before-entry.
                        DispatchChange(
                            new DescriptionChange(
                                this, HasListeners().GetDescription()));
                        break;
                    default:
                        throw new System.ArgumentException(
                            "Invalid descriptive layer member: " + member.ToString());
                }
            }
        }

        /// <summary>
        /// Pulls the item out of the recorder.
        /// </summary>
        /// <returns></returns>
        protected new DescribedItem HasListeners()
        {
            // The cast holds because the constructor only accepts a DescribedItem.
            return (DescribedItem)element;
        }

        #region Journal Entries

        /// <summary>
        /// Represents a journal entry for the description text.
        /// </summary>
        protected class DescriptionChange: UndoableCommand
        {
            private DescriptionLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;
            private string undoValue;
            private string redoValue;

            /// <summary>
            /// Initializes an instance of the class with specified undo value.
            /// </summary>
            public DescriptionChange(string value, DescriptionLayer recorder)
            {
                this.recorder  = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            /// <summary>
            /// Initializes an instance of the class with specified redo value.
            /// </summary>
            public DescriptionChange(DescriptionLayer recorder, string value)
            {
                this.recorder  = recorder;
                this.redoEnabled = true;
                this.redoValue = value;
            }

            /// <summary>
            /// Undoes the entry.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (undoEnabled)
                {
                    // The flag is raised so that SetDescription does not record its own undo step.
                    recorder.suppressed = true;
                    recorder.HasListeners().SetDescription(this.undoValue);
                    recorder.suppressed = false;
                }
            }
                
            /// <summary>
            /// Redoes the entry.
            /// </summary>
            public override void Redo()
            {
                base.Redo();
                if (redoEnabled)
                {
                    recorder.suppressed = true;
                    recorder.HasListeners().SetDescription(this.redoValue);
                    recorder.suppressed = false;
                }
            }

            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                DescriptionChange entry2 = entry as DescriptionChange;
                // Only an entry that has no redo value yet may absorb another entry, so each edit
                // stays one entry.
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                DescriptionChange entry2 = (DescriptionChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                // Strings are compared by value, so typing text and then deleting it again leaves
                // a redundant entry.
                return undoEnabled && redoEnabled && (undoValue == redoValue);
            }
        }

        #endregion // Journal Entries
    }
}
