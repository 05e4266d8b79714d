/*
 * Describes a keyed document node that holds two name-indexed dictionaries of named items,
 * children and attributes. It has add and remove methods for each dictionary, and a Clear method.
 */
namespace App.Contracts
{
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IDocumentNode
    {
        string Key();

        global::System.Collections.Generic.IDictionary<string, global::App.Contracts.INamedItem> Children();

        global::System.Collections.Generic.IDictionary<string, global::App.Contracts.INamedItem> Attributes();

        void AddChild(string name, global::App.Contracts.INamedItem item);

        void AddAttribute(string name, global::App.Contracts.INamedItem item);

        void RemoveChild(string name);

        void RemoveAttribute(string name);

        void Clear();
    }
}
