/*
 * Gives three change records of a curve layer, for a flag, a style and a color, their value fields
 * and constructors. Each record has two constructors that differ only in argument order. Value
 * first fills the undo side and sets undoEnabled. Recorder first fills the redo side and sets
 * redoEnabled.
 */
namespace App.Layout
{
    public partial class CurveLayer
    {
        protected partial class CurveFlagChange
        {
            private bool undoValue;
            private bool redoValue;

            /// <summary>
            /// Value-first is the undo-side constructor: only undoValue is set, and redoValue keeps
            /// its default false.
            /// </summary>
            public CurveFlagChange(bool value, CurveLayer recorder)
            {
                this.recorder = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            /// <summary>
            /// Overload choice rests on argument order alone, so swapping the arguments quietly
            /// selects the other side instead of failing to compile.
            /// </summary>
            public CurveFlagChange(CurveLayer recorder, bool value)
            {
                this.recorder = recorder;
                this.redoEnabled = true;
                this.redoValue = value;
            }
        }

        protected partial class CurveStyleChange
        {
            private int undoValue;
            private int redoValue;

            /// <summary>
            /// Same pattern as the flag record but with an int; redoValue defaults to 0 here.
            /// </summary>
            public CurveStyleChange(int value, CurveLayer recorder)
            {
                this.recorder = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            public CurveStyleChange(CurveLayer recorder, int value)
            {
                this.recorder = recorder;
                this.redoEnabled = true;
                this.redoValue = value;
            }
        }

        protected partial class CurveColorChange
        {
            private int undoValue;
            private int redoValue;

            public CurveColorChange(int value, CurveLayer recorder)
            {
                this.recorder = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            public CurveColorChange(CurveLayer recorder, int value)
            {
                this.recorder = recorder;
                this.redoEnabled = true;
                this.redoValue = value;
            }
        }
    }
}
