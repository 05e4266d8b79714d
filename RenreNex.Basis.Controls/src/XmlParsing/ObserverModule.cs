/*
 * Subscribes an F# handler to an ObservableSource by pairing it with an error handler that
 * rethrows, then passing that pair to source.fb.
 */
using System;

using Microsoft.FSharp.Core;

using App.Contracts;

namespace XmlParsing
{
    [CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    [CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
    [RequireQualifiedAccess]
    public static class ObserverModule
    {
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static void Subscribe<T>(FSharpFunc<T, Microsoft.FSharp.Core.Unit> handler, ObservableSource<T> source)
        {
            // A single shared instance serves every call, since the handler holds no state.
            FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> onError = ObserverModule.ThrowOnErrorHandler.Instance;
            source.fb.Invoke(new Tuple<FSharpFunc<T, Microsoft.FSharp.Core.Unit>, FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>(handler, onError));
        }

        [Serializable]
        internal sealed class ThrowOnErrorHandler : Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>
        {

            [System.Diagnostics.DebuggerNonUserCode]
            internal ThrowOnErrorHandler()
            {
            }

            public override Microsoft.FSharp.Core.Unit Invoke(Exception error)
            {
                // Any error delivered here surfaces as an exception thrown into the code that
                // invoked the handler, instead of being dropped.
                throw error;
            }

            internal static readonly ThrowOnErrorHandler Instance = new ThrowOnErrorHandler();
        }
    }
}
