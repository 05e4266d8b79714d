/*
 * Undo records for three properties of a style change set: IsVisible, Opacity and MaxValue. A
 * record built with the value first restores that value on Undo, and one built with the owner
 * first applies its value on Redo. Each assignment is wrapped in Begin and End of the owner's
 * changeScope.
 */
using Collections;
using Modifications;

namespace Diagrams.Styles
{
    public partial class StyleChangeSet : IShapeProperties
    {
        /// <summary>
        /// Record for IsVisible; each instance holds just one side, fixed by which constructor ran.
        /// </summary>
        private class BoolChangeCommand : SelectionBase
        {
            private readonly StyleChangeSet owner;
            private readonly bool undoValue;
            private readonly bool redoValue;
            /// <summary>
            /// The flags say which value field is meaningful; the other field keeps its default and
            /// is not read.
            /// </summary>
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;

            public BoolChangeCommand(bool value, StyleChangeSet owner)
            {
                this.owner = owner;
                undoValue = value;
                hasUndoValue = true;
            }

            public BoolChangeCommand(StyleChangeSet owner, bool value)
            {
                this.owner = owner;
                redoValue = value;
                hasRedoValue = true;
            }

            /// <summary>
            /// base.Undo runs first; only a record holding an undo value writes IsVisible back.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    // The setter call is bracketed by Begin and End of the owner's shared
                    // changeScope.
                    owner.changeScope.Begin();
                    owner.IsVisible = undoValue;
                    owner.changeScope.End();
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasRedoValue)
                {
                    owner.changeScope.Begin();
                    owner.IsVisible = redoValue;
                    owner.changeScope.End();
                }
            }

            /// <summary>
            /// False unless both sides are present and equal; since each of the two constructors
            /// sets only one flag, it is false for every record.
            /// </summary>
            public override bool GetIsEmpty()
            {
                return hasUndoValue && hasRedoValue && undoValue == redoValue;
            }
        }

        /// <summary>
        /// Record for Opacity, built the same way as the bool record.
        /// </summary>
        private class DoubleChangeCommand : SelectionBase
        {
            private readonly StyleChangeSet owner;
            private readonly double undoValue;
            private readonly double redoValue;
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;

            public DoubleChangeCommand(double value, StyleChangeSet owner)
            {
                this.owner = owner;
                undoValue = value;
                hasUndoValue = true;
            }

            public DoubleChangeCommand(StyleChangeSet owner, double value)
            {
                this.owner = owner;
                redoValue = value;
                hasRedoValue = true;
            }

            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    owner.changeScope.Begin();
                    owner.Opacity = undoValue;
                    owner.changeScope.End();
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasRedoValue)
                {
                    owner.changeScope.Begin();
                    owner.Opacity = redoValue;
                    owner.changeScope.End();
                }
            }

            public override bool GetIsEmpty()
            {
                // Doubles compare with ==, so NaN never equals NaN while 0.0 equals -0.0; a pair
                // of NaN values would not count as empty.
                return hasUndoValue && hasRedoValue && undoValue == redoValue;
            }
        }

        /// <summary>
        /// Record for MaxValue; built like DoubleChangeCommand except for the target property.
        /// </summary>
        private class DoubleValueCommand : SelectionBase
        {
            private readonly StyleChangeSet owner;
            private readonly double undoValue;
            private readonly double redoValue;
            private readonly bool hasUndoValue;
            private readonly bool hasRedoValue;

            public DoubleValueCommand(double value, StyleChangeSet owner)
            {
                this.owner = owner;
                undoValue = value;
                hasUndoValue = true;
            }

            public DoubleValueCommand(StyleChangeSet owner, double value)
            {
                this.owner = owner;
                redoValue = value;
                hasRedoValue = true;
            }

            public override void Undo()
            {
                base.Undo();
                if (hasUndoValue)
                {
                    owner.changeScope.Begin();
                    owner.MaxValue = undoValue;
                    owner.changeScope.End();
                }
            }

            public override void Redo()
            {
                // Redo mirrors Undo: base.Redo first, then the write only for an owner-first
                // record.
                base.Redo();
                if (hasRedoValue)
                {
                    owner.changeScope.Begin();
                    owner.MaxValue = redoValue;
                    owner.changeScope.End();
                }
            }

            public override bool GetIsEmpty()
            {
                return hasUndoValue && hasRedoValue && undoValue == redoValue;
            }
        }
    }
}
