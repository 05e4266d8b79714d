using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Microsoft.FSharp.Core;
using App.Contracts;
using App.Model;
using XmlParsing;

namespace Shapes;

/// <summary>
/// The new fill of the element of the node under the key; None for no fill.
/// </summary>
[Serializable]
public partial class FillValue : PropertyValue
{
    internal static int InitState;
    internal static IOperationReader Template;
    internal readonly FSharpOption<Brush> value;

    public FillValue(string key, FSharpOption<Brush> value) : base(key)
    {
        this.value = value;
    }

    static FillValue()
    {
        ChangeRegistry.InitialState = 0;
        _ = ChangeRegistry.InitialState;
    }

    /// <summary>
    /// The target must be a CompositeGraphElement; the fill is applied to its shape through
    /// ShapeUpdates.
    /// </summary>
    public override void Deserialize(INamedItem p1)
    {
        ShapeUpdates.Apply((CompositeGraphElement)p1, new ChangeRegistry.WriteTextChild(this));
    }

    public override void WriteValueXml(XmlWriter p1)
    {
        // The fill is written as an optional colour, the form the "fill" reader takes.
        XmlShapeWriter.WriteOptionColor(value, p1);
    }

    [SpecialName]
    public override IOperationReader DefaultValue() => Template;

    [SpecialName]
    public static IOperationReader SharedDefaultValue() => Template;
}

/// <summary>
/// The new name of the named element of the node under the key.
/// </summary>
[Serializable]
public partial class NameValue : PropertyValue
{
    internal static int InitState;
    internal static IOperationReader Template;
    internal readonly string value;

    public NameValue(string key, string value) : base(key)
    {
        this.value = value;
    }

    static NameValue()
    {
        ChangeRegistry.InitialState = 0;
        _ = ChangeRegistry.InitialState;
    }

    /// <summary>
    /// Name changes go to the node's NamedItem rather than its shape, so this setting reaches the
    /// element's SetName and its events.
    /// </summary>
    public override void Deserialize(INamedItem p1)
    {
        ShapeUpdates.Apply((CompositeGraphElement)p1, new ChangeRegistry.ApplyNameValue(this));
    }

    public override void WriteValueXml(XmlWriter p1)
    {
        // The name is written as the element's plain text content.
        p1.WriteValue(value);
    }

    [SpecialName]
    public override IOperationReader DefaultValue() => Template;

    [SpecialName]
    public static IOperationReader SharedDefaultValue() => Template;
}
