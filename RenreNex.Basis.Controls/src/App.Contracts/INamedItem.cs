/*
 * Describes a named item with an optional parent node and an optional next item, both given as
 * FSharpOption values.
 */
namespace App.Contracts
{
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface INamedItem
    {
        string Name();

        global::Microsoft.FSharp.Core.FSharpOption<global::App.Contracts.IDocumentNode> Parent();

        global::Microsoft.FSharp.Core.FSharpOption<global::App.Contracts.INamedItem> Next();
    }
}
