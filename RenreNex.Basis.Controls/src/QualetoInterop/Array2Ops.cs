/*
 * Gives arrays whose items are one-dimensional arrays the same operations as the one-dimensional
 * version, handing each row to Array1Ops. Items flattens the rows one after another, so Count,
 * Reduce and Fold see every item in row-major order. Map, Map2 and CreateResultSource rebuild the
 * outer array with its own start index and process each row with the matching Array1Ops method.
 * Bounds answers dimension 0 from the outer array and passes any other dimension, less one, to the
 * first row, so inner bounds are those of that row.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;

namespace QualetoInterop
{
    /// <summary>
    /// The operations on two-dimensional arrays behind ArrayOps; ClosureFactory2 holds the five-dimensional ones.
    /// </summary>
    internal static class Array2Ops
    {
        /// <summary>
        /// SelectMany joins the rows in order: rows [a, b] and [c] yield a, b, c. Rows of different
        /// lengths are flattened as they are.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<T> Items<T>(Array2<T> array) => array.Array.SelectMany(Array1Ops.Items);

        /// <summary>The start index and the length of the array in the given dimension.</summary>
        internal static Tuple<int, int> Bounds<T>(Array2<T> array, int dim)
        {
            // Dimension 0 is the outer array of rows.
            if (dim == 0)
                return Tuple.Create(array.StartIndex, array.Array.Length);
            // Other dimensions are read from the first row, so an outer array with no rows throws
            // here, before the dimension itself is checked.
            if (array.Array.Length == 0)
                throw new DefinitionError("The array has zero length.");
            // dim - 1 turns dimension 1 into the row's dimension 0; dimension 2 or more, or a
            // negative one, reaches Array1Ops.Bounds as a nonzero value and throws there.
            return Array1Ops.Bounds(array.Array[0], dim - 1);
        }

        /// <summary>The length of the array in the given dimension.</summary>
        public static int StartIndexAt<T>(Array2<T> array, int dim) => Bounds(array, dim).Item2;

        /// <summary>The lowest index of the array in the given dimension.</summary>
        public static int EndIndexAt<T>(Array2<T> array, int dim) => Bounds(array, dim).Item1;

        /// <summary>The highest index of the array in the given dimension.</summary>
        public static int LowerBoundAt<T>(Array2<T> array, int dim)
        {
            // For dimension 1 the pair comes from the first row, so the result is that row's
            // highest index.
            Tuple<int, int> bounds = Bounds(array, dim);
            // With outer start 1 and 3 rows the result is 1 + 3 - 1 = 3.
            return bounds.Item1 + bounds.Item2 - 1;
        }

        /// <summary>
        /// Counts items across all rows, not rows: rows of lengths 2 and 3 give 5.
        /// </summary>
        public static int Count<T>(Array2<T> array) => Items(array).Count();

        /// <summary>
        /// The outer start index is kept, and each row keeps its own start index through
        /// Array1Ops.Map.
        /// </summary>
        public static Array2<U> Map<T, U>(FSharpFunc<T, U> f, Array2<T> array) =>
            new Array2<U>(array.StartIndex, array.Array.Select(x => Array1Ops.Map(f, x)).ToArray());

        public static Array2<V> Map2<T, U, V>(FSharpFunc<T, FSharpFunc<U, V>> f, Array2<T> first, Array2<U> second)
        {
            // Only the outer bounds are compared here; a pair of rows with different bounds throws
            // from Array1Ops.Map2 when that pair is mapped.
            if (first.StartIndex != second.StartIndex || first.Array.Length != second.Array.Length)
                throw new DefinitionError("The arrays have different bounds.");
            // Rows are paired by position i, as items are in the one-dimensional case.
            return new Array2<V>(first.StartIndex, first.Array.Select((x, i) => Array1Ops.Map2(f, x, second.Array[i])).ToArray());
        }

        /// <summary>The array of the given items, the first of them at the given index.</summary>
        public static Array2<T> FromArray<T>(int startIndex, Boxed<T>[] items) =>
            new Array2<T>(startIndex, items.Select(x => ((Boxed<T>.Array1Case)x).Item).ToArray());

        /// <summary>One result source an item, named by its index as in "name[2]".</summary>
        public static ResultSource CreateResultSource<T>(string name, Array2<T> array, ResultId id, FSharpFunc<string, FSharpFunc<T, FSharpFunc<ResultId, ResultSource>>> f) =>
            ResultSourceModule.FromArray(name, array.Array.Select((x, i) => Array1Ops.CreateResultSource(name + "[" + (array.StartIndex + i) + "]", x, id, f)).ToArray(), id);

        /// <summary>
        /// Reduces over the flattened items as one sequence, not row by row, so m sees every item
        /// in row-major order.
        /// </summary>
        public static T Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array2<T> array) =>
            ClosureFactory2.ReduceItems((x, y) => FSharpFunc<T, T>.InvokeFast(m, x, y), Items(array));

        /// <summary>
        /// Parameters from all rows are merged with ParameterModule.Lift2.
        /// </summary>
        public static Parameter<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array2<Parameter<T>> array) =>
            ClosureFactory2.ReduceItems((x, y) => ParameterModule.Lift2(m, x, y), Items(array));

        /// <summary>
        /// Simulations from all rows are merged with SimulationModule.Lift2.
        /// </summary>
        public static Simulation<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array2<Simulation<T>> array) =>
            ClosureFactory2.ReduceItems((x, y) => SimulationModule.Lift2(m, x, y), Items(array));

        /// <summary>
        /// Dynamics from all rows are merged with DynamicsModule.Lift2.
        /// </summary>
        public static Dynamics<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array2<Dynamics<T>> array) =>
            ClosureFactory2.ReduceItems((x, y) => DynamicsModule.Lift2(m, x, y), Items(array));

        /// <summary>
        /// Blocks from all rows, sharing input type V, are merged with BlockModule.Lift2 in
        /// row-major order.
        /// </summary>
        public static Block<V, T> Reduce<T, V>(FSharpFunc<T, FSharpFunc<T, T>> m, Array2<Block<V, T>> array) =>
            ClosureFactory2.ReduceItems((x, y) => BlockModule.Lift2<T, T, T, V>(m, x, y), Items(array));

        /// <summary>
        /// Every function in every row is invoked with the same transact before the results are
        /// merged.
        /// </summary>
        public static Eventive<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array2<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>> array, Transact<FSharpMap<string, object>> transact) =>
            ClosureFactory2.ReduceItems((x, y) => EventiveModule.Lift2(m, x, y), Items(array).Select(f => f.Invoke(transact)));

        /// <summary>
        /// As the overload above, with the one pair of transacts passed to every function.
        /// </summary>
        public static Eventive<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array2<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>> array, Transact<FSharpMap<string, object>> first, Transact<FSharpMap<string, object>> second) =>
            ClosureFactory2.ReduceItems((x, y) => EventiveModule.Lift2(m, x, y), Items(array).Select(f => f.Invoke(Tuple.Create(first, second))));

        /// <summary>
        /// Folds over the flattened items: rows [1, 2] and [3] with + and init 0 give 6, and an
        /// array with no items, or only empty rows, returns init.
        /// </summary>
        public static T Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array2<U> array) =>
            Items(array).Aggregate(init, (x, y) => FSharpFunc<T, U>.InvokeFast(m, x, y));

        /// <summary>
        /// The wrapped init seeds the fold, so with no items the result is that wrapped init.
        /// </summary>
        public static Parameter<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array2<Parameter<U>> array) =>
            Items(array).Aggregate(ClosureFactory2.ParameterOf(init), (x, y) => ParameterModule.Lift2(m, x, y));

        /// <summary>
        /// Seeded with init wrapped by SimulationOf.
        /// </summary>
        public static Simulation<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array2<Simulation<U>> array) =>
            Items(array).Aggregate(ClosureFactory2.SimulationOf(init), (x, y) => SimulationModule.Lift2(m, x, y));

        /// <summary>
        /// Seeded with init wrapped by DynamicsOf.
        /// </summary>
        public static Dynamics<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array2<Dynamics<U>> array) =>
            Items(array).Aggregate(ClosureFactory2.DynamicsOf(init), (x, y) => DynamicsModule.Lift2(m, x, y));

        /// <summary>
        /// The seed block is built for input type V so it can be merged with the item blocks of
        /// every row.
        /// </summary>
        public static Block<V, T> Fold<T, U, V>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array2<Block<V, U>> array) =>
            Items(array).Aggregate(ClosureFactory2.BlockOf<V, T>(init), (x, y) => BlockModule.Lift2<T, U, T, V>(m, x, y));

        /// <summary>
        /// Functions are invoked with transact during the fold, row by row in index order.
        /// </summary>
        public static Eventive<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array2<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<U>>> array, Transact<FSharpMap<string, object>> transact) =>
            Items(array).Aggregate(ClosureFactory2.EventiveOf(init), (x, f) => EventiveModule.Lift2(m, x, f.Invoke(transact)));

        /// <summary>
        /// Same fold, with the pair of transacts passed to every function.
        /// </summary>
        public static Eventive<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array2<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<U>>> array, Transact<FSharpMap<string, object>> first, Transact<FSharpMap<string, object>> second) =>
            Items(array).Aggregate(ClosureFactory2.EventiveOf(init), (x, f) => EventiveModule.Lift2(m, x, f.Invoke(Tuple.Create(first, second))));
    }
}
