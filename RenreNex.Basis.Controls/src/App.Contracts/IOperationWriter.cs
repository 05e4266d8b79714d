namespace App.Contracts
{
    /// <summary>
    /// An operation that can be applied to a document node and written as XML.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IOperationWriter
    {
        /// <summary>
        /// Apply changes the node in place; WriteXml must write data that Reader can parse back.
        /// </summary>
        void Apply(global::App.Contracts.IDocumentNode node, global::App.Contracts.Marker marker);

        void WriteXml(global::System.Xml.XmlWriter writer);

        global::App.Contracts.IOperationReader Reader();
    }
}
