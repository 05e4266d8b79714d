using App.Bases;
using Microsoft.FSharp.Core;

namespace App.Model
{
    /// <summary>
    /// The element that holds a nested graph: the graph it holds, and the node it stands for in the
    /// graph around it.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface ModelContext
    {
        GraphElementHolder GetNode();

        GraphNode GetElement();
    }
}
