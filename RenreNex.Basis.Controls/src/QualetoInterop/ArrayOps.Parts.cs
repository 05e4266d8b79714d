/*
 * Index helpers for boxed arrays. GetElements goes down one dimension per index by calling
 * GetElement repeatedly. The other members wrap a boxed source and its index computations into
 * Simulation, Dynamics or Proc thunks, which choose the element when they run.
 */
using System.Linq;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ArrayOps
    {
        /// <summary>
        /// The element reached by taking the indices one after another, one a dimension.
        /// </summary>
        public static Boxed<T> GetElements<T>(Boxed<T> expr, int[] indices)
        {
            Boxed<T> result = expr;
            // Indices are applied left to right, the first one to the outermost dimension. An
            // empty indices array returns expr unchanged.
            foreach (int index in indices)
            {
                result = GetElement(result, index);
            }
            return result;
        }

        /// <summary>
        /// SimulationModule.OfArray combines the index simulations into one before the thunk
        /// receives them; the unit argument is not read.
        /// </summary>
        internal static Simulation<T> SimulationAt<T>(Boxed<Simulation<T>> source, Simulation<int>[] indices, Unit unit) =>
            new Simulation<T>(new SimulationApplyThunk<T>(source, SimulationModule.OfArray(indices)));

        /// <summary>
        /// At each point the index array is built again by evaluating every index dynamics at that
        /// point, so the chosen element can change over time.
        /// </summary>
        internal static Dynamics<T> DynamicsAt<T>(Boxed<Dynamics<T>> source, Dynamics<int>[] indices, Unit unit) =>
            new Dynamics<T>(new DynamicsApplyThunk<T>(source, new Dynamics<int[]>(FuncConvert.FromFunc<Point, int[]>(point => indices.Select(x => x.Invoke.Invoke(point)).ToArray()))));

        /// <summary>
        /// Stores the source, the index blocks and the input together, so the thunk can run the
        /// index blocks on that same input.
        /// </summary>
        internal static Proc<U> BlockProcAt<T, U>(Boxed<Block<T, U>> source, Block<T, int>[] indices, T input) =>
            new Proc<U>(new BlockRunArrayThunk<T, U>(source, indices, input));
    }
}
