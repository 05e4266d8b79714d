using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Contracts;
using App.Events;
using App.Model;

namespace Shapes;

/// <summary>
/// A change of the outline brush of a node's shape.
/// </summary>
[Serializable]
public partial class StrokeChange : StepFactoryBase
{
    /// <summary>The node whose element changed.</summary>
    internal readonly CompositeGraphElement element;

    /// <summary>The value before the change.</summary>
    internal readonly FSharpOption<Brush> Target;

    /// <summary>The value after the change.</summary>
    internal readonly FSharpOption<Brush> value;

    public StrokeChange(CompositeGraphElement element, FSharpOption<Brush> oldValue, FSharpOption<Brush> newValue)
    {
        this.element = element;
        this.Target = oldValue;
        this.value = newValue;
    }

    /// <summary>
    /// The stroke source writes the value as a BrushValue.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new BrushValue(element.GetName(), value);
    }

    /// <summary>
    /// The sink holds Target and the new stroke, so the change can be replayed in either direction.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new StrokeStep(p1, element.GetName(), Target, value);
    }
}

/// <summary>
/// A change of the outline width of a node's shape.
/// </summary>
[Serializable]
public partial class StrokeWidthChange : StepFactoryBase
{
    /// <summary>The node whose element changed.</summary>
    internal readonly CompositeGraphElement element;

    /// <summary>The value before the change.</summary>
    internal readonly double Target;

    /// <summary>The value after the change.</summary>
    internal readonly double value;

    public StrokeWidthChange(CompositeGraphElement element, double oldValue, double newValue)
    {
        this.element = element;
        this.Target = oldValue;
        this.value = newValue;
    }

    /// <summary>
    /// The stroke width is paired with StrokeWidthStep for undo and redo.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new StrokeWidthValue(element.GetName(), value);
    }

    /// <summary>
    /// The sink step sets the old or the new width.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new StrokeWidthStep(p1, element.GetName(), Target, value);
    }
}

/// <summary>
/// A change of the outline dash of a node's shape.
/// </summary>
[Serializable]
public partial class StrokeDashChange : StepFactoryBase
{
    /// <summary>The node whose element changed.</summary>
    internal readonly CompositeGraphElement element;

    /// <summary>The value before the change.</summary>
    internal readonly FSharpOption<FSharpList<double>> Target;

    /// <summary>The value after the change.</summary>
    internal readonly FSharpOption<FSharpList<double>> value;

    public StrokeDashChange(CompositeGraphElement element, FSharpOption<FSharpList<double>> oldValue, FSharpOption<FSharpList<double>> newValue)
    {
        this.element = element;
        this.Target = oldValue;
        this.value = newValue;
    }

    /// <summary>
    /// The stroke dash source is StrokeDashValue, which writes its values as optional floats.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new StrokeDashValue(element.GetName(), value);
    }

    /// <summary>
    /// StrokeDashStep keeps Target and the new dash so undo can restore the earlier dash.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new StrokeDashStep(p1, element.GetName(), Target, value);
    }
}

/// <summary>
/// A change of the fill of a node's shape.
/// </summary>
[Serializable]
public partial class FillChange : StepFactoryBase
{
    /// <summary>The node whose element changed.</summary>
    internal readonly CompositeGraphElement element;

    /// <summary>The value before the change.</summary>
    internal readonly FSharpOption<Brush> Target;

    /// <summary>The value after the change.</summary>
    internal readonly FSharpOption<Brush> value;

    public FillChange(CompositeGraphElement element, FSharpOption<Brush> oldValue, FSharpOption<Brush> newValue)
    {
        this.element = element;
        this.Target = oldValue;
        this.value = newValue;
    }

    /// <summary>
    /// The fill source is FillValue, and its sink is FillStep.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new FillValue(element.GetName(), value);
    }

    /// <summary>
    /// The sink stores Target and the new fill for undo and redo.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new FillStep(p1, element.GetName(), Target, value);
    }
}
