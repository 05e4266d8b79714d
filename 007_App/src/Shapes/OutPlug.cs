using System;
using App.Contracts;
using App.Model;

namespace Shapes;

[Serializable]
public partial class ValueSettingFactory : StepFactoryBase
{
    /// <summary>
    /// The source operation carries the new name, keyed by the element's name.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new ValueSetting(element.GetName(), value);
    }

    /// <summary>
    /// The sink step holds both Target and value, so it can apply the change or revert it.
    /// </summary>
    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new NameStep(p1, element.GetName(), Target, value);
    }
}

[Serializable]
public partial class ReaderFactory : StepFactoryBase
{
    /// <summary>
    /// The shape kind is handled the same way: a value operation for the source and an old/new step
    /// for the sink.
    /// </summary>
    public override IOperationWriter CreateSource()
    {
        return new ShapeKindValue(element.GetName(), value);
    }

    public override IPatchStep CreateSink(IDocumentNode p1)
    {
        return new ShapeKindStep(p1, element.GetName(), Target, value);
    }
}
