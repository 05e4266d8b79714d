using Factories;
using Model;

namespace App.Layout
{
    /// <summary>
    /// Records the changes of a curve shape.
    /// </summary>
    public partial class CurveLayer: LayerBase
    {
        /// <summary>
        /// Creates a new recorder.
        /// </summary>
        /// <param name="layer">The shape that should be recorded.</param>
        public CurveLayer(CurveShape layer): base(layer)
        {            
        }

        /// <summary>
        /// Records the shape member changing event.
        /// </summary>
        /// <param name="member">The shape member that is changed.</param>
        public void RecordBefore(Weight member)
        {
            // Nothing is recorded while no one listens or while an entry is replaying a value, so
            // undo and redo never write new entries into the journal.
            if (base.HasListeners() && !suppressed)
            {
                // Each case records the value from before the change; RecordAfter must list the
                // same members so every before-entry gets its matching after-value.
                switch (member)
                {
                    case Weight.Flag:
                        // The (value, recorder) argument order picks the constructor that stores
                        // an undo value only.
                        DispatchChange(
                            new CurveFlagChange(
                                HasListeners().GetFlag(), this));
                        break;
                    case Weight.Count:
                        DispatchChange(
                            new CurveIntChange(
                                HasListeners().GetCount(), this));
                        break;
                    case Weight.Style:
                        DispatchChange(
                            new CurveStyleChange(
                                HasListeners().GetLineStyle(), this));
                        break;
                    case Weight.Color:
                        DispatchChange(
                            new CurveColorChange(
                                HasListeners().GetColor(), this));
                        break;
                    case Weight.Closed:
                        DispatchChange(
                            new CurveEnabledChange(
                                HasListeners().GetIsClosed(), this));
                        break;
                    case Weight.Smooth:
                        DispatchChange(
                            new CurveHiddenChange(
                                HasListeners().GetIsSmooth(), this));
                        break;
                    // A member without a case here throws, so adding a member to Weight means
                    // adding it to both RecordBefore and RecordAfter.
                    default:
                        throw new System.ArgumentException(
                            "Invalid curve layer member: " + member.ToString());
                }
            }
        }

        /// <summary>
        /// Records the shape member changed event.
        /// </summary>
        /// <param name="member">The shape member that is changed.</param>
        public void RecordAfter(Weight member)
        {
            // The same guard as in RecordBefore; both checks must agree or a before-entry could be
            // left without its after-value.
            if (base.HasListeners() && !suppressed)
            {
                switch (member)
                {
                    case Weight.Flag:
                        // The (recorder, value) argument order picks the constructor that stores a
                        // redo value only, which is then merged into the pending before-entry.
                        DispatchChange(
                            new CurveFlagChange(
                                this, HasListeners().GetFlag()));
                        break;
                    case Weight.Count:
                        DispatchChange(
                            new CurveIntChange(
                                this, HasListeners().GetCount()));
                        break;
                    case Weight.Style:
                        DispatchChange(
                            new CurveStyleChange(
                                this, HasListeners().GetLineStyle()));
                        break;
                    case Weight.Color:
                        DispatchChange(
                            new CurveColorChange(
                                this, HasListeners().GetColor()));
                        break;
                    case Weight.Closed:
                        DispatchChange(
                            new CurveEnabledChange(
                                this, HasListeners().GetIsClosed()));
                        break;
                    case Weight.Smooth:
                        DispatchChange(
                            new CurveHiddenChange(
                                this, HasListeners().GetIsSmooth()));
                        break;
                    default:
                        throw new System.ArgumentException(
                            "Invalid curve layer member: " + member.ToString());
                }
            }
        }

        /// <summary>
        /// Pulls the shape out of the recorder.
        /// </summary>
        /// <returns></returns>
        protected new CurveShape HasListeners()
        {
            // The cast holds because the constructor only accepts a CurveShape.
            return (CurveShape)element;
        }

        #region Journal Entries

        /// <summary>
        /// Represents a journal entry for the curve flag.
        /// </summary>
        protected partial class CurveFlagChange: UndoableCommand
        {
            private CurveLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;

