using System;

using Microsoft.FSharp.Core;

using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace App.Reporting
{
    /// <summary>
    /// Ignores its argument and gives the computation that reads the values as strings and stores
    /// them as the row of the current run.
    /// </summary>
    [Serializable]
    internal sealed class ResultsWriterFunc<T> : FSharpFunc<T, Eventive<Unit>>
    {
        public FSharpOption<string[]>[] Data;
        public ResultValue<string>[] Values;

        internal ResultsWriterFunc(FSharpOption<string[]>[] data, ResultValue<string>[] values)
        {
            this.Data = data;
            this.Values = values;
        }

        public override Eventive<Unit> Invoke(T arg)
        {
            return new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                string[] row = new string[this.Values.Length];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = this.Values[i].Data.Invoke.Invoke(p);
                }
                this.Data[ParameterModule.RunIndex.Invoke.Invoke(p.Run)] = FSharpOption<string[]>.Some(row);
                return null;
            }));
        }
    }
}
