using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Contracts;
using App.Model;
using XmlParsing;

namespace Shapes;

/// <summary>
/// The new outline dash of the element of the node under the key; None for a solid outline.
/// </summary>
[Serializable]
public partial class StrokeDashValue : PropertyValue
{
    internal static int InitState;
    internal static IOperationReader Template;
    internal readonly FSharpOption<FSharpList<double>> value;

    public StrokeDashValue(string key, FSharpOption<FSharpList<double>> value) : base(key)
    {
        this.value = value;
    }

    static StrokeDashValue()
    {
        ChangeRegistry.InitialState = 0;
        _ = ChangeRegistry.InitialState;
    }

    /// <summary>
    /// Deserialize casts the target to CompositeGraphElement, so passing any other INamedItem
    /// throws InvalidCastException before any change is applied.
    /// </summary>
    public override void Deserialize(INamedItem p1)
    {
        ShapeUpdates.Apply((CompositeGraphElement)p1, new ChangeRegistry.SetGroupFour(this));
    }

    /// <summary>
    /// The dash values are written as optional floats, so the XML form must match what the
    /// stroke-dash reader expects.
    /// </summary>
    public override void WriteValueXml(XmlWriter p1)
    {
        XmlShapeWriter.WriteOptionFloats(value, p1);
    }

    [SpecialName]
    public override IOperationReader DefaultValue() => Template;

    [SpecialName]
    public static IOperationReader SharedDefaultValue() => Template;
}
