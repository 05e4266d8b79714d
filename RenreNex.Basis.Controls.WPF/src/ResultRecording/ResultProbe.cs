using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace ResultRecording
{
    /// <summary>
    /// A signal handler that records the texts of the values, as they are at the point it runs,
    /// into the row of the current run.
    /// </summary>
    [Serializable]
    internal sealed class ResultProbe<T> : FSharpFunc<T, Eventive<Unit>>
    {
        public FSharpOption<string[]>[] Rows;
        public ResultValue<string>[] Values;

        internal ResultProbe(FSharpOption<string[]>[] rows, ResultValue<string>[] values)
        {
            Rows = rows;
            Values = values;
        }

        public override Eventive<Unit> Invoke(T arg)
        {
            return new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(Record));
        }

        private Unit Record(Point point)
        {
            int runIndex = ParameterModule.RunIndex.Invoke.Invoke(point.Run);
            string[] row = new string[Values.Length];
            for (int i = 0; i < Values.Length; i++)
            {
                row[i] = Values[i].Data.Invoke.Invoke(point);
            }
            Rows[runIndex] = FSharpOption<string[]>.Some(row);
            return null;
        }
    }
}
