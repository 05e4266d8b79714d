using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Contracts;
using App.Events;
using App.Model;

namespace Shapes;

/// <summary>
/// A change of the name of a node's named element.
/// </summary>
[Serializable]
public partial class NameChange : StepFactoryBase
{
    /// <summary>The node whose element changed.</summary>
    internal readonly CompositeGraphElement element;

    /// <summary>The value before the change.</summary>
    internal readonly string Target;

    /// <summary>The value after the change.</summary>
    internal readonly string value;

    public NameChange(CompositeGraphElement element, string oldValue, string newValue)
    {
        this.element = element;
        this.Target = oldValue;
        this.value = newValue;
    }

    /// <summary>
    /// The source operation carries the new name, keyed by the element's name.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new NameValue(element.GetName(), value);
    }

    /// <summary>
    /// The sink step holds both Target and value, so it can apply the change or revert it.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new NameStep(p1, element.GetName(), Target, value);
    }
}

/// <summary>
/// A change of the kind of a node's shape.
/// </summary>
[Serializable]
public partial class ShapeKindChange : StepFactoryBase
{
    /// <summary>The node whose element changed.</summary>
    internal readonly CompositeGraphElement element;

    /// <summary>The value before the change.</summary>
    internal readonly ShapeKind Target;

    /// <summary>The value after the change.</summary>
    internal readonly ShapeKind value;

    public ShapeKindChange(CompositeGraphElement element, ShapeKind oldValue, ShapeKind newValue)
    {
        this.element = element;
        this.Target = oldValue;
        this.value = newValue;
    }

    /// <summary>
    /// The shape kind is handled the same way: a value operation for the source and an old/new step for the sink.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new ShapeKindValue(element.GetName(), value);
    }

    /// <summary>
    /// The sink step takes the kind back and forth.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new ShapeKindStep(p1, element.GetName(), Target, value);
    }
}
