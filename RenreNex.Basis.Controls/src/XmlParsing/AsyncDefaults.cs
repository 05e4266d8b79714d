/*
 * Shared static state: a completed unit source built once by AsyncHelpers.Return, one
 * ObservableBase instance and an int counter.
 */
namespace XmlParsing
{
    internal static class AsyncDefaults
    {
        internal static readonly global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit> ZeroAsync = AsyncHelpers.Return<Microsoft.FSharp.Core.Unit>(null);
        internal static readonly global::App.Contracts.ObservableBase Context = new global::App.Contracts.ObservableBase();
        internal static int Counter;
    }
}
