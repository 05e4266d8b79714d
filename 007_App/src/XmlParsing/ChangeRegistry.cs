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
        [DebuggerNonUserCode]
        internal ApplyFirstValue(ValueStep step)
        {
            this.step = step;
        }

        public override Unit Invoke(ObservableShape shape)
        {
            // The F# closure returns a null Unit, which stands for unit; callers must not treat
            // that null as a failure.
            shape.SetValue(this.step.value);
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

        public override Unit Invoke(ObservableShape shape)
        {
            // Redo direction: the step's new value is applied.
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

        public override Unit Invoke(ObservableShape shape)
        {
            // Undo direction: the step's old value is restored.
            shape.SetValue(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyFourthValue : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyFourthValue(strokeWidthChanging step)
        {
            this.step = step;
        }

        public override Unit Invoke(DrawingElement element)
        {
            // ApplyState runs directly, with no history commit here.
            element.ApplyState(this.step.value);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyFifthValue : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyFifthValue(StateChangeStep step)
        {
            this.step = step;
        }

        public override Unit Invoke(DrawingElement element)
        {
            // Redo direction: the new state is applied.
            element.ApplyState(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplySixthValue : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplySixthValue(StateChangeStep step)
        {
            this.step = step;
        }

        public override Unit Invoke(DrawingElement element)
        {
            // Undo direction: the old state is restored.
            element.ApplyState(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RaiseAndSetDefault : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal RaiseAndSetDefault(strokeDashChanged step)
        {
            this.step = step;
        }

        /// <summary>
        /// Events fire before the bounds change, and the bounds are set twice: first the new
        /// position with the current size, then the full box, so a move and a resize are each seen
        /// on their own.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            EventArgs empty = EventArgs.Empty;
            element.Changed().Trigger(element, empty);
            element.OuterBounds().Trigger(element, empty);
            Box current = element.BoundsChanged();
            // With current size 40x20 and target box (10,5,80,30), this first sets (10,5,40,20).
            element.SetBounds(new Box(this.step.bounds.X, this.step.bounds.Y, current.Width, current.Height));
            element.SetBounds(this.step.bounds);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RaiseAndSetFlag : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal RaiseAndSetFlag(fillChanging step)
        {
            this.step = step;
        }

        /// <summary>
        /// The final bounds are set before the geometry and handle events fire, then the bounds are
        /// committed and the history is committed last, so the recorded step sees the settled
        /// bounds.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            EventArgs empty = EventArgs.Empty;
            element.SetFinalBounds(this.step.bounds);
            element.OuterGeometry().Trigger(element, empty);
            element.CreateHandle().Trigger(element, empty);
            ((ObservableShape)element).CommitBounds();
            element.history.Commit();
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RaiseAndSetAlt : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal RaiseAndSetAlt(BoundsChangeStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// The steps are the same as in RaiseAndSetDefault: events fire, then the position moves,
        /// then the size changes.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            EventArgs empty = EventArgs.Empty;
            element.Changed().Trigger(element, empty);
            element.OuterBounds().Trigger(element, empty);
            Box current = element.BoundsChanged();
            // Size is kept at first, so a listener sees the move before the resize.
            element.SetBounds(new Box(this.step.bounds.X, this.step.bounds.Y, current.Width, current.Height));
            element.SetBounds(this.step.bounds);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyAltValue : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyAltValue(BoundsChangeStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// The same commit order as RaiseAndSetFlag: final bounds, events, bounds commit, then
        /// history commit.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            EventArgs empty = EventArgs.Empty;
            element.SetFinalBounds(this.step.bounds);
            element.OuterGeometry().Trigger(element, empty);
            element.CreateHandle().Trigger(element, empty);
            ((ObservableShape)element).CommitBounds();
            element.history.Commit();
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ClearFlag : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal ClearFlag(BoundsCommitStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// The same commit order: the history commit must come after CommitBounds so the step it
        /// records is complete.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            EventArgs empty = EventArgs.Empty;
            element.SetFinalBounds(this.step.bounds);
            element.OuterGeometry().Trigger(element, empty);
            element.CreateHandle().Trigger(element, empty);
            ((ObservableShape)element).CommitBounds();
            element.history.Commit();
            return null;
        }
    }

    [Serializable]
    internal sealed partial class RaiseAndSetOther : FSharpFunc<DrawingElement, Unit>
    {
        [DebuggerNonUserCode]
        internal RaiseAndSetOther(BoundsCommitStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// The same two-stage bounds update as RaiseAndSetDefault, driven by a commit step.
        /// </summary>
        public override Unit Invoke(DrawingElement element)
        {
            EventArgs empty = EventArgs.Empty;
            element.Changed().Trigger(element, empty);
            element.OuterBounds().Trigger(element, empty);
            Box current = element.BoundsChanged();
            element.SetBounds(new Box(this.step.bounds.X, this.step.bounds.Y, current.Width, current.Height));
            element.SetBounds(this.step.bounds);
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
        /// Applies the recorded kind value when the setting is replayed.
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
        /// Applies the recorded stroke value.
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
        /// Applies the recorded stroke width.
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
        internal SetGroupFour(FirstSetting step)
        {
            this.step = step;
        }

        /// <summary>
        /// Applies the recorded dash values, which are written as optional floats.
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
        internal WriteTextChild(SecondSetting step)
        {
            this.step = step;
        }

        /// <summary>
        /// Applies the recorded dash style.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetDashStyle(this.step.value);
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
        /// Redo direction for the shape kind: the new value.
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

        /// <summary>
        /// Undo direction for the shape kind: the old value.
        /// </summary>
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
        /// Redo direction for the stroke.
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

        /// <summary>
        /// Undo direction for the stroke.
        /// </summary>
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
        /// Redo direction for the stroke width.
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

        /// <summary>
        /// Undo direction for the stroke width.
        /// </summary>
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
        /// Redo direction for the stroke dash.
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

        /// <summary>
        /// Undo direction for the stroke dash.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetStrokeDash(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class WriteChildA : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal WriteChildA(DashStyleStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Redo direction for the dash style.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetDashStyle(this.step.newValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class WriteChildB : FSharpFunc<ShapeElement, Unit>
    {
        [DebuggerNonUserCode]
        internal WriteChildB(DashStyleStep step)
        {
            this.step = step;
        }

        /// <summary>
        /// Undo direction for the dash style.
        /// </summary>
        public override Unit Invoke(ShapeElement shape)
        {
            shape.SetDashStyle(this.step.oldValue);
            return null;
        }
    }

    [Serializable]
    internal sealed partial class ApplyNameValue : FSharpFunc<NamedItem, Unit>
    {
        [DebuggerNonUserCode]
        internal ApplyNameValue(ValueSetting step)
        {
            this.step = step;
        }

        /// <summary>
        /// Goes through SetName, so a Changing handler can still cancel a replayed name, and the
        /// replay records its own history entry.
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

        public override Unit Invoke(NamedItem item)
        {
            // Redo direction for the name; the usual name events fire.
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

        public override Unit Invoke(NamedItem item)
        {
            // Undo direction for the name; if the name already matches, SetName does nothing.
            item.SetName(this.step.oldValue);
            return null;
        }
    }
}
