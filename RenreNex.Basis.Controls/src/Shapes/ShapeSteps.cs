using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Contracts;
using App.Events;
using App.Model;
using XmlParsing;

namespace Shapes
{
    /// <summary>
    /// The undo step of a z order change of a node's shape.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class ValueChangeStep : ElementStep
    {
        internal readonly int oldValue;
        internal readonly int newValue;

        public ValueChangeStep(IDocumentNode document, string key, int oldValue, int newValue) : base(document, key)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>Redoing gives the element the new value.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.ApplySecondValue(this))); }
        }

        /// <summary>Undoing gives the element the old value back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.ApplyThirdValue(this))); }
        }
    }

    /// <summary>
    /// The undo step of a bounds change of a node's widget.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class BoundsStep : ElementStep
    {
        internal readonly Box oldValue;
        internal readonly Box newValue;

        public BoundsStep(IDocumentNode document, string key, Box oldValue, Box newValue) : base(document, key)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>Redoing gives the element the new value.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.ApplyFifthValue(this))); }
        }

        /// <summary>Undoing gives the element the old value back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.ApplySixthValue(this))); }
        }
    }

    /// <summary>
    /// The undo step of a started move of a node's widget, holding the point moved to.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class MoveStartStep : ElementStep
    {
        internal readonly Point value;

        public MoveStartStep(IDocumentNode document, string key, Point value) : base(document, key)
        {
            this.value = value;
        }

        /// <summary>Redoing starts the move to the point again.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.RaiseAndSetAlt(this))); }
        }

        /// <summary>Undoing finishes the move, so the finish that is undone before it has moved the widget back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.ApplyAltValue(this))); }
        }
    }

    /// <summary>
    /// The undo step of a finished move of a node's widget, holding the point the move started from.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class MoveFinishStep : ElementStep
    {
        internal readonly Point value;

        public MoveFinishStep(IDocumentNode document, string key, Point value) : base(document, key)
        {
            this.value = value;
        }

        /// <summary>Redoing finishes the move again.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.ClearFlag(this))); }
        }

        /// <summary>Undoing starts a move back to the point the move started from.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.RaiseAndSetOther(this))); }
        }
    }

    /// <summary>
    /// The undo step of a name change of a node's named element.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class NameStep : ElementStep
    {
        internal readonly string oldValue;
        internal readonly string newValue;

        public NameStep(IDocumentNode document, string key, string oldValue, string newValue) : base(document, key)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>Redoing gives the element the new value.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.ApplyTitleValue(this))); }
        }

        /// <summary>Undoing gives the element the old value back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.ApplyLabelValue(this))); }
        }
    }

    /// <summary>
    /// The undo step of a kind change of a node's shape.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class ShapeKindStep : ElementStep
    {
        internal readonly ShapeKind oldValue;
        internal readonly ShapeKind newValue;

        public ShapeKindStep(IDocumentNode document, string key, ShapeKind oldValue, ShapeKind newValue) : base(document, key)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>Redoing gives the element the new value.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.SetGroupFive(this))); }
        }

        /// <summary>Undoing gives the element the old value back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.SetGroupSix(this))); }
        }
    }

    /// <summary>
    /// The undo step of an outline brush change of a node's shape.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class StrokeStep : ElementStep
    {
        internal readonly FSharpOption<Brush> oldValue;
        internal readonly FSharpOption<Brush> newValue;

        public StrokeStep(IDocumentNode document, string key, FSharpOption<Brush> oldValue, FSharpOption<Brush> newValue) : base(document, key)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>Redoing gives the element the new value.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.SetGroupSeven(this))); }
        }

        /// <summary>Undoing gives the element the old value back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.SetGroupEight(this))); }
        }
    }

    /// <summary>
    /// The undo step of an outline width change of a node's shape.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class StrokeWidthStep : ElementStep
    {
        internal readonly double oldValue;
        internal readonly double newValue;

        public StrokeWidthStep(IDocumentNode document, string key, double oldValue, double newValue) : base(document, key)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>Redoing gives the element the new value.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.SetGroupNine(this))); }
        }

        /// <summary>Undoing gives the element the old value back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.SetGroupTen(this))); }
        }
    }

    /// <summary>
    /// The undo step of an outline dash change of a node's shape.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class StrokeDashStep : ElementStep
    {
        internal readonly FSharpOption<FSharpList<double>> oldValue;
        internal readonly FSharpOption<FSharpList<double>> newValue;

        public StrokeDashStep(IDocumentNode document, string key, FSharpOption<FSharpList<double>> oldValue, FSharpOption<FSharpList<double>> newValue) : base(document, key)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>Redoing gives the element the new value.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.SetGroupEleven(this))); }
        }

        /// <summary>Undoing gives the element the old value back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.SetGroupTwelve(this))); }
        }
    }

    /// <summary>
    /// The undo step of a fill change of a node's shape.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed class FillStep : ElementStep
    {
        internal readonly FSharpOption<Brush> oldValue;
        internal readonly FSharpOption<Brush> newValue;

        public FillStep(IDocumentNode document, string key, FSharpOption<Brush> oldValue, FSharpOption<Brush> newValue) : base(document, key)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>Redoing gives the element the new value.</summary>
        public override FSharpFunc<INamedItem, Unit> ExecuteAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.WriteChildA(this))); }
        }

        /// <summary>Undoing gives the element the old value back.</summary>
        public override FSharpFunc<INamedItem, Unit> UndoAction
        {
            get { return new ChangeRegistry.StepAction(host => ShapeUpdates.Apply(host, new ChangeRegistry.WriteChildB(this))); }
        }
    }
}
