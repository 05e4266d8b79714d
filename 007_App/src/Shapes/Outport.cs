using System;
using System.Runtime.CompilerServices;
using System.Xml;
using App.Contracts;
using App.Model;
using XmlParsing;

namespace Shapes;

[Serializable]
public partial class SecondSetting : SettingBase
{
    /// <summary>
    /// The target must be a CompositeGraphElement; the dash style is applied to it through
    /// ShapeUpdates.
    /// </summary>
    public override void Accept(INamedItem p1)
    {
        ShapeUpdates.Apply((CompositeGraphElement)p1, new ChangeRegistry.WriteTextChild(this));
    }

    public override void WriteXml(XmlWriter p1)
    {
        // The dash style has its own writer rather than a plain WriteValue, so its XML layout is
        // set by XmlShapeWriter.
        XmlShapeWriter.WriteDashStyle(value, p1);
    }

    [SpecialName]
    public override IOperationReader Value() => reader;

    [SpecialName]
    public static IOperationReader DefaultValue() => reader;
}

[Serializable]
public partial class ValueSetting : SettingBase
{
    /// <summary>
    /// Name changes go through NameUpdates rather than ShapeUpdates, so this setting reaches the
    /// element's SetName and its events.
    /// </summary>
    public override void Accept(INamedItem p1)
    {
        NameUpdates.Apply((CompositeGraphElement)p1, new ChangeRegistry.ApplyNameValue(this));
    }

    public override void WriteXml(XmlWriter p1)
    {
        // The name is written as the element's plain text content.
        p1.WriteValue(value);
    }

    [SpecialName]
    public override IOperationReader Value() => reader;

    [SpecialName]
    public static IOperationReader DefaultValue() => reader;
}
