using System;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
    /// <summary>
    /// A deferred computation: run it with a (success, error) continuation pair and it calls
    /// exactly one of them.
    /// </summary>
    [Serializable]
    public sealed class ObservableSource<T>
    {
        internal readonly FSharpFunc<Tuple<FSharpFunc<T, Unit>, FSharpFunc<Exception, Unit>>, Unit> fb;

        private ObservableSource(FSharpFunc<Tuple<FSharpFunc<T, Unit>, FSharpFunc<Exception, Unit>>, Unit> run)
        {
            this.fb = run;
        }

        internal static ObservableSource<T> fc(FSharpFunc<Tuple<FSharpFunc<T, Unit>, FSharpFunc<Exception, Unit>>, Unit> run)
        {
            return new ObservableSource<T>(run);
        }
    }
}
