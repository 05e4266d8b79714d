/*
 * Undo records for single plot properties edited through the binder, with one class each for
 * Template, PlotType, Title, DataStep, ShowMarks and ShowGrid. The constructor used decides a
 * record's role: (value, owner) stores a value that Undo puts back, and (owner, value) stores one
 * that Redo applies. In the other direction, a record does nothing beyond the base call. Each
 * write sets the binder's applyingChange flag to true for just the duration of the assignment.
 */
using App.Tabs;
using Commands;
using Modifications;

namespace Diagrams.Parameters
{
    public partial class PlotLayerBinder
    {
        private class ObjectChangeCommand : SelectionBase
        {
            private readonly PlotLayerBinder owner;
            /// <summary>
            /// Exactly one of the two flags is set, by whichever constructor ran; the fields are
            /// readonly, so a record never gains the other side later.
            /// </summary>
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;
            private readonly PlotTemplate undoValue;
            private readonly PlotTemplate redoValue;

            /// <summary>
            /// Value first: the template that Undo will assign back.
            /// </summary>
            public ObjectChangeCommand(PlotTemplate value, PlotLayerBinder owner)
            {
                this.owner = owner;
                hasUndoValue = true;
                undoValue = value;
            }

            /// <summary>
            /// Owner first: the template that Redo will assign.
            /// </summary>
            public ObjectChangeCommand(PlotLayerBinder owner, PlotTemplate value)
            {
                this.owner = owner;
                hasRedoValue = true;
                redoValue = value;
            }

            /// <summary>
            /// base.Undo runs first, then the property is written only if this record holds an undo
            /// value; a redo-only record changes nothing here.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    // applyingChange is true only while the Template setter runs and is set back
                    // to false straight after.
                    owner.applyingChange = true;
                    owner.GetPlot().Template = undoValue;
                    owner.applyingChange = false;
                }
            }

            public override void Redo()
            {
                base.Redo();
                // Mirror of Undo: base.Redo first, then only a record built with the owner first
                // assigns its value.
                if (hasRedoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().Template = redoValue;
                    owner.applyingChange = false;
                }
            }

