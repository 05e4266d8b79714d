using System;
using App.Contracts;
using App.Model;

namespace Shapes;

[Serializable]
public partial class WriterFactory : StepFactoryBase
{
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

[Serializable]
public partial class CursorFactory : StepFactoryBase
{
    /// <summary>
    /// The stroke width is paired with StrokeWidthStep for undo and redo.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new StrokeWidthValue(element.GetName(), value);
    }

    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new StrokeWidthStep(p1, element.GetName(), Target, value);
    }
}

[Serializable]
public partial class ListFactory : StepFactoryBase
{
    /// <summary>
    /// The stroke dash source is FirstSetting, which writes its values as optional floats.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new FirstSetting(element.GetName(), value);
    }

    /// <summary>
    /// StrokeDashStep keeps Target and the new dash so undo can restore the earlier dash.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new StrokeDashStep(p1, element.GetName(), Target, value);
    }
}

[Serializable]
public partial class MapFactory : StepFactoryBase
{
    /// <summary>
    /// The dash style source is SecondSetting, and its sink is DashStyleStep.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new SecondSetting(element.GetName(), value);
    }

    /// <summary>
    /// The sink stores Target and the new dash style for undo and redo.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new DashStyleStep(p1, element.GetName(), Target, value);
    }
}
