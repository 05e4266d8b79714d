using Microsoft.FSharp.Core;

namespace App.Events
{
    /// <summary>
    /// A node that stands for a variant of another.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface Variant
    {
    }
}
