namespace App.Contracts
{
    /// <summary>
    /// Reads an operation from the XML data.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IOperationReader
    {
        string Name();

        /// <summary>
        /// The parser takes an XmlReader positioned on the operation and returns a parse result
        /// wrapping the rebuilt writer.
        /// </summary>
        global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlReader, global::App.Contracts.ParseResult<global::App.Contracts.IOperationWriter>> Parser();
    }
}
