using App.Layout;
using App.Panels;
using Arcs;
using Factories;
using Model;

namespace Flows
{
    /// <summary>
    /// Records the changes of an image item.
    /// </summary>
    public partial class ImageLayer: LayerBase
    {
        /// <summary>
        /// Creates a new recorder.
        /// </summary>
        /// <param name="layer">The item that should be recorded.</param>
        public ImageLayer(ImageItem layer): base(layer)
        {            
        }

        /// <summary>
        /// Records the item member changing event.
        /// </summary>
        /// <param name="member">The item member that is changed.</param>
        public void RecordBefore(Corner member)
        {
            if (HasListeners() && !suppressed)
            {
                switch (member)
                {
                    case Corner.Image:
                        // The log message is sent before the image entry, so it opens the group
                        // that the ResetNotice in RecordAfter closes.
                        DispatchChange(new LogMessage("Changing the image"));
                        DispatchChange(
                            new ImageSourceChange(
                                GetImageItem().GetImage(), this));
                        break;
                    case Corner.Title:
                        DispatchChange(
                            new ImageTitleChange(
                                GetImageItem().GetTitle(), this));
                        break;
                    // Both only adds the group markers; the title and image entries come from the
                    // nested SetTitle and SetImage calls.
                    case Corner.Both:
                        DispatchChange(new LogMessage("Changing the image item"));
                        break;
                    case Corner.Enabled:
                        DispatchChange(
                            new ImageEnabledChange(
                                GetImageItem().GetIsEnabled(), this));
                        break;
                    case Corner.Selection:
                        DispatchChange(
                            new ImageSelectionChange(
                                GetImageItem().GetSelection(), this));
                        break;
                    // A member without a case here throws, so a new Corner member needs a case in
                    // both RecordBefore and RecordAfter.
                    default:
                        throw new System.ArgumentException(
                            "Invalid image layer member: " + member.ToString());
                }
            }
        }

        /// <summary>
        /// Records the item member changed event.
        /// </summary>
        /// <param name="member">The item member that is changed.</param>
        public void RecordAfter(Corner member)
        {
            if (HasListeners() && !suppressed)
            {
                switch (member)
                {
                    case Corner.Image:
                        DispatchChange(
                            new ImageSourceChange(
                                this, GetImageItem().GetImage()));
                        // The reset notice follows the after-value of the image, closing the group
                        // the log message opened.
                        DispatchChange(new ResetNotice());
                        break;
                    case Corner.Title:
                        DispatchChange(
                            new ImageTitleChange(
                                this, GetImageItem().GetTitle()));
                        break;
                    case Corner.Both:
                        DispatchChange(new ResetNotice());
                        break;
                    case Corner.Enabled:
                        DispatchChange(
                            new ImageEnabledChange(
                                this, GetImageItem().GetIsEnabled()));
                        break;
                    case Corner.Selection:
                        DispatchChange(
                            new ImageSelectionChange(
                                this, GetImageItem().GetSelection()));
                        break;
                    default:
                        throw new System.ArgumentException(
                            "Invalid image layer member: " + member.ToString());
                }
            }
        }

        /// <summary>
        /// Pulls the item out of the recorder.
        /// </summary>
        /// <returns></returns>
        protected ImageItem GetImageItem()
        {
            // The cast holds because the constructor only accepts an ImageItem.
            return (ImageItem)element;
        }
        
        #region Journal Entries
        
        /// <summary>
        /// Represents a journal entry for the image.
        /// </summary>
        protected class ImageSourceChange: UndoableCommand
        {
            private ImageLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;
            private ImageEntry undoValue;
            private ImageEntry redoValue;

            /// <summary>
            /// Initializes an instance of the class with specified undo value.
            /// </summary>
            public ImageSourceChange(ImageEntry value, ImageLayer recorder)
            {
                this.recorder  = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            /// <summary>
            /// Initializes an instance of the class with specified redo value.
            /// </summary>
            public ImageSourceChange(ImageLayer recorder, ImageEntry value)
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
                    // The flag is raised so that SetImage, and the title or index updates it
                    // causes, do not add new entries.
                    recorder.suppressed = true;
                    recorder.GetImageItem().SetImage(this.undoValue);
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
                    recorder.GetImageItem().SetImage(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                ImageSourceChange entry2 = entry as ImageSourceChange;
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                ImageSourceChange entry2 = (ImageSourceChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                return undoEnabled && redoEnabled && object.Equals(undoValue, redoValue);
            }
        }

        /// <summary>
        /// Represents a journal entry for the image name.
        /// </summary>
        protected class ImageTitleChange: UndoableCommand
        {
            private ImageLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;
            private string undoValue;
            private string redoValue;

            /// <summary>
            /// Initializes an instance of the class with specified undo value.
            /// </summary>
            public ImageTitleChange(string value, ImageLayer recorder)
            {
                this.recorder  = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            /// <summary>
            /// Initializes an instance of the class with specified redo value.
            /// </summary>
            public ImageTitleChange(ImageLayer recorder, string value)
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
                    recorder.GetImageItem().SetTitle(this.undoValue);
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
                    recorder.GetImageItem().SetTitle(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                ImageTitleChange entry2 = entry as ImageTitleChange;
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                ImageTitleChange entry2 = (ImageTitleChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                return undoEnabled && redoEnabled && object.Equals(undoValue, redoValue);
            }
        }

        /// <summary>
        /// Represents a journal entry for whether the item is enabled.
        /// </summary>
        protected class ImageEnabledChange: UndoableCommand
        {
            private ImageLayer recorder;
            private bool undoEnabled;
            private bool redoEnabled;
            private bool undoValue;
            private bool redoValue;

            /// <summary>
            /// Initializes an instance of the class with specified undo value.
            /// </summary>
            public ImageEnabledChange(bool value, ImageLayer recorder)
            {
                this.recorder  = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            /// <summary>
            /// Initializes an instance of the class with specified redo value.
            /// </summary>
            public ImageEnabledChange(ImageLayer recorder, bool value)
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
                    recorder.GetImageItem().SetIsEnabled(this.undoValue);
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
                    recorder.GetImageItem().SetIsEnabled(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                ImageEnabledChange entry2 = entry as ImageEnabledChange;
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                ImageEnabledChange entry2 = (ImageEnabledChange)entry;
                this.redoEnabled  = entry2.redoEnabled;
                this.redoValue = entry2.redoValue;
            }

            /// <summary>
            /// Whether the journal entry changes nothing.
            /// </summary>
            public override bool IsRedundant()
            {
                // A bool entry is redundant only when both sides are present and equal.
                return undoEnabled && redoEnabled && (undoValue == redoValue);
            }
        }

        /// <summary>
        /// Represents a journal entry for the selection.
        /// </summary>
        protected partial class ImageSelectionChange: UndoableCommand
        {
            private ImageLayer recorder;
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
                    recorder.GetImageItem().SetSelection(this.undoValue);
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
                    recorder.GetImageItem().SetSelection(this.redoValue);
                    recorder.suppressed = false;
                }
            }
            
            /// <summary>
            /// Returns whether this entry can be merged with another one.
            /// </summary>
            public override bool CanMergeWith(ChangeRecord entry)
            {
                ImageSelectionChange entry2 = entry as ImageSelectionChange;
                return (entry2 != null) && !this.redoEnabled && (entry2.recorder == this.recorder);
            }
            
            /// <summary>
            /// Updates this entry by data from another one.
            /// </summary>
            public override void MergeWith(ChangeRecord entry)
            {
                ImageSelectionChange entry2 = (ImageSelectionChange)entry;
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

        #endregion // Journal Entries
    }
}
