/*
 * Enumerates, measures, maps, reduces and folds five-dimensional arrays (Array5), where the outer
 * layer has a start index and an array of Array4 items. The work is delegated to Array4Ops for the
 * inner dimensions. Plain values are combined at once through ReduceItems or Enumerable.Aggregate.
 * Values wrapped in Parameter, Simulation, Dynamics, Block, Eventive or per-transact functions are
 * turned into closure objects that combine when they are run. Several Build and BuildDynamics
 * overloads share an accumulator reference and a flag: a loop step writes each item into the
 * accumulator and sets the flag, and a later read step throws DefinitionError if the flag was
 * never set. So Reduce needs at least one item, while Fold starts from init and gives init back
 * for an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;

namespace QualetoInterop
{
    public static partial class ClosureFactory2
    {
        /// <summary>
        /// Flattens the items in index order by handing each outer Array4 to Array4Ops.Items;
        /// SelectMany is deferred, so nothing is read until the sequence is enumerated.
        /// </summary>
        internal static IEnumerable<T> Items<T>(Array5<T> array) => array.Array.SelectMany(Array4Ops.Items);

        /// <summary>
        /// The one-dimensional rows of the array, in order.
        /// </summary>
        internal static IEnumerable<Array1<T>> Rows<T>(Array5<T> array) =>
            array.Array.SelectMany(x => x.Array).SelectMany(x => x.Array).SelectMany(x => x.Array);

        /// <summary>
        /// Combines the items from the first to the last; there must be one at least.
        /// </summary>
        internal static T ReduceItems<T>(Func<T, T, T> combine, IEnumerable<T> items)
        {
            // A separate flag is kept because default(T) may be a real item value, so result alone
            // cannot tell whether anything was seen.
            bool first = true;
            T result = default(T);
            foreach (T item in items)
            {
                // The first item becomes the result unchanged and each later one is combined into
                // it, e.g. items 1, 2, 3 with addition give 1, then 3, then 6.
                result = first ? item : combine(result, item);
                first = false;
            }
            // Still true only when the sequence was empty, which has no defined reduction.
            if (first)
                throw new DefinitionError("The array has zero length.");
            return result;
        }

        /// <summary>
        /// Each of these lifts a plain value into one computation kind through that kind's constant
        /// closure type.
        /// </summary>
        internal static Parameter<T> ParameterOf<T>(T value) => new Parameter<T>(new ConstantRunValue<T>(value));

        internal static Simulation<T> SimulationOf<T>(T value) => new Simulation<T>(new ConstantRunOutput<T>(value));

        internal static Dynamics<T> DynamicsOf<T>(T value) => new Dynamics<T>(new ConstantPointValue<T>(value));

        internal static Eventive<T> EventiveOf<T>(T value) => new Eventive<T>(new ConstantPointFunc<T>(value));

        /// <summary>
        /// Maps the identity block with a function that ignores its input, so the block takes any V
        /// and yields value.
        /// </summary>
        internal static Block<V, T> BlockOf<V, T>(T value) =>
            BlockModule.Map<V, T, V>(FuncConvert.FromFunc<V, T>(x => value), BlockModule.Identity<V>());

        /// <summary>
        /// The label of an item of the array, its index in brackets.
        /// </summary>
        internal static string C<T>(Array5<T> values, int index) => "[" + (values.StartIndex + index) + "]";

        /// <summary>
        /// Dimension 0 is the outer layer: (StartIndex, outer length). Deeper dimensions are read
        /// from the first outer item alone, e.g. dim 2 becomes Array4Ops.Bounds(first item, 1), so
        /// an empty outer array has nothing to inspect and throws.
        /// </summary>
        internal static Tuple<int, int> Bounds<T>(Array5<T> array, int dim)
        {
            if (dim == 0)
                return Tuple.Create(array.StartIndex, array.Array.Length);
            if (array.Array.Length == 0)
                throw new DefinitionError("The array has zero length.");
            return Array4Ops.Bounds(array.Array[0], dim - 1);
        }

        /// <summary>The length of the array in the given dimension.</summary>
        public static int StartIndexAt<T>(Array5<T> array, int dim) => Bounds(array, dim).Item2;

        /// <summary>The lowest index of the array in the given dimension.</summary>
        public static int EndIndexAt<T>(Array5<T> array, int dim) => Bounds(array, dim).Item1;

        /// <summary>The highest index of the array in the given dimension.</summary>
        public static int LowerBoundAt<T>(Array5<T> array, int dim)
        {
            // Item1 is the lowest index and Item2 the length in that dimension.
            Tuple<int, int> bounds = Bounds(array, dim);
            // Example for dim 0: start index 1 and length 3 give 1 + 3 - 1 = 3.
            return bounds.Item1 + bounds.Item2 - 1;
        }

        /// <summary>
        /// Enumerates every item across all dimensions, so the cost grows with the total size.
        /// </summary>
        public static int Count<T>(Array5<T> array) => Items(array).Count();

        /// <summary>
        /// Keeps the outer start index and maps each Array4 item with Array4Ops.Map.
        /// </summary>
        public static Array5<U> Map<T, U>(FSharpFunc<T, U> f, Array5<T> array) =>
            new Array5<U>(array.StartIndex, array.Array.Select(x => Array4Ops.Map(f, x)).ToArray());

        public static Array5<V> Map2<T, U, V>(FSharpFunc<T, FSharpFunc<U, V>> f, Array5<T> first, Array5<U> second)
        {
            // Only the outer start index and outer length are compared here; the inner dimensions
            // are left to Array4Ops.Map2.
            if (first.StartIndex != second.StartIndex || first.Array.Length != second.Array.Length)
                throw new DefinitionError("The arrays have different bounds.");
            // Items are paired by their outer position i, which matches because both arrays have
            // the same start and length.
            return new Array5<V>(first.StartIndex, first.Array.Select((x, i) => Array4Ops.Map2(f, x, second.Array[i])).ToArray());
        }

        /// <summary>The array of the given items, the first of them at the given index.</summary>
        public static Array5<T> FromArray<T>(int startIndex, Boxed<T>[] items) =>
            new Array5<T>(startIndex, items.Select(x => ((Boxed<T>.Array4Case)x).Item).ToArray());

        /// <summary>One result source an item, named by its index as in "name[2]".</summary>
        public static ResultSource CreateResultSource<T>(string name, Array5<T> array, ResultId id, FSharpFunc<string, FSharpFunc<T, FSharpFunc<ResultId, ResultSource>>> f)
        {
            // The factory holds the name, array, id and naming function, so each item source can
            // be built from its position alone.
            var items = new ResultSourceFactory<T>(name, array, id, f);
            // Builds one source per outer item, with its position i, and then joins them under the
            // array's name and id.
            return ResultSourceModule.FromArray(name, array.Array.Select((x, i) => items.Invoke(i, x)).ToArray(), id);
        }

        /// <summary>
        /// Throws DefinitionError through ReduceItems when the array has no items; InvokeFast
        /// applies the curried m to both arguments in one call.
        /// </summary>
        public static T Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<T> array) =>
            ReduceItems((x, y) => FSharpFunc<T, T>.InvokeFast(m, x, y), Items(array));

        /// <summary>
        /// Combines the parameters themselves with Lift2, so no parameter value is computed here.
        /// </summary>
        public static Parameter<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<Parameter<T>> array) =>
            ReduceItems((x, y) => ParameterModule.Lift2(m, x, y), Items(array));

        /// <summary>
        /// The combining happens only when the returned simulation runs; the closure object
        /// receives m and the whole array.
        /// </summary>
        public static Simulation<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<Simulation<T>> array) =>
            new Simulation<T>(new Array5Computation<T>(m, array));

        public static Dynamics<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<Dynamics<T>> array) =>
            new Dynamics<T>(new Array5Dynamics<T>(m, array));

        public static Block<V, T> Reduce<T, V>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<Block<V, T>> array) =>
            new Block<V, T>(new BlockProcStarter<T, V>(m, array));

        public static Eventive<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>> array, Transact<FSharpMap<string, object>> transact) =>
            new Eventive<T>(new TransactRouteClosure<T>(m, array, transact));

        /// <summary>
        /// Each invocation at a point starts with a fresh accumulator and flag, so separate points
        /// never see each other's partial result.
        /// </summary>
        public static Eventive<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>> array, Transact<FSharpMap<string, object>> first, Transact<FSharpMap<string, object>> second) =>
            new Eventive<T>(FuncConvert.FromFunc<Point, T>(point =>
            {
                var accumulator = new FSharpRef<T>(default(T));
                var flag = new FSharpRef<bool>(false);
                // Every row's handler shares the same accumulator and flag, so the reduction
                // continues across rows in order.
                foreach (var row in Rows(array))
                    new TransactSequenceHandler<T>(m, Tuple.Create(first, second), accumulator, flag, row.Array).Invoke(point);
                // The flag is still false only if no row held an item.
                if (!flag.contents)
                    throw new DefinitionError("The array has zero length.");
                return accumulator.contents;
            }));

        /// <summary>
        /// Aggregate starts from init, so an empty array gives init and never throws.
        /// </summary>
        public static T Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array5<U> array) =>
            Items(array).Aggregate(init, (x, y) => FSharpFunc<T, U>.InvokeFast(m, x, y));

        public static Parameter<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array5<Parameter<U>> array) =>
            new Parameter<T>(new Array5ParameterRunner<T, U>(m, init, array));

        public static Simulation<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array5<Simulation<U>> array) =>
            new Simulation<T>(new Array5SimulationRunner<T, U>(m, init, array));

        public static Dynamics<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array5<Dynamics<U>> array) =>
            new Dynamics<T>(new Array5DynamicsRunner<T, U>(m, init, array));

        /// <summary>
        /// The input passes the blocks one after another, each result folded into the state.
        /// </summary>
        public static Block<V, T> Fold<T, U, V>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array5<Block<V, U>> array) =>
            new Block<V, T>(FuncConvert.FromFunc<Tuple<V, ProcId, ContParams<T>, Point>, Unit>(args =>
            {
                // Created inside the block body, so each start of the block folds into its own
                // state, beginning at init.
                var state = new FSharpRef<T>(init);
                // Runs the blocks in order on the same input, and each result is folded into state
                // by ProcBindWithRef before the next block starts.
                Proc<Unit> body = ProcWorkflow.proc.For(Items(array), FuncConvert.FromFunc<Block<V, U>, Proc<Unit>>(block =>
                    new Proc<Unit>(new ProcBindWithRef<T, U>(m, state, BlockModule.Run(args.Item1, block)))));
                // After the body finishes, the process reads state and yields it as the block's
                // result.
                var process = new Proc<T>(new ProcSuspendBindClosure<T>(body, new Proc<T>(new TryReadRefClosure<T>(state))));
                // Runs the composed process with the caller's process id, continuations and point.
                return process.Invoke.Invoke(Tuple.Create(args.Item2, args.Item3, args.Item4));
            }));

        public static Eventive<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array5<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<U>>> array, Transact<FSharpMap<string, object>> transact) =>
            new Eventive<T>(new TransactArrayStep5<T, U>(m, init, array, transact));

        public static Eventive<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array5<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<U>>> array, Transact<FSharpMap<string, object>> first, Transact<FSharpMap<string, object>> second) =>
            new Eventive<T>(new TuplePairArrayStep5<T, U>(m, init, array, Tuple.Create(first, second)));

        /// <summary>
        /// The simulations are run in order; the first value starts the result and each later one
        /// is combined into it.
        /// </summary>
        internal static Simulation<T> Build<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<Simulation<T>> array, Unit unit)
        {
            // The accumulator and flag are shared by the loop, which writes each item, and the
            // reader, which runs after it in the sequence.
            var accumulator = new FSharpRef<T>(default(T));
            var flag = new FSharpRef<bool>(false);
            return new Simulation<T>(new SimulationSequence<T>(new Simulation<Unit>(new Array4Loop<T>(m, accumulator, flag, array.Array)), new Simulation<T>(new RefComputation<T>(accumulator, flag))));
        }

        internal static Dynamics<T> Build<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<Dynamics<T>> array, Unit unit)
        {
            var accumulator = new FSharpRef<T>(default(T));
            var flag = new FSharpRef<bool>(false);
            return new Dynamics<T>(new DynamicsSequence<T>(new Dynamics<Unit>(new Array4DynamicsLoop<T>(m, accumulator, flag, array.Array)), new Dynamics<T>(new RefDynamics<T>(accumulator, flag))));
        }

        /// <summary>
        /// Runs after the loop; the flag is false only when the array gave no items.
        /// </summary>
        internal static Simulation<T> Build<T>(FSharpRef<T> accumulator, FSharpRef<bool> flag, Unit unit)
        {
            if (!flag.contents)
                throw new DefinitionError("The array has zero length.");
            return new Simulation<T>(new RefRead<T>(accumulator));
        }

        /// <summary>
        /// Wraps the reference's contents at the time of this call.
        /// </summary>
        internal static Simulation<T> Build<T>(FSharpRef<T> reference, Unit unit) => new Simulation<T>(new ConstantSimulation<T>(reference.contents));

        internal static Simulation<Unit> Build<T>(FSharpFunc<T, FSharpFunc<T, T>> m, FSharpRef<T> accumulator, FSharpRef<bool> flag, T value)
        {
            // The first item is stored as is and later ones are combined; e.g. with max over 3, 7,
            // 5 the accumulator holds 3, then 7, then 7.
            accumulator.contents = flag.contents ? FSharpFunc<T, T>.InvokeFast(m, accumulator.contents, value) : value;
            flag.contents = true;
            return new Simulation<Unit>(new ConstantRun<Unit>(null));
        }

        internal static Dynamics<T> BuildDynamics<T>(FSharpRef<T> accumulator, FSharpRef<bool> flag, Unit unit)
        {
            // Same empty check as the Simulation read step, for the Dynamics sequence.
            if (!flag.contents)
                throw new DefinitionError("The array has zero length.");
            return new Dynamics<T>(new RefDynamic<T>(accumulator));
        }

        internal static Dynamics<T> BuildDynamics<T>(FSharpRef<T> reference, Unit unit) => new Dynamics<T>(new ConstantDynamics<T>(reference.contents));

        internal static Dynamics<Unit> BuildDynamics<T>(FSharpFunc<T, FSharpFunc<T, T>> m, FSharpRef<T> accumulator, FSharpRef<bool> flag, T value)
        {
            // Same write rule as the Simulation step: the first value is stored and later ones are
            // combined through m.
            accumulator.contents = flag.contents ? FSharpFunc<T, T>.InvokeFast(m, accumulator.contents, value) : value;
            flag.contents = true;
            return new Dynamics<Unit>(new ConstantDynamics<Unit>(null));
        }

        /// <summary>
        /// The simulations are run in order, each value folded into the state that starts at init.
        /// </summary>
        internal static Simulation<TState> A<TState, TItem>(FSharpFunc<TState, FSharpFunc<TItem, TState>> m, TState init, Array5<Simulation<TItem>> array, Unit unit)
        {
            // Starts at init, so an empty array yields init; the writer folds each item in, and
            // the reader then returns the final state.
            var accumulator = new FSharpRef<TState>(init);
            return new Simulation<TState>(new SequencedSimulation<TState>(new Simulation<Unit>(new Array4SimulationWriter<TState, TItem>(m, accumulator, array.Array)), new Simulation<TState>(new RefSimulationReader<TState>(accumulator))));
        }

        internal static Dynamics<TState> A<TState, TItem>(FSharpFunc<TState, FSharpFunc<TItem, TState>> m, TState init, Array5<Dynamics<TItem>> array, Unit unit) =>
            new Dynamics<TState>(FuncConvert.FromFunc<Point, TState>(point =>
            {
                // A fresh accumulator at each point keeps points independent.
                var accumulator = new FSharpRef<TState>(init);
                new Array4DynamicsWriter<TState, TItem>(m, accumulator, array.Array).Invoke(point);
                return accumulator.contents;
            }));

        internal static Simulation<Unit> A<TState, TItem>(FSharpFunc<TState, FSharpFunc<TItem, TState>> m, FSharpRef<TState> accumulator, TItem item)
        {
            // One fold step: the new state is m applied to the current state and the item.
            accumulator.contents = FSharpFunc<TState, TItem>.InvokeFast(m, accumulator.contents, item);
            return new Simulation<Unit>(new ConstantRunOutput<Unit>(null));
        }

        /// <summary>
        /// Builds the process that reduces the block results for the given input with m.
        /// </summary>
        internal static Proc<T> A<T, TInput>(FSharpFunc<T, FSharpFunc<T, T>> m, Array5<Block<TInput, T>> blocks, TInput input) =>
            new Proc<T>(new BlockStartClosure<T, TInput>(m, blocks, input));

        /// <summary>
        /// Wraps the reference's contents at the time of this call.
        /// </summary>
        internal static Simulation<T> B<T>(FSharpRef<T> reference, Unit unit) => new Simulation<T>(new ConstantRunOutput<T>(reference.contents));

        internal sealed partial class ProcBindWithRef<TState, TItem>
        {
            /// <summary>
            /// The fold function: it takes the current value of Ref and the item that Proc
            /// produces, and its result is stored back into Ref.
            /// </summary>
            public FSharpFunc<TState, FSharpFunc<TItem, TState>> Bind;

            /// <summary>
            /// Shared with the enclosing Fold, which reads it after all the blocks have run.
            /// </summary>
            public FSharpRef<TState> Ref;

            public Proc<TItem> Proc;
        }

        internal sealed partial class Array4DynamicsWriter<TState, TItem>
        {
            /// <summary>
            /// Holds the fold function, the accumulator shared with the caller, and the outer
            /// Array4 items to be folded in order.
            /// </summary>
            internal Array4DynamicsWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<Array4<Dynamics<TItem>>> results)
            {
                Combiner = combiner;
                Accumulator = accumulator;
                Results = results;
            }
        }
    }
}