            public override bool GetIsEmpty()
            {
                // Uses object.Equals. A record counts as empty only when both sides are set and
                // compare equal.
                return hasUndoValue && hasRedoValue && object.Equals(undoValue, redoValue);
            }
        }

        /// <summary>
        /// Same pattern for the plot's PlotType, a DisplayMode value.
        /// </summary>
        private class ReferenceChangeCommand : SelectionBase
        {
            private readonly PlotLayerBinder owner;
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;
            private readonly DisplayMode undoValue;
            private readonly DisplayMode redoValue;

            public ReferenceChangeCommand(DisplayMode value, PlotLayerBinder owner)
            {
                this.owner = owner;
                hasUndoValue = true;
                undoValue = value;
            }

            public ReferenceChangeCommand(PlotLayerBinder owner, DisplayMode value)
            {
                this.owner = owner;
                hasRedoValue = true;
                redoValue = value;
            }

            /// <summary>
            /// PlotType is restored only by a record that holds an undo value; the flag bracket is
            /// the same as for Template.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().PlotType = undoValue;
                    owner.applyingChange = false;
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasRedoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().PlotType = redoValue;
                    owner.applyingChange = false;
                }
            }

            public override bool GetIsEmpty()
            {
                // Compares the two DisplayMode values with ==, but with one constructor's flag set
                // per record this is false for every record built here.
                return hasUndoValue && hasRedoValue && undoValue == redoValue;
            }
        }

        /// <summary>
        /// Same pattern for the plot's Title.
        /// </summary>
        private class StringChangeCommand : SelectionBase
        {
            private readonly PlotLayerBinder owner;
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;
            private readonly string undoValue;
            private readonly string redoValue;

            public StringChangeCommand(string value, PlotLayerBinder owner)
            {
                this.owner = owner;
                hasUndoValue = true;
                undoValue = value;
            }

            public StringChangeCommand(PlotLayerBinder owner, string value)
            {
                this.owner = owner;
                hasRedoValue = true;
                redoValue = value;
            }

            /// <summary>
            /// A null undoValue is assigned as is; nothing here checks the string.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().Title = undoValue;
                    owner.applyingChange = false;
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasRedoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().Title = redoValue;
                    owner.applyingChange = false;
                }
            }

            public override bool GetIsEmpty()
            {
                // String == compares contents ordinally, so two distinct but identical strings
                // count as equal, and null equals only null.
                return hasUndoValue && hasRedoValue && undoValue == redoValue;
            }
        }

        /// <summary>
        /// Same pattern for the plot's DataStep, stored as a short.
        /// </summary>
        private class Int16ChangeCommand : SelectionBase
        {
            private readonly PlotLayerBinder owner;
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;
            private readonly short undoValue;
            private readonly short redoValue;

            /// <summary>
            /// Value-first constructor: records the DataStep to put back on Undo.
            /// </summary>
            public Int16ChangeCommand(short value, PlotLayerBinder owner)
            {
                this.owner = owner;
                hasUndoValue = true;
                undoValue = value;
            }

            /// <summary>
            /// Owner-first constructor: records the DataStep that Redo applies; undoValue stays 0
            /// and hasUndoValue stays false.
            /// </summary>
            public Int16ChangeCommand(PlotLayerBinder owner, short value)
            {
                this.owner = owner;
                hasRedoValue = true;
                redoValue = value;
            }

            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().DataStep = undoValue;
                    owner.applyingChange = false;
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasRedoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().DataStep = redoValue;
                    owner.applyingChange = false;
                }
            }

            public override bool GetIsEmpty()
            {
                // Compares the short values with ==; false whenever one side is missing.
                return hasUndoValue && hasRedoValue && undoValue == redoValue;
            }
        }

        /// <summary>
        /// Same pattern for the plot's ShowMarks.
        /// </summary>
        private class BoolFlagChangeCommand : SelectionBase
        {
            private readonly PlotLayerBinder owner;
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;
            private readonly bool undoValue;
            private readonly bool redoValue;

            /// <summary>
            /// Value first: the ShowMarks value that Undo assigns back.
            /// </summary>
            public BoolFlagChangeCommand(bool value, PlotLayerBinder owner)
            {
                this.owner = owner;
                hasUndoValue = true;
                undoValue = value;
            }

            /// <summary>
            /// Owner first: the ShowMarks value that Redo assigns; the unset undo side keeps false
            /// and is never read, because hasUndoValue is false.
            /// </summary>
            public BoolFlagChangeCommand(PlotLayerBinder owner, bool value)
            {
                this.owner = owner;
                hasRedoValue = true;
                redoValue = value;
            }

            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().ShowMarks = undoValue;
                    owner.applyingChange = false;
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasRedoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().ShowMarks = redoValue;
                    owner.applyingChange = false;
                }
            }

            public override bool GetIsEmpty()
            {
                return hasUndoValue && hasRedoValue && undoValue == redoValue;
            }
        }

        /// <summary>
        /// Same pattern for ShowGrid; built like BoolFlagChangeCommand except for the property it
        /// writes.
        /// </summary>
        private class FlagChangeCommand : SelectionBase
        {
            private readonly PlotLayerBinder owner;
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;
            private readonly bool undoValue;
            private readonly bool redoValue;

            /// <summary>
            /// Value-first constructor for the ShowGrid value to restore on Undo.
            /// </summary>
            public FlagChangeCommand(bool value, PlotLayerBinder owner)
            {
                this.owner = owner;
                hasUndoValue = true;
                undoValue = value;
            }

            public FlagChangeCommand(PlotLayerBinder owner, bool value)
            {
                this.owner = owner;
                hasRedoValue = true;
                redoValue = value;
            }

            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    owner.applyingChange = true;
                    owner.GetPlot().ShowGrid = undoValue;
                    owner.applyingChange = false;
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasRedoValue)
                {
                    owner.applyingChange = true;
                    // ShowGrid is assigned with applyingChange raised, as in every record of this
                    // file.
                    owner.GetPlot().ShowGrid = redoValue;
                    owner.applyingChange = false;
                }
            }

            public override bool GetIsEmpty()
            {
                return hasUndoValue && hasRedoValue && undoValue == redoValue;
            }
        }
    }
}
