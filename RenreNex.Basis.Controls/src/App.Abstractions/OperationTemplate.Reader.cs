using System.Xml;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Abstractions
{
    /// <summary>
    /// As a reader the template reads an "op" element: its name, the guid of the node it concerns
    /// and the value, which Build turns into the operation.
    /// </summary>
    public abstract partial class OperationTemplate<T>
    {
        string IOperationReader.Name()
        {
            return this.Name();
        }

        FSharpFunc<XmlReader, ParseResult<IOperationWriter>> IOperationReader.Parser()
        {
            return global::XmlParsing.XmlParser.Element<IOperationWriter>("op", global::XmlParsing.XmlDefaults.Default.Delay<IOperationWriter>(new global::XmlParsing.GraphSerializerSetup.TemplateNameReader<T>(this)));
        }
    }
}
