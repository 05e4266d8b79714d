/*
 * Returns the given ResultSet unchanged, so passing it applies no transformation. Like
 * IdentityResultSet, it holds no state and is kept as one shared Instance.
 */
namespace Charts
{
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto.Results;
    using System;

    internal static partial class ChartBuilders
    {
        [Serializable]
        internal sealed class PassThroughResultSet : FSharpFunc<ResultSet, ResultSet>
        {
            internal PassThroughResultSet()
            {
            }

            public override ResultSet Invoke(ResultSet results)
            {
                return results;
            }

            internal static readonly PassThroughResultSet Instance = new PassThroughResultSet();
        }
    }
}
