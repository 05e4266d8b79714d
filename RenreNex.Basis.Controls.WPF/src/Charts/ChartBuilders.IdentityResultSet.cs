/*
 * A function on ResultSet that returns its argument unchanged. It holds no state, so one shared
 * Instance serves every caller.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto.Results;
    using System;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class IdentityResultSet : FSharpFunc<ResultSet, ResultSet>
        {
            internal IdentityResultSet()
            {
            }

            public override ResultSet Invoke(ResultSet results)
            {
                return results;
            }

            internal static readonly IdentityResultSet Instance = new IdentityResultSet();
        }
    }
}
