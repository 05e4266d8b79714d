/*
 * Describes a producer that reports readiness and completeness, creates an operation writer and
 * builds a patch step for a given document node.
 */
namespace App.Contracts
{
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IOperationSource
    {
        bool IsReady();

        bool IsComplete();

        global::App.Contracts.IOperationWriter Create();

        global::App.Contracts.IPatchStep CreateFor(global::App.Contracts.IDocumentNode node);
    }
}
