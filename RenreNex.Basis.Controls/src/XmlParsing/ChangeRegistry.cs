/*
 * Closure classes that let a recorded change be run against a live element through an apply call
 * that takes an F# function. Each class stores the value or step object given to its constructor.
 * When invoked, it passes one field of that object to a single setter on the target and returns
 * null, the F# unit value. Classes built from a Value object replay its value. Classes built from
 * a Step object use newValue to redo or oldValue to undo, except the move steps, which keep one
 * value and choose the direction by calling StartMove or FinishMove.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using App.Contracts;
using App.Model;
using Shapes;

namespace XmlParsing;

internal static partial class ChangeRegistry
{
    [Serializable]
    internal sealed partial class ApplyFirstValue : FSharpFunc<ObservableShape, Unit>
    {
        /// <summary>
        /// The step is kept by reference, so Invoke reads its field when it runs, not when the
        /// closure is made.
        /// </summary>
        [DebuggerNonUserCode]
        internal ApplyFirstValue(ZOrderValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Replays a recorded ZOrderValue on an ObservableShape through SetValue; the same setter
        /// serves both directions of ValueChangeStep below.
        /// </summary>
        public override Unit Invoke(ObservableShape shape)
        {
            shape.SetValue(this.step.value);
            // Null is the F# unit value; the result carries nothing, and every Invoke in this
            // class returns it.
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplySecondValue : FSharpFunc<ObservableShape, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplySecondValue(ValueChangeStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo for a ValueChangeStep: the shape takes the step's newValue.
        /// </summary>
        public override Unit Invoke(ObservableShape shape)
        {
            shape.SetValue(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyThirdValue : FSharpFunc<ObservableShape, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyThirdValue(ValueChangeStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Undo for the same kind of step: oldValue goes back through the same SetValue call that
        /// the redo uses.
        /// </summary>
        public override Unit Invoke(ObservableShape shape)
        {
            shape.SetValue(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyFourthValue : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyFourthValue(BoundsValue step)
        {
            this.step = step;
        }

        public override Unit Invoke(DrawingElement element)
        {
            // The box is set through SetBounds, so the replay raises the box events and records.
            element.SetBounds(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyFifthValue : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyFifthValue(BoundsStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo for a BoundsStep: newValue goes through SetBounds, the same path ApplyFourthValue
        /// uses for a replay.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            element.SetBounds(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplySixthValue : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplySixthValue(BoundsStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Undo for a BoundsStep: the box is restored from oldValue.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            element.SetBounds(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RaiseAndSetDefault : FSharpFunc<DrawingElement, Unit>
    {
        /// <summary>
        /// Built from a MoveStartValue; its value is the point handed to StartMove.
        /// </summary>
        [DebuggerNonUserCode]
        internal RaiseAndSetDefault(MoveStartValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Replays a started move: the widget moves to the point, with the "before" events.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            element.StartMove(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RaiseAndSetFlag : FSharpFunc<DrawingElement, Unit>
    {
        /// <summary>
        /// Built from a MoveFinishValue; its value goes to FinishMove, the partner of StartMove
        /// above.
        /// </summary>
        [DebuggerNonUserCode]
        internal RaiseAndSetFlag(MoveFinishValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Replays a finished move: the "after" events fire, the bounds are asked for again and the host commits last, so the recorded step sees the settled bounds.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            element.FinishMove(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RaiseAndSetAlt : FSharpFunc<DrawingElement, Unit>
    {
        /// <summary>
        /// RaiseAndSetAlt and ApplyAltValue share one kind of MoveStartStep and read the same
        /// value; they differ only in whether StartMove or FinishMove is called.
        /// </summary>
        [DebuggerNonUserCode]
        internal RaiseAndSetAlt(MoveStartStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redoes a started move: the widget moves to the point, with the "before" events.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            element.StartMove(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyAltValue : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyAltValue(MoveStartStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Undoes a started move by finishing it: the move finished after it has been undone already and has put the widget back.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            // This reads the same field that RaiseAndSetAlt reads; swapping the call, not the
            // value, is what turns redo into undo.
            element.FinishMove(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ClearFlag : FSharpFunc<DrawingElement, Unit>
    {
        /// <summary>
        /// ClearFlag and RaiseAndSetOther mirror the MoveStartStep pair for a MoveFinishStep:
        /// FinishMove redoes and StartMove undoes, both with step.value.
        /// </summary>
        [DebuggerNonUserCode]
        internal ClearFlag(MoveFinishStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redoes a finished move: the "after" events fire, then the bounds commit, then the host commits.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            element.FinishMove(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RaiseAndSetOther : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal RaiseAndSetOther(MoveFinishStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Undoes a finished move by starting a move back to the point the move started from.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            // Reads the same value that ClearFlag passes to FinishMove.
            element.StartMove(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupOne : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupOne(ShapeKindValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Replays a recorded shape kind on the ShapeElement.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetKind(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupTwo : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupTwo(BrushValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Sets the outline brush from a BrushValue; the option is passed on as it is, so None
        /// reaches SetStroke unchanged.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStroke(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupThree : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupThree(StrokeWidthValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Replays the width held by a StrokeWidthValue.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStrokeWidth(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupFour : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupFour(StrokeDashValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Replays a dash list option; StrokeDashValue.Deserialize builds this closure.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStrokeDash(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class WriteTextChild : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal WriteTextChild(FillValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Applies the recorded fill.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            // The option goes to SetFill unchanged; FillValue.Deserialize builds this closure, so
            // a replayed None means no fill.
            shape.SetFill(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupFive : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupFive(ShapeKindStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo of a ShapeKindStep with newValue; SetGroupSix is its undo with oldValue.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetKind(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupSix : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupSix(ShapeKindStep step)
        {
            this.step = step;
        }

        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetKind(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupSeven : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupSeven(StrokeStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo of a StrokeStep; SetGroupEight undoes it with oldValue.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStroke(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupEight : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupEight(StrokeStep step)
        {
            this.step = step;
        }

        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStroke(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupNine : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupNine(StrokeWidthStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo of a StrokeWidthStep: with an old width of 1.0 and a new width of 2.5, this sets
        /// 2.5 and SetGroupTen sets 1.0.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStrokeWidth(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupTen : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupTen(StrokeWidthStep step)
        {
            this.step = step;
        }

        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStrokeWidth(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupEleven : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupEleven(StrokeDashStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo of a StrokeDashStep; SetGroupTwelve restores the old option.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStrokeDash(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class SetGroupTwelve : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal SetGroupTwelve(StrokeDashStep step)
        {
            this.step = step;
        }

        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStrokeDash(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class WriteChildA : FSharpFunc<ShapeElement, Unit>
    {
        /// <summary>
        /// WriteChildA and WriteChildB share one kind of FillStep and differ only in the field they
        /// read.
        /// </summary>
        [DebuggerNonUserCode]
        internal WriteChildA(FillStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo direction for the fill.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetFill(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class WriteChildB : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal WriteChildB(FillStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Undo direction for the fill.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetFill(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyNameValue : FSharpFunc<NamedItem, Unit>
    {
        /// <summary>
        /// Built by NameValue.Deserialize; the apply call reaches the NamedItem rather than the
        /// shape.
        /// </summary>
        [DebuggerNonUserCode]
        internal ApplyNameValue(NameValue step)
        {
            this.step = step;
        }

        /// <summary>
        /// Goes through SetName, so an equal name does nothing and a Changing handler can cancel.
        /// Otherwise events fire, a new NameChange is applied to the host and the host commits.
        /// </summary>
        public override Unit Invoke(NamedItem item)
        {
            item.SetName(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyTitleValue : FSharpFunc<NamedItem, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyTitleValue(NameStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo of a NameStep with newValue.
        /// </summary>
        public override Unit Invoke(NamedItem item)
        {
            item.SetName(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyLabelValue : FSharpFunc<NamedItem, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyLabelValue(NameStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Undo of a NameStep with oldValue; because SetName records every change it makes, the
        /// undo is itself applied to the host as a NameChange from the new name back to the old
        /// one.
        /// </summary>
        public override Unit Invoke(NamedItem item)
        {
            item.SetName(this.step.oldValue);
            return null;
        }
    }
}
