using System.Xml;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Contracts;

namespace XmlParsing {
  public static partial class XmlShapeWriter {
    /// <summary>
    /// None is written as an empty "no-items" element, Some as an "items" element with one "item"
    /// child a value, the layout ValueReaders.ReadOptionItems reads.
    /// </summary>
    [CompilationSourceName("writeOption")]
    public static void WriteOption<T>(FSharpOption<FSharpList<T>> values, FSharpFunc<T, string> format, XmlWriter writer) {
      if (values == null) {
        writer.WriteStartElement("no-items");
        writer.WriteEndElement();
        return;
      }
      writer.WriteStartElement("items");
      foreach (T item in values.Value) {
        writer.WriteElementString("item", format.Invoke(item));
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// A colour as a "color" element with its r, g, b and a channels, the layout ReadColor reads.
    /// </summary>
    [CompilationSourceName("writeColor")]
    public static void WriteColor(Brush color, XmlWriter writer) {
      writer.WriteStartElement("color");
      writer.WriteElementString("r", XmlConvert.ToString(color.MinX));
      writer.WriteElementString("g", XmlConvert.ToString(color.MinY));
      writer.WriteElementString("b", XmlConvert.ToString(color.MaxX));
      writer.WriteElementString("a", XmlConvert.ToString(color.MaxY));
      writer.WriteEndElement();
    }

    /// <summary>
    /// None is written as an empty "no-color" element and Some as a "color" element, the two
    /// forms ReadOptionColor accepts.
    /// </summary>
    [CompilationSourceName("writeOptionColor")]
    public static void WriteOptionColor(FSharpOption<Brush> color, XmlWriter writer) {
      if (color == null) {
        writer.WriteStartElement("no-color");
        writer.WriteEndElement();
        return;
      }
      WriteColor(color.Value, writer);
    }
  }
}
