/*
 * Runs arrays of unit simulations of one to five dimensions as one simulation, each item in index
 * order within the same run. Each overload for a higher dimension calls the overload one dimension
 * lower on each of its items, so an Array5 walks down to Array1 leaves. The order matters because
 * items may have effects that later items depend on.
 */
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace QualetoInterop
{
    public static partial class Mapper
    {
        /// <summary>
        /// Runs the actions of the array one after another, in the order of their indices.
        /// </summary>
        internal static Simulation<Unit> SequenceSimulations(Array1<Simulation<Unit>> x, Unit y) =>
            new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                // Every item is run with the same run value, one after another, before null (unit)
                // is returned.
                foreach (Simulation<Unit> item in x.Array)
                    new RunThenEmptyFn(item).Invoke(run);
                return null;
            }));

        internal static Simulation<Unit> SequenceSimulations(Array2<Simulation<Unit>> x, Unit y) =>
            new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                // The sequence for each inner array is rebuilt on every invocation and then run
                // with the same run.
                foreach (Array1<Simulation<Unit>> item in x.Array)
                    new RunThenSecondFn(SequenceSimulations(item, y)).Invoke(run);
                return null;
            }));

        internal static Simulation<Unit> SequenceSimulations(Array3<Simulation<Unit>> x, Unit y) =>
            new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                foreach (Array2<Simulation<Unit>> item in x.Array)
                    new RunThenThirdFn(SequenceSimulations(item, y)).Invoke(run);
                return null;
            }));

        internal static Simulation<Unit> SequenceSimulations(Array4<Simulation<Unit>> x, Unit y) =>
            new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                foreach (Array3<Simulation<Unit>> item in x.Array)
                    new RunThenFourthFn(SequenceSimulations(item, y)).Invoke(run);
                return null;
            }));

        internal static Simulation<Unit> SequenceSimulations(Array5<Simulation<Unit>> x, Unit y) =>
            new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                foreach (Array4<Simulation<Unit>> item in x.Array)
                    new RunThenFifthFn(SequenceSimulations(item, y)).Invoke(run);
                return null;
            }));
    }
}
