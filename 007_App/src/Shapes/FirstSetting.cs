using System;
using System.Runtime.CompilerServices;
using System.Xml;
using App.Contracts;
using App.Model;
using XmlParsing;

namespace Shapes;

[Serializable]
public partial class FirstSetting : SettingBase
{
    /// <summary>
    /// Accept casts the target to CompositeGraphElement, so passing any other INamedItem throws
    /// InvalidCastException before any change is applied.
    /// </summary>
    public override void Accept(INamedItem p1)
    {
        ShapeUpdates.Apply((CompositeGraphElement)p1, new ChangeRegistry.SetGroupFour(this));
    }

    /// <summary>
    /// The dash values are written as optional floats, so the XML form must match what the
    /// stroke-dash reader expects.
    /// </summary>
    public override void WriteXml(XmlWriter p1)
    {
        XmlShapeWriter.WriteOptionFloats(value, p1);
    }

    [SpecialName]
    public override IOperationReader Value() => reader;

    [SpecialName]
    public static IOperationReader DefaultValue() => reader;
}