            /// <summary>
            /// Undoes the entry.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (undoEnabled)
                {
                    // The flag is raised so that setting the value does not record a new entry; it
                    // is cleared afterwards so later user edits are recorded again.
                    recorder.suppressed = true;
                    recorder.HasListeners().SetFlag(this.undoValue);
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
                    recorder.HasListeners().SetFlag(this.redoValue);
                    recorder.suppressed = false;
                }
            }

            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                CurveFlagChange entry2 = entry as CurveFlagChange;
                // Like the other curve entries, this check tests redoEnabled, so an entry that
                // already has a redo value accepts no further merges.
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                CurveFlagChange entry2 = (CurveFlagChange)entry;
                // Merging keeps this entry's undo value and takes only the redo side, so a run of
                // edits undoes back to the first recorded value.
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                // An entry is redundant only when both sides are present and equal, for example a
                // count changed from 3 to 5 and back to 3.
                return undoEnabled && redoEnabled && (undoValue == redoValue);
            }
        }

        /// <summary>
        /// Represents a journal entry for the point count.
        /// </summary>
        protected class CurveIntChange: UndoableCommand
        {
            private CurveLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;
            private int undoValue;
            private int redoValue;

            /// <summary>
            /// Initializes an instance of the class with specified undo value.
            /// </summary>
            public CurveIntChange(int value, CurveLayer recorder)
            {
                this.recorder  = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            /// <summary>
            /// Initializes an instance of the class with specified redo value.
            /// </summary>
            public CurveIntChange(CurveLayer recorder, int value)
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
                    recorder.suppressed = true;
                    recorder.HasListeners().SetCount(this.undoValue);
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
                    recorder.HasListeners().SetCount(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                CurveIntChange entry2 = entry as CurveIntChange;
                // Only a before-entry that has no redo value yet may absorb another entry, so each
                // entry pairs one before-state with one after-state.
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                CurveIntChange entry2 = (CurveIntChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                return undoEnabled && redoEnabled && (undoValue == redoValue);
            }
        }

        /// <summary>
        /// Represents a journal entry for the curve style.
        /// </summary>
        protected partial class CurveStyleChange: UndoableCommand
        {
            private CurveLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;

            /// <summary>
            /// Undoes the entry.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (undoEnabled)
                {
                    recorder.suppressed = true;
                    recorder.HasListeners().SetStyle(this.undoValue);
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
                    recorder.HasListeners().SetStyle(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                CurveStyleChange entry2 = entry as CurveStyleChange;
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                CurveStyleChange entry2 = (CurveStyleChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                // Style values are compared by reference, so two equal but separate style objects
                // still count as a real change.
                return undoEnabled && redoEnabled && object.ReferenceEquals(undoValue, redoValue);
            }
        }

        /// <summary>
        /// Represents a journal entry for the curve color.
        /// </summary>
        protected partial class CurveColorChange: UndoableCommand
        {
            private CurveLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;

            /// <summary>
            /// Undoes the entry.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (undoEnabled)
                {
                    recorder.suppressed = true;
                    recorder.HasListeners().SetColor(this.undoValue);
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
                    recorder.HasListeners().SetColor(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                CurveColorChange entry2 = entry as CurveColorChange;
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                CurveColorChange entry2 = (CurveColorChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                // Colors are compared by reference as well, so an equal but separate color object
                // keeps the entry.
                return undoEnabled && redoEnabled && object.ReferenceEquals(undoValue, redoValue);
            }
        }

        /// <summary>
        /// Represents a journal entry for whether the curve is closed.
        /// </summary>
        protected class CurveEnabledChange: UndoableCommand
        {
            private CurveLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;
            private bool undoValue;
            private bool redoValue;

            /// <summary>
            /// Initializes an instance of the class with specified undo value.
            /// </summary>
            public CurveEnabledChange(bool value, CurveLayer recorder)
            {
                this.recorder  = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            /// <summary>
            /// Initializes an instance of the class with specified redo value.
            /// </summary>
            public CurveEnabledChange(CurveLayer recorder, bool value)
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
                    recorder.suppressed = true;
                    recorder.HasListeners().SetIsClosed(this.undoValue);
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
                    recorder.HasListeners().SetIsClosed(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                CurveEnabledChange entry2 = entry as CurveEnabledChange;
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                CurveEnabledChange entry2 = (CurveEnabledChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                // A bool entry is redundant when the closed state ends where it started.
                return undoEnabled && redoEnabled && (undoValue == redoValue);
            }
        }

        /// <summary>
        /// Represents a journal entry for whether the curve is smooth.
        /// </summary>
        protected class CurveHiddenChange: UndoableCommand
        {
            private CurveLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;
            private bool undoValue;
            private bool redoValue;

            /// <summary>
            /// Initializes an instance of the class with specified undo value.
            /// </summary>
            public CurveHiddenChange(bool value, CurveLayer recorder)
            {
                this.recorder  = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            /// <summary>
            /// Initializes an instance of the class with specified redo value.
            /// </summary>
            public CurveHiddenChange(CurveLayer recorder, bool value)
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
                    recorder.suppressed = true;
                    recorder.HasListeners().SetIsSmooth(this.undoValue);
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
                    recorder.HasListeners().SetIsSmooth(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                CurveHiddenChange entry2 = entry as CurveHiddenChange;
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                CurveHiddenChange entry2 = (CurveHiddenChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                // This entry stores the smooth state even though the type is named
                // CurveHiddenChange.
                return undoEnabled && redoEnabled && (undoValue == redoValue);
            }
        }

        #endregion // Journal Entries
    }
}
