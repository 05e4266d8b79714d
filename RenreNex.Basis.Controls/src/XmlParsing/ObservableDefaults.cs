/*
 * Exposes Default, a static property that returns AsyncDefaults.Context typed as ObservableBase.
 */
using Microsoft.FSharp.Core;

using App.Contracts;

namespace XmlParsing
{
    [CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    [AutoOpen]
    public static class ObservableDefaults
    {
        public static ObservableBase Default
        {
            get
            {
                return AsyncDefaults.Context;
            }
        }
    }
}
