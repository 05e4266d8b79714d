using System.Xml;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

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
  }
}
