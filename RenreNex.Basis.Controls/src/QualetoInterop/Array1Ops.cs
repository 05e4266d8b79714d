/*
 * Gives a one-dimensional array (a start index plus a backing .NET array) its bounds queries,
 * mapping, boxed-item conversion, result-source naming, reductions and folds. Bounds turns a
 * dimension into a (start, length) pair, and the index accessors read from that pair. Items
 * exposes the backing array, so Count, Reduce and Fold walk the items in index order. Reduce and
 * Fold repeat one pattern for plain values and for Parameter, Simulation, Dynamics, Block and
 * Eventive values, combining items through the matching module's Lift2. The Eventive overloads
 * first apply each stored function to the given transact or pair of transacts.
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
    /// The operations on one-dimensional arrays behind ArrayOps; ClosureFactory2 holds the five-dimensional ones.
    /// </summary>
    internal static class Array1Ops
    {
        /// <summary>
        /// Returns the backing array itself, so items come out in index order from StartIndex;
        /// Array2Ops flattens its rows through this method.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<T> Items<T>(Array1<T> array) => array.Array;

        /// <summary>The start index and the length of the array in the given dimension.</summary>
        internal static Tuple<int, int> Bounds<T>(Array1<T> array, int dim) =>
            dim == 0 ? Tuple.Create(array.StartIndex, array.Array.Length) : throw new DefinitionError("Illegal array dimension.");

        /// <summary>The length of the array in the given dimension.</summary>
        public static int StartIndexAt<T>(Array1<T> array, int dim) => Bounds(array, dim).Item2;

        /// <summary>The lowest index of the array in the given dimension.</summary>
        public static int EndIndexAt<T>(Array1<T> array, int dim) => Bounds(array, dim).Item1;

        /// <summary>The highest index of the array in the given dimension.</summary>
        public static int LowerBoundAt<T>(Array1<T> array, int dim)
        {
            // Only dimension 0 is accepted, so any other value, negative ones included, throws in
            // Bounds before the sum is formed.
            Tuple<int, int> bounds = Bounds(array, dim);
            // Start plus length minus one: start 3 with length 4 gives 6, and an empty array with
            // start 3 gives 2.
            return bounds.Item1 + bounds.Item2 - 1;
        }

        /// <summary>
        /// Counts the items of the backing array, which is its length.
        /// </summary>
        public static int Count<T>(Array1<T> array) => Items(array).Count();

        /// <summary>
        /// The result keeps the source start index, so an array indexed from 1 maps to one indexed
        /// from 1; f runs once per item in index order.
        /// </summary>
        public static Array1<U> Map<T, U>(FSharpFunc<T, U> f, Array1<T> array) =>
            new Array1<U>(array.StartIndex, array.Array.Select(f.Invoke).ToArray());

        public static Array1<V> Map2<T, U, V>(FSharpFunc<T, FSharpFunc<U, V>> f, Array1<T> first, Array1<U> second)
        {
            // Start index and length must both match, because items are paired by position; equal
            // lengths with starts 0 and 1 still throw.
            if (first.StartIndex != second.StartIndex || first.Array.Length != second.Array.Length)
                throw new DefinitionError("The arrays have different bounds.");
            // InvokeFast applies the curried f to the items at position i of both arrays.
            return new Array1<V>(first.StartIndex, first.Array.Select((x, i) => FSharpFunc<T, U>.InvokeFast(f, x, second.Array[i])).ToArray());
        }

        /// <summary>The array of the given items, the first of them at the given index.</summary>
        public static Array1<T> FromArray<T>(int startIndex, Boxed<T>[] items) =>
            new Array1<T>(startIndex, items.Select(x => ((Boxed<T>.ScalarCase)x).Item).ToArray());

        /// <summary>One result source an item, named by its index as in "name[2]".</summary>
        public static ResultSource CreateResultSource<T>(string name, Array1<T> array, ResultId id, FSharpFunc<string, FSharpFunc<T, FSharpFunc<ResultId, ResultSource>>> f) =>
            ResultSourceModule.FromArray(name, array.Array.Select((x, i) => FSharpFunc<string, T>.InvokeFast(f, name + "[" + (array.StartIndex + i) + "]", x, id)).ToArray(), id);

        /// <summary>
        /// ReduceItems in ClosureFactory2 combines the items through this lambda; in this overload
        /// m is applied directly to the plain values.
        /// </summary>
        public static T Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array1<T> array) =>
            ClosureFactory2.ReduceItems((x, y) => FSharpFunc<T, T>.InvokeFast(m, x, y), Items(array));

        /// <summary>
        /// ParameterModule.Lift2 merges each pair of parameters with m.
        /// </summary>
        public static Parameter<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array1<Parameter<T>> array) =>
            ClosureFactory2.ReduceItems((x, y) => ParameterModule.Lift2(m, x, y), Items(array));

        /// <summary>
        /// Same reduction, with simulations merged through SimulationModule.Lift2.
        /// </summary>
        public static Simulation<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array1<Simulation<T>> array) =>
            ClosureFactory2.ReduceItems((x, y) => SimulationModule.Lift2(m, x, y), Items(array));

        /// <summary>
        /// Same reduction, with dynamics merged through DynamicsModule.Lift2.
        /// </summary>
        public static Dynamics<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array1<Dynamics<T>> array) =>
            ClosureFactory2.ReduceItems((x, y) => DynamicsModule.Lift2(m, x, y), Items(array));

        /// <summary>
        /// All blocks share the input type V, and BlockModule.Lift2 merges each pair with m.
        /// </summary>
        public static Block<V, T> Reduce<T, V>(FSharpFunc<T, FSharpFunc<T, T>> m, Array1<Block<V, T>> array) =>
            ClosureFactory2.ReduceItems((x, y) => BlockModule.Lift2<T, T, T, V>(m, x, y), Items(array));

        /// <summary>
        /// Each stored function is invoked with the one transact, and the resulting Eventive values
        /// are then merged with EventiveModule.Lift2.
        /// </summary>
        public static Eventive<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array1<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>> array, Transact<FSharpMap<string, object>> transact) =>
            ClosureFactory2.ReduceItems((x, y) => EventiveModule.Lift2(m, x, y), Items(array).Select(f => f.Invoke(transact)));

        /// <summary>
        /// As the overload above, but every function receives the same pair of transacts made by
        /// Tuple.Create.
        /// </summary>
        public static Eventive<T> Reduce<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Array1<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>> array, Transact<FSharpMap<string, object>> first, Transact<FSharpMap<string, object>> second) =>
            ClosureFactory2.ReduceItems((x, y) => EventiveModule.Lift2(m, x, y), Items(array).Select(f => f.Invoke(Tuple.Create(first, second))));

        /// <summary>
        /// Aggregate starts from init and applies m(accumulator, item) from left to right: with +
        /// and init 10 over 1, 2, 3 the result is 16, and an empty array returns init.
        /// </summary>
        public static T Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array1<U> array) =>
            Items(array).Aggregate(init, (x, y) => FSharpFunc<T, U>.InvokeFast(m, x, y));

        /// <summary>
        /// ParameterOf wraps init as the seed, so an empty array yields that wrapped init.
        /// </summary>
        public static Parameter<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array1<Parameter<U>> array) =>
            Items(array).Aggregate(ClosureFactory2.ParameterOf(init), (x, y) => ParameterModule.Lift2(m, x, y));

        /// <summary>
        /// Seeded with init wrapped by SimulationOf; an empty array yields that seed.
        /// </summary>
        public static Simulation<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array1<Simulation<U>> array) =>
            Items(array).Aggregate(ClosureFactory2.SimulationOf(init), (x, y) => SimulationModule.Lift2(m, x, y));

        /// <summary>
        /// Seeded with init wrapped by DynamicsOf; an empty array yields that seed.
        /// </summary>
        public static Dynamics<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array1<Dynamics<U>> array) =>
            Items(array).Aggregate(ClosureFactory2.DynamicsOf(init), (x, y) => DynamicsModule.Lift2(m, x, y));

        /// <summary>
        /// The seed block is built for input type V so it can be merged with the item blocks; m
        /// takes the accumulated T and each item's U.
        /// </summary>
        public static Block<V, T> Fold<T, U, V>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array1<Block<V, U>> array) =>
            Items(array).Aggregate(ClosureFactory2.BlockOf<V, T>(init), (x, y) => BlockModule.Lift2<T, U, T, V>(m, x, y));

        /// <summary>
        /// Each function is invoked with transact inside the accumulator lambda, so the calls
        /// happen during the fold, in index order.
        /// </summary>
        public static Eventive<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array1<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<U>>> array, Transact<FSharpMap<string, object>> transact) =>
            Items(array).Aggregate(ClosureFactory2.EventiveOf(init), (x, f) => EventiveModule.Lift2(m, x, f.Invoke(transact)));

        /// <summary>
        /// Same fold, with the one pair of transacts passed to every function.
        /// </summary>
        public static Eventive<T> Fold<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Array1<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<U>>> array, Transact<FSharpMap<string, object>> first, Transact<FSharpMap<string, object>> second) =>
            Items(array).Aggregate(ClosureFactory2.EventiveOf(init), (x, f) => EventiveModule.Lift2(m, x, f.Invoke(Tuple.Create(first, second))));
    }
}
