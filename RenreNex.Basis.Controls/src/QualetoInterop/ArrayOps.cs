/*
 * Implements operations on Boxed values, which are either a scalar (tag 0) or one of the Array1 to
 * Array5 cases (tags 1 to 5). Each operation switches on the tag and hands the unwrapped payload
 * to Array1Ops through Array4Ops, or to ClosureFactory2 for the Array5 case, then re-boxes what
 * comes back. Mapping, applicative application, pairwise mapping, reduction, folding, bound
 * queries, element access and result-source creation all share this dispatch, and DefinitionError
 * is thrown when a case is not accepted. The nested closure classes defer work: the FromArray
 * builders and the transact overloads capture their inputs, and they evaluate index functions,
 * select an element and run it only when a Run, Point, process continuation or transact is
 * supplied. The dynamics helpers turn a simulation-wrapped initial value into a lazily built
 * dynamics before passing it to SD.
 */
using System;
using System.Runtime.CompilerServices;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Unit = Microsoft.FSharp.Core.Unit;
using TransactMap = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using TransactPair = System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;

using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    /// <summary>
    /// The module represents general functions for working with array values.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class ArrayOps
    {
        /// <summary>
        /// Return the array element if the expression represents a scalar value.
        /// </summary>
        public static T GetScalar<T>(Boxed<T> expr)
        {
            // Only tag 0 yields a value. Every array case throws the same DefinitionError, and so
            // does any other tag through the default branch. The Apply thunks and the Unwrap
            // functions in this class pass their values through here, so an expression that is
            // still an array makes them fail with this error.
            switch (expr.Tag)
            {
                // Tag 0 is the scalar case, and the cast to ScalarCase is valid only because the
                // tag was checked first.
                case 0:
                    var item = ((Boxed<T>.ScalarCase)expr).Item;
                    return item;
                case 1:
                    var ex = new DefinitionError("Expected to see a scalar item.");
                    throw ex;
                case 2:
                    var ex2 = new DefinitionError("Expected to see a scalar item.");
                    throw ex2;
                case 3:
                    var ex3 = new DefinitionError("Expected to see a scalar item.");
                    throw ex3;
                case 4:
                    var ex4 = new DefinitionError("Expected to see a scalar item.");
                    throw ex4;
                default:
                    var ex5 = new DefinitionError("Expected to see a scalar item.");
                    throw ex5;
            }
        }

        /// <summary>
        /// Map the array.
        /// </summary>
        public static Boxed<U> MapArray<T, U>(FSharpFunc<T, U> m, Boxed<T> expr)
        {
            // A scalar is mapped by calling m once on the item and boxing the result: with m
            // doubling its input, scalar 4 becomes scalar 8. Each array case hands m and its
            // payload to the Map of the matching helper and boxes whatever that returns through
            // Boxed<U>.Create.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<T>.ScalarCase)expr).Item;
                    return Boxed<U>.Create(m.Invoke(item));
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<U>.Create(Array1Ops.Map<T, U>(m, item1));
                case 2:
                    var item2 = ((Boxed<T>.Array2Case)expr).Item;
                    return Boxed<U>.Create(Array2Ops.Map<T, U>(m, item2));
                case 3:
                    var item3 = ((Boxed<T>.Array3Case)expr).Item;
                    return Boxed<U>.Create(Array3Ops.Map<T, U>(m, item3));
                case 4:
                    var item4 = ((Boxed<T>.Array4Case)expr).Item;
                    return Boxed<U>.Create(Array4Ops.Map<T, U>(m, item4));
                // Every tag above 4 reaches this branch and is cast to Array5Case, which
                // ClosureFactory2 handles in the same role the numbered helpers play for the lower
                // cases.
                default:
                    var item5 = ((Boxed<T>.Array5Case)expr).Item;
                    return Boxed<U>.Create(ClosureFactory2.Map<T, U>(m, item5));
            }
        }

        /// <summary>
        /// Map the applicative array.
        /// </summary>
        public static Boxed<U> ApplyArray<T, U>(Boxed<FSharpFunc<T, U>> fexpr, Boxed<T> expr)
        {
            // The function side must be a scalar. An array of functions is rejected before expr is
            // even inspected, so one function is applied across the whole of expr rather than
            // functions being paired with elements.
            switch (fexpr.Tag)
            {
                case 0:
                    break;
                default:
                    var ex = new DefinitionError("Expected to see an applicative function.");
                    throw ex;
            }
            // Reached only for tag 0, so this cast cannot fail.
            var item = ((Boxed<FSharpFunc<T, U>>.ScalarCase)fexpr).Item;
            // From here the body mirrors MapArray, with the unwrapped function in place of m. For
            // example, a scalar function that adds one, applied to scalar 4, gives scalar 5.
            switch (expr.Tag)
            {
                case 0:
                    var item1 = ((Boxed<T>.ScalarCase)expr).Item;
                    return Boxed<U>.Create(item.Invoke(item1));
                case 1:
                    var item2 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<U>.Create(Array1Ops.Map<T, U>(item, item2));
                case 2:
                    var item3 = ((Boxed<T>.Array2Case)expr).Item;
                    return Boxed<U>.Create(Array2Ops.Map<T, U>(item, item3));
                case 3:
                    var item4 = ((Boxed<T>.Array3Case)expr).Item;
                    return Boxed<U>.Create(Array3Ops.Map<T, U>(item, item4));
                case 4:
                    var item5 = ((Boxed<T>.Array4Case)expr).Item;
                    return Boxed<U>.Create(Array4Ops.Map<T, U>(item, item5));
                default:
                    var item6 = ((Boxed<T>.Array5Case)expr).Item;
                    return Boxed<U>.Create(ClosureFactory2.Map<T, U>(item, item6));
            }
        }

        /// <summary>
        /// Apply the applicative function to the array elements.
        /// </summary>
        public static Boxed<V> Map2Array<T, U, V>(FSharpFunc<T, FSharpFunc<U, V>> f, Boxed<T> expr1, Boxed<U> expr2)
        {
            // Both arguments must carry the same tag. Each outer case accepts only the matching
            // inner case and otherwise breaks out to the shared error below. A scalar paired with
            // an Array1, for example, leaves case 0 through its break and throws. Only the tags
            // are compared here, so any further agreement between the two payloads is left to the
            // Map2 of the matching helper.
            switch (expr1.Tag)
            {
                case 0:
                    var item = ((Boxed<T>.ScalarCase)expr1).Item;
                    switch (expr2.Tag)
                    {
                        case 0:
                            var item1 = ((Boxed<U>.ScalarCase)expr2).Item;
                            // InvokeFast applies the curried f to both items in one call rather
                            // than first building the partial application of f to item.
                            return Boxed<V>.Create(FSharpFunc<T, U>.InvokeFast<V>(f, item, item1));
                    }
                    break;
                case 1:
                    var item2 = ((Boxed<T>.Array1Case)expr1).Item;
                    switch (expr2.Tag)
                    {
                        case 1:
                            var item3 = ((Boxed<U>.Array1Case)expr2).Item;
                            return Boxed<V>.Create(Array1Ops.Map2<T, U, V>(f, item2, item3));
                    }
                    break;
                case 2:
                    var item4 = ((Boxed<T>.Array2Case)expr1).Item;
                    switch (expr2.Tag)
                    {
                        case 2:
                            var item5 = ((Boxed<U>.Array2Case)expr2).Item;
                            return Boxed<V>.Create(Array2Ops.Map2<T, U, V>(f, item4, item5));
                    }
                    break;
                case 3:
                    var item6 = ((Boxed<T>.Array3Case)expr1).Item;
                    switch (expr2.Tag)
                    {
                        case 3:
                            var item7 = ((Boxed<U>.Array3Case)expr2).Item;
                            return Boxed<V>.Create(Array3Ops.Map2<T, U, V>(f, item6, item7));
                    }
                    break;
                case 4:
                    var item8 = ((Boxed<T>.Array4Case)expr1).Item;
                    switch (expr2.Tag)
                    {
                        case 4:
                            var item9 = ((Boxed<U>.Array4Case)expr2).Item;
                            return Boxed<V>.Create(Array4Ops.Map2<T, U, V>(f, item8, item9));
                    }
                    break;
                // Unlike the other dispatchers, this switch names case 5 explicitly and has no
                // default, so a tag outside 0 to 5 also falls through to the error below.
                case 5:
                    var item10 = ((Boxed<T>.Array5Case)expr1).Item;
                    switch (expr2.Tag)
                    {
                        case 5:
                            var item11 = ((Boxed<U>.Array5Case)expr2).Item;
                            return Boxed<V>.Create(ClosureFactory2.Map2<T, U, V>(f, item10, item11));
                    }
                    break;
            }
            // Shared failure for every mismatched pair, reached through the break in each outer
            // case.
            var ex = new DefinitionError("Expected to see the both arguments of the same dimension.");
            throw ex;
        }

        /// <summary>
        /// Combine two expressions.
        /// </summary>
        internal static Boxed<T> CombineSameShape<T>(Boxed<T> expr1, Boxed<T> expr2)
        {
            // Serves as the binary step of the reduction in CombineAll. It returns expr1 when both
            // tags match and throws otherwise, so reducing a whole array either yields its first
            // element, standing for the common shape, or fails at the first element whose tag
            // differs. The payloads are not compared, so two Array1 values of different lengths
            // are accepted here.
            switch (expr1.Tag)
            {
                case 0:
                    switch (expr2.Tag)
                    {
                        case 0:
                            return expr1;
                    }
                    break;
                case 1:
                    switch (expr2.Tag)
                    {
                        case 1:
                            return expr1;
                    }
                    break;
                case 2:
                    switch (expr2.Tag)
                    {
                        case 2:
                            return expr1;
                    }
                    break;
                case 3:
                    switch (expr2.Tag)
                    {
                        case 3:
                            return expr1;
                    }
                    break;
                case 4:
                    switch (expr2.Tag)
                    {
                        case 4:
                            return expr1;
                    }
                    break;
                // The default branch covers expr1 with tag 5 and requires expr2 to be tag 5 as
                // well.
                default:
                    switch (expr2.Tag)
                    {
                        case 5:
                            return expr1;
                    }
                    break;
            }
            // Reached for any tag mismatch, for example a scalar next to an Array2.
            var ex = new DefinitionError("Cannot combine values of different types.");
            throw ex;
        }

        /// <summary>
        /// Create the expression that returns the specified array.
        /// </summary>
        public static Boxed<T> CombineAll<T>(int dim, Boxed<T>[] exprs)
        {
            // An empty input is rejected up front, because ArrayModule.Reduce has no element to
            // return and would throw its own exception instead of this DefinitionError.
            if (exprs.Length == 0)
            {
                var ex = new DefinitionError("The array has zero length.");
                throw ex;
            }
            // The reduction only checks that all elements share one tag and yields the first
            // element as its representative. A single element is returned by Reduce without the
            // combiner being called. The builders below receive the input exprs array, not this
            // result.
            var expr = Microsoft.FSharp.Collections.ArrayModule.Reduce<Boxed<T>>(CombineSameShapeFunc<T>.Instance, exprs);
            // The result is built one level above its elements: scalars go to Array1Ops.FromArray,
            // Array1 elements to Array2Ops.FromArray, and so on up to Array4 elements, which
            // ClosureFactory2 assembles. For example, three scalars reduce to a tag 0
            // representative, so Array1Ops.FromArray(dim, exprs) builds the result. dim is passed
            // unchanged to whichever builder is chosen.
            switch (expr.Tag)
            {
                case 0:
                    return Boxed<T>.Create(Array1Ops.FromArray<T>(dim, exprs));
                case 1:
                    return Boxed<T>.Create(Array2Ops.FromArray<T>(dim, exprs));
                case 2:
                    return Boxed<T>.Create(Array3Ops.FromArray<T>(dim, exprs));
                case 3:
                    return Boxed<T>.Create(Array4Ops.FromArray<T>(dim, exprs));
                case 4:
                    return Boxed<T>.Create(ClosureFactory2.FromArray<T>(dim, exprs));
                // Elements that are already Array5 have no higher case to be gathered into, so
                // they are rejected.
                default:
                    var ex = new DefinitionError("Unsupported array dimension.");
                    throw ex;
            }
        }

        /// <summary>
        /// Return the specified element of the expression.
        /// </summary>
        public static Boxed<T> GetElement<T>(Boxed<T> expr, int index)
        {
            // Takes one element along the outermost index and boxes it again, subtracting the
            // stored StartIndex so that callers use the array's own index base. Example: with
            // StartIndex 1 and index 3, slot 2 of the underlying Array is read. An index below
            // StartIndex or past the stored elements fails in the array access itself rather than
            // with a DefinitionError.
            switch (expr.Tag)
            {
                // A scalar has nothing to index, so it is rejected before any cast.
                case 0:
                    throw new DefinitionError("Expected to see an array.");
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<T>.Create(item1.Array[index - item1.StartIndex]);
                case 2:
                    // The higher cases index their own Array field the same way and box the
                    // element found there, which lets SliceByIndices apply this method repeatedly,
                    // one index per call.
                    var item2 = ((Boxed<T>.Array2Case)expr).Item;
                    return Boxed<T>.Create(item2.Array[index - item2.StartIndex]);
                case 3:
                    var item3 = ((Boxed<T>.Array3Case)expr).Item;
                    return Boxed<T>.Create(item3.Array[index - item3.StartIndex]);
                case 4:
                    var item4 = ((Boxed<T>.Array4Case)expr).Item;
                    return Boxed<T>.Create(item4.Array[index - item4.StartIndex]);
                default:
                    var item5 = ((Boxed<T>.Array5Case)expr).Item;
                    return Boxed<T>.Create(item5.Array[index - item5.StartIndex]);
            }
        }

        /// <summary>
        /// Create the expression that selects the parameter by the computed indices.
        /// </summary>
        public static Boxed<Parameter<T>> ParameterFromArray<T>(Boxed<Parameter<T>> exprs, Parameter<int>[] ps)
        {
            // Nothing is selected here. The returned parameter wraps a ParameterFromArrayThunk
            // that evaluates the index parameters ps and picks from exprs each time it is invoked
            // with a Run, so the chosen element follows whatever the indices give for that run.
            return Boxed<Parameter<T>>.Create(new Parameter<T>(new ParameterFromArrayThunk<T>(exprs, ps)));
        }

        /// <summary>
        /// Create the expression that selects the simulation by the computed indices.
        /// </summary>
        public static Boxed<Simulation<T>> SimulationFromArray<T>(Boxed<Simulation<T>> exprs, Simulation<int>[] ps)
        {
            // Deferred in the same way as ParameterFromArray, but SimulationFromArrayThunk hands
            // the selection to SimulationAt when a run is supplied.
            return Boxed<Simulation<T>>.Create(new Simulation<T>(new SimulationFromArrayThunk<T>(exprs, ps)));
        }

        /// <summary>
        /// Create the expression that selects the dynamics by the computed indices.
        /// </summary>
        public static Boxed<Dynamics<T>> DynamicsFromArray<T>(Boxed<Dynamics<T>> exprs, Dynamics<int>[] ps)
        {
            // Deferred the same way but evaluated per Point through DynamicsFromArrayThunk and
            // DynamicsAt, so the index dynamics are read at each point where the result is
            // requested.
            return Boxed<Dynamics<T>>.Create(new Dynamics<T>(new DynamicsFromArrayThunk<T>(exprs, ps)));
        }

        /// <summary>
        /// Create the expression that selects the block by the computed indices.
        /// </summary>
        public static Boxed<Block<T, U>> BlockFromArray<T, U>(Boxed<Block<T, U>> exprs, Block<T, int>[] ps)
        {
            // The block body is BlockArrayProcThunk, which receives the block input together with
            // the process id, continuation parameters and point, and only then hands the index
            // blocks ps and that input to BlockProcAt.
            return Boxed<Block<T, U>>.Create(new Block<T, U>(new BlockArrayProcThunk<T, U>(exprs, ps)));
        }

        /// <summary>
        /// Create the expression that selects the transact function by the computed indices.
        /// </summary>
        internal static Boxed<FSharpFunc<TransactMap, Eventive<T>>> EventiveFromArray<T>(
            Boxed<FSharpFunc<TransactMap, Eventive<T>>> z, FSharpFunc<TransactMap, Eventive<int>>[] x)
        {
            // Returns a transact function. TransactEventiveThunk waits for a transact, then builds
            // an eventive that evaluates the index functions x against that transact and selects
            // from z.
            return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new TransactEventiveThunk<T>(z, x));
        }

        /// <summary>
        /// Create the expression that selects the transact pair function by the computed indices.
        /// </summary>
        internal static Boxed<FSharpFunc<TransactPair, Eventive<T>>> EventiveFromArray<T>(
            Boxed<FSharpFunc<TransactPair, Eventive<T>>> z, FSharpFunc<TransactPair, Eventive<int>>[] x)
        {
            // Counterpart for functions of a transact pair. Through TupleEventiveThunk, the whole
            // pair reaches each index function and the selected function.
            return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new TupleEventiveThunk<T>(z, x));
        }

        /// <summary>
        /// Integrate the derivative starting from the initial value.
        /// </summary>
        public static Boxed<Dynamics<double>> IntegrateDynamics(Simulation<Boxed<Dynamics<double>>> init, Boxed<Dynamics<double>> deriv)
        {
            // init arrives inside a simulation, so its Boxed value can only be unwrapped once a
            // Run exists. Mapping with UnwrapDynamicsFunc defers that unwrap, and the scalar check
            // it performs, to when the simulation runs. The mapped simulation is wrapped with
            // SimulationModule.Memo before use.
            Simulation<Dynamics<double>> z = SimulationModule.Memo<Dynamics<double>>(SimulationModule.Map<Boxed<Dynamics<double>>, Dynamics<double>>(UnwrapDynamicsFunc.Instance, init));
            // The lazy value builds a plain Dynamics<double> from that simulation only when first
            // forced, through LazyDynamicsThunk, which reads the simulation for the run of each
            // point it is evaluated at.
            Lazy<Dynamics<double>> x = LazyExtensions.Create<Dynamics<double>>(new LazyDynamicsThunk(z));
            // Unlike init, deriv is unwrapped immediately, so passing an array as the derivative
            // throws a DefinitionError at this call. SD.Integ receives the lazy initial value and
            // the unwrapped derivative, and its result is boxed through Boxed.Create.
            return Boxed<Dynamics<double>>.Create(SD.Integ(x, ArrayOps.GetScalar<Dynamics<double>>(deriv)));
        }

        /// <summary>
        /// Smooth the dynamics of the n-th order.
        /// </summary>
        public static Boxed<Dynamics<double>> SmoothDynamics(
            Simulation<Boxed<Dynamics<double>>> x, Simulation<Boxed<Dynamics<double>>> y, int v, Boxed<Dynamics<double>> xz)
        {
            // Both x and y are simulation-wrapped and go through the same deferred unwrap as in
            // IntegrateDynamics, each with its own Unwrap, Lazy, Flatten and PointRun classes. The
            // two lazy values are built separately, so forcing one does not force the other.
            Simulation<Dynamics<double>> initSim = SimulationModule.Memo<Dynamics<double>>(SimulationModule.Map<Boxed<Dynamics<double>>, Dynamics<double>>(UnwrapDynamicsSmoothFunc.Instance, x));
            Lazy<Dynamics<double>> init = LazyExtensions.Create<Dynamics<double>>(new LazyDynamicsSmoothThunk(initSim));
            Simulation<Dynamics<double>> secInitSim = SimulationModule.Memo<Dynamics<double>>(SimulationModule.Map<Boxed<Dynamics<double>>, Dynamics<double>>(UnwrapDynamicsDelayFunc.Instance, y));
            Lazy<Dynamics<double>> secInit = LazyExtensions.Create<Dynamics<double>>(new LazyDynamicsDelayThunk(secInitSim));
            // xz is unwrapped eagerly, so a non-scalar xz fails at this call, while a non-scalar x
            // or y fails only once its simulation runs.
            Dynamics<double> der = ArrayOps.GetScalar(xz);
            // v is passed unchanged to SD.SmoothNI, after the two lazy values and before the
            // unwrapped dynamics.
            return Boxed<Dynamics<double>>.Create(SD.SmoothNI(init, secInit, v, der));
        }

        /// <summary>
        /// Delay the dynamics of the n-th order.
        /// </summary>
        public static Boxed<Dynamics<double>> DelayDynamics(
            Simulation<Boxed<Dynamics<double>>> sec, Boxed<Dynamics<double>> first, int v, Boxed<Dynamics<double>> xz)
        {
            // Only sec is simulation-wrapped and deferred. first and xz are plain Boxed values and
            // are unwrapped at once, in that order, so an array in first throws before xz is
            // inspected.
            Simulation<Dynamics<double>> initSim = SimulationModule.Memo<Dynamics<double>>(SimulationModule.Map<Boxed<Dynamics<double>>, Dynamics<double>>(UnwrapDynamicsDelayNIFunc.Instance, sec));
            Lazy<Dynamics<double>> init = LazyExtensions.Create<Dynamics<double>>(new LazyDynamicsDelayNIThunk(initSim));
            Dynamics<double> secInit = ArrayOps.GetScalar(first);
            Dynamics<double> firstTerm = ArrayOps.GetScalar(xz);
            // Argument order for SD.DelayNI: the lazy value from sec, the dynamics from first,
            // then v, then the dynamics from xz.
            return Boxed<Dynamics<double>>.Create(SD.DelayNI(init, secInit, v, firstTerm));
        }

        /// <summary>
        /// Return the start index of the one-dimensional array.
        /// </summary>
        public static Boxed<int> GetStartIndices<T>(Boxed<T> expr)
        {
            // Only an Array1 is accepted, and its single dimension is addressed as dimension 0.
            // Scalars and every higher case throw, with a separate message for the
            // multi-dimensional ones.
            switch (expr.Tag)
            {
                case 0:
                    throw new DefinitionError("Expected to see an array.");
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<int>.Create(Array1Ops.StartIndexAt<T>(item1, 0));
                default:
                    throw new DefinitionError("Multi-dimensional array.");
            }
        }

        /// <summary>
        /// Return the start index of the specified dimension.
        /// </summary>
        public static Boxed<int> GetStartIndexAt<T>(Boxed<T> expr, int dim)
        {
            // dim is forwarded untouched to the StartIndexAt of the matching helper, so whether
            // dim is valid for that case is decided there. For an Array1, GetStartIndices gives
            // the same result as this call with dim 0.
            switch (expr.Tag)
            {
                case 0:
                    throw new DefinitionError("Expected to see an array.");
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<int>.Create(Array1Ops.StartIndexAt<T>(item1, dim));
                case 2:
                    var item2 = ((Boxed<T>.Array2Case)expr).Item;
                    return Boxed<int>.Create(Array2Ops.StartIndexAt<T>(item2, dim));
                case 3:
                    var item3 = ((Boxed<T>.Array3Case)expr).Item;
                    return Boxed<int>.Create(Array3Ops.StartIndexAt<T>(item3, dim));
                case 4:
                    var item4 = ((Boxed<T>.Array4Case)expr).Item;
                    return Boxed<int>.Create(Array4Ops.StartIndexAt<T>(item4, dim));
                default:
                    var item5 = ((Boxed<T>.Array5Case)expr).Item;
                    return Boxed<int>.Create(ClosureFactory2.StartIndexAt<T>(item5, dim));
            }
        }

        /// <summary>
        /// Return the end index of the one-dimensional array.
        /// </summary>
        public static Boxed<int> GetEndIndices<T>(Boxed<T> expr)
        {
            // Mirrors GetStartIndices using EndIndexAt at dimension 0; multi-dimensional inputs
            // are served by GetEndIndexAt instead.
            switch (expr.Tag)
            {
                case 0:
                    throw new DefinitionError("Expected to see an array.");
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<int>.Create(Array1Ops.EndIndexAt<T>(item1, 0));
                default:
                    throw new DefinitionError("Multi-dimensional array.");
            }
        }

        /// <summary>
        /// Return the end index of the specified dimension.
        /// </summary>
        public static Boxed<int> GetEndIndexAt<T>(Boxed<T> expr, int dim)
        {
            // Same dispatch as GetStartIndexAt, asking each helper for EndIndexAt of the given
            // dimension.
            switch (expr.Tag)
            {
                case 0:
                    throw new DefinitionError("Expected to see an array.");
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<int>.Create(Array1Ops.EndIndexAt<T>(item1, dim));
                case 2:
                    var item2 = ((Boxed<T>.Array2Case)expr).Item;
                    return Boxed<int>.Create(Array2Ops.EndIndexAt<T>(item2, dim));
                case 3:
                    var item3 = ((Boxed<T>.Array3Case)expr).Item;
                    return Boxed<int>.Create(Array3Ops.EndIndexAt<T>(item3, dim));
                case 4:
                    var item4 = ((Boxed<T>.Array4Case)expr).Item;
                    return Boxed<int>.Create(Array4Ops.EndIndexAt<T>(item4, dim));
                default:
                    var item5 = ((Boxed<T>.Array5Case)expr).Item;
                    return Boxed<int>.Create(ClosureFactory2.EndIndexAt<T>(item5, dim));
            }
        }

        /// <summary>
        /// Return the lower bound of the one-dimensional array.
        /// </summary>
        public static Boxed<int> GetLowerBounds<T>(Boxed<T> expr)
        {
            // Mirrors GetStartIndices using LowerBoundAt at dimension 0, and rejects scalars and
            // multi-dimensional cases the same way.
            switch (expr.Tag)
            {
                case 0:
                    throw new DefinitionError("Expected to see an array.");
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<int>.Create(Array1Ops.LowerBoundAt<T>(item1, 0));
                default:
                    throw new DefinitionError("Multi-dimensional array.");
            }
        }

        /// <summary>
        /// Return the lower bound of the specified dimension.
        /// </summary>
        public static Boxed<int> GetLowerBoundAt<T>(Boxed<T> expr, int dim)
        {
            // Same dispatch as GetStartIndexAt, asking each helper for LowerBoundAt; how a lower
            // bound relates to a start index is decided by the helpers.
            switch (expr.Tag)
            {
                case 0:
                    throw new DefinitionError("Expected to see an array.");
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<int>.Create(Array1Ops.LowerBoundAt<T>(item1, dim));
                case 2:
                    var item2 = ((Boxed<T>.Array2Case)expr).Item;
                    return Boxed<int>.Create(Array2Ops.LowerBoundAt<T>(item2, dim));
                case 3:
                    var item3 = ((Boxed<T>.Array3Case)expr).Item;
                    return Boxed<int>.Create(Array3Ops.LowerBoundAt<T>(item3, dim));
                case 4:
                    var item4 = ((Boxed<T>.Array4Case)expr).Item;
                    return Boxed<int>.Create(Array4Ops.LowerBoundAt<T>(item4, dim));
                default:
                    var item5 = ((Boxed<T>.Array5Case)expr).Item;
                    return Boxed<int>.Create(ClosureFactory2.LowerBoundAt<T>(item5, dim));
            }
        }

        /// <summary>
        /// Return the number of the array items.
        /// </summary>
        public static int GetCount<T>(Boxed<T> expr)
        {
            // Returns a plain int rather than a Boxed value. A scalar counts as one item.
            switch (expr.Tag)
            {
                case 0:
                    return 1;
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    // For an Array1 the count is the length of the stored array, read directly
                    // without a call into Array1Ops; an Array1 holding four elements gives 4. The
                    // higher cases ask the Count of their helper.
                    return item1.Array.Length;
                case 2:
                    var item2 = ((Boxed<T>.Array2Case)expr).Item;
                    return Array2Ops.Count<T>(item2);
                case 3:
                    var item3 = ((Boxed<T>.Array3Case)expr).Item;
                    return Array3Ops.Count<T>(item3);
                case 4:
                    var item4 = ((Boxed<T>.Array4Case)expr).Item;
                    return Array4Ops.Count<T>(item4);
                default:
                    var item5 = ((Boxed<T>.Array5Case)expr).Item;
                    return ClosureFactory2.Count<T>(item5);
            }
        }

        /// <summary>
        /// Reduce the array with the binary function.
        /// </summary>
        public static Boxed<T> MapArray<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Boxed<T> expr)
        {
            // Despite the name, this overload reduces: each array case is handed to the Reduce of
            // its helper together with the binary m, and the result is boxed again. A scalar has
            // nothing to combine, so it is returned re-boxed and m is not called; scalar 7 comes
            // back as scalar 7. In the overloads below, m works on the value inside each wrapper
            // rather than on the wrapper itself.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<T>.ScalarCase)expr).Item;
                    return Boxed<T>.Create(item);
                case 1:
                    var item1 = ((Boxed<T>.Array1Case)expr).Item;
                    return Boxed<T>.Create(Array1Ops.Reduce<T>(m, item1));
                case 2:
                    var item2 = ((Boxed<T>.Array2Case)expr).Item;
                    return Boxed<T>.Create(Array2Ops.Reduce<T>(m, item2));
                case 3:
                    var item3 = ((Boxed<T>.Array3Case)expr).Item;
                    return Boxed<T>.Create(Array3Ops.Reduce<T>(m, item3));
                case 4:
                    var item4 = ((Boxed<T>.Array4Case)expr).Item;
                    return Boxed<T>.Create(Array4Ops.Reduce<T>(m, item4));
                default:
                    var item5 = ((Boxed<T>.Array5Case)expr).Item;
                    return Boxed<T>.Create(ClosureFactory2.Reduce<T>(m, item5));
            }
        }

        /// <summary>
        /// Reduce the parameter array.
        /// </summary>
        public static Boxed<Parameter<T>> MapArray<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Boxed<Parameter<T>> expr)
        {
            // Here the elements are Parameter<T> while m combines plain T values, so each helper's
            // Reduce receives m together with the array of parameters. A scalar parameter is
            // passed through untouched.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<Parameter<T>>.ScalarCase)expr).Item;
                    return Boxed<Parameter<T>>.Create(item);
                case 1:
                    var item1 = ((Boxed<Parameter<T>>.Array1Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(Array1Ops.Reduce<T>(m, item1));
                case 2:
                    var item2 = ((Boxed<Parameter<T>>.Array2Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(Array2Ops.Reduce<T>(m, item2));
                case 3:
                    var item3 = ((Boxed<Parameter<T>>.Array3Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(Array3Ops.Reduce<T>(m, item3));
                case 4:
                    var item4 = ((Boxed<Parameter<T>>.Array4Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(Array4Ops.Reduce<T>(m, item4));
                default:
                    var item5 = ((Boxed<Parameter<T>>.Array5Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(ClosureFactory2.Reduce<T>(m, item5));
            }
        }

        /// <summary>
        /// Reduce the simulation array.
        /// </summary>
        public static Boxed<Simulation<T>> MapArray<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Boxed<Simulation<T>> expr)
        {
            // Same pattern for simulations: m combines the values the simulations produce, and a
            // single simulation is returned as it is.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<Simulation<T>>.ScalarCase)expr).Item;
                    return Boxed<Simulation<T>>.Create(item);
                case 1:
                    var item1 = ((Boxed<Simulation<T>>.Array1Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(Array1Ops.Reduce<T>(m, item1));
                case 2:
                    var item2 = ((Boxed<Simulation<T>>.Array2Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(Array2Ops.Reduce<T>(m, item2));
                case 3:
                    var item3 = ((Boxed<Simulation<T>>.Array3Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(Array3Ops.Reduce<T>(m, item3));
                case 4:
                    var item4 = ((Boxed<Simulation<T>>.Array4Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(Array4Ops.Reduce<T>(m, item4));
                default:
                    var item5 = ((Boxed<Simulation<T>>.Array5Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(ClosureFactory2.Reduce<T>(m, item5));
            }
        }

        /// <summary>
        /// Reduce the dynamic array.
        /// </summary>
        public static Boxed<Dynamics<T>> MapArray<T>(FSharpFunc<T, FSharpFunc<T, T>> m, Boxed<Dynamics<T>> expr)
        {
            // Same pattern for dynamics: m combines the values the dynamics produce, and a single
            // dynamics is returned as it is.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<Dynamics<T>>.ScalarCase)expr).Item;
                    return Boxed<Dynamics<T>>.Create(item);
                case 1:
                    var item1 = ((Boxed<Dynamics<T>>.Array1Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(Array1Ops.Reduce<T>(m, item1));
                case 2:
                    var item2 = ((Boxed<Dynamics<T>>.Array2Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(Array2Ops.Reduce<T>(m, item2));
                case 3:
                    var item3 = ((Boxed<Dynamics<T>>.Array3Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(Array3Ops.Reduce<T>(m, item3));
                case 4:
                    var item4 = ((Boxed<Dynamics<T>>.Array4Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(Array4Ops.Reduce<T>(m, item4));
                default:
                    var item5 = ((Boxed<Dynamics<T>>.Array5Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(ClosureFactory2.Reduce<T>(m, item5));
            }
        }

        /// <summary>
        /// Reduce the block array.
        /// </summary>
        public static Boxed<Block<V, T>> MapArray<T, V>(FSharpFunc<T, FSharpFunc<T, T>> m, Boxed<Block<V, T>> expr)
        {
            // The type arguments here follow the block's own order: each block takes V as input
            // and yields T, and Reduce<T, V> of the helper receives m, which combines T values.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<Block<V, T>>.ScalarCase)expr).Item;
                    return Boxed<Block<V, T>>.Create(item);
                case 1:
                    var item1 = ((Boxed<Block<V, T>>.Array1Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(Array1Ops.Reduce<T, V>(m, item1));
                case 2:
                    var item2 = ((Boxed<Block<V, T>>.Array2Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(Array2Ops.Reduce<T, V>(m, item2));
                case 3:
                    var item3 = ((Boxed<Block<V, T>>.Array3Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(Array3Ops.Reduce<T, V>(m, item3));
                case 4:
                    var item4 = ((Boxed<Block<V, T>>.Array4Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(Array4Ops.Reduce<T, V>(m, item4));
                default:
                    var item5 = ((Boxed<Block<V, T>>.Array5Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(ClosureFactory2.Reduce<T, V>(m, item5));
            }
        }

        /// <summary>
        /// Reduce the array of transact functions.
        /// </summary>
        internal static Boxed<FSharpFunc<TransactMap, Eventive<T>>> MapArray<T>(
            FSharpFunc<T, FSharpFunc<T, T>> m, Boxed<FSharpFunc<TransactMap, Eventive<T>>> expr)
        {
            // Transact functions cannot be reduced until a transact is supplied, so each array
            // case is wrapped in an ArrayNCombineThunk that calls its helper's Reduce with the
            // transact when the function is applied. The scalar function is returned unchanged.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<FSharpFunc<TransactMap, Eventive<T>>>.ScalarCase)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(item);
                case 1:
                    var item1 = ((Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Array1Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new Array1CombineThunk<T>(m, item1));
                case 2:
                    var item2 = ((Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Array2Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new Array2CombineThunk<T>(m, item2));
                case 3:
                    var item3 = ((Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Array3Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new Array3CombineThunk<T>(m, item3));
                case 4:
                    var item4 = ((Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Array4Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new Array4CombineThunk<T>(m, item4));
                default:
                    var item5 = ((Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Array5Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new Array5CombineThunk<T>(m, item5));
            }
        }

        /// <summary>
        /// Reduce the array of transact pair functions.
        /// </summary>
        internal static Boxed<FSharpFunc<TransactPair, Eventive<T>>> MapArray<T>(
            FSharpFunc<T, FSharpFunc<T, T>> m, Boxed<FSharpFunc<TransactPair, Eventive<T>>> expr)
        {
            // Same deferral for functions of a transact pair, through the ArrayNTupleCombineThunk
            // classes, which split the pair before reducing.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<FSharpFunc<TransactPair, Eventive<T>>>.ScalarCase)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(item);
                case 1:
                    var item1 = ((Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Array1Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new Array1TupleCombineThunk<T>(m, item1));
                case 2:
                    var item2 = ((Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Array2Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new Array2TupleCombineThunk<T>(m, item2));
                case 3:
                    var item3 = ((Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Array3Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new Array3TupleCombineThunk<T>(m, item3));
                case 4:
                    var item4 = ((Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Array4Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new Array4TupleCombineThunk<T>(m, item4));
                default:
                    var item5 = ((Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Array5Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new Array5TupleCombineThunk<T>(m, item5));
            }
        }

        /// <summary>
        /// Fold the array starting from the initial value.
        /// </summary>
        public static Boxed<T> FoldArray<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Boxed<U> expr)
        {
            // The scalar case is folded inline: m is applied once to init and the single item.
            // With m as addition, init 10 and scalar 5, the result is scalar 15. Array cases hand
            // m, init and the payload to the Fold of their helper.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<U>.ScalarCase)expr).Item;
                    return Boxed<T>.Create(FSharpFunc<T, U>.InvokeFast<T>(m, init, item));
                case 1:
                    var item1 = ((Boxed<U>.Array1Case)expr).Item;
                    return Boxed<T>.Create(Array1Ops.Fold<T, U>(m, init, item1));
                case 2:
                    var item2 = ((Boxed<U>.Array2Case)expr).Item;
                    return Boxed<T>.Create(Array2Ops.Fold<T, U>(m, init, item2));
                case 3:
                    var item3 = ((Boxed<U>.Array3Case)expr).Item;
                    return Boxed<T>.Create(Array3Ops.Fold<T, U>(m, init, item3));
                case 4:
                    var item4 = ((Boxed<U>.Array4Case)expr).Item;
                    return Boxed<T>.Create(Array4Ops.Fold<T, U>(m, init, item4));
                default:
                    var item5 = ((Boxed<U>.Array5Case)expr).Item;
                    return Boxed<T>.Create(ClosureFactory2.Fold<T, U>(m, init, item5));
            }
        }

        /// <summary>
        /// Fold the parameter array starting from the initial value.
        /// </summary>
        public static Boxed<Parameter<T>> FoldArray<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Boxed<Parameter<U>> expr)
        {
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<Parameter<U>>.ScalarCase)expr).Item;
                    // A scalar parameter is combined with init by first turning init into a
                    // constant parameter through ParameterValueThunk and then lifting m over both
                    // with ParameterModule.Lift2, so m is applied when the result is evaluated,
                    // not at this call.
                    return Boxed<Parameter<T>>.Create(ParameterModule.Lift2<T, U, T>(m, new Parameter<T>(new ParameterValueThunk<T>(init)), item));
                case 1:
                    var item1 = ((Boxed<Parameter<U>>.Array1Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(Array1Ops.Fold<T, U>(m, init, item1));
                case 2:
                    var item2 = ((Boxed<Parameter<U>>.Array2Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(Array2Ops.Fold<T, U>(m, init, item2));
                case 3:
                    var item3 = ((Boxed<Parameter<U>>.Array3Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(Array3Ops.Fold<T, U>(m, init, item3));
                case 4:
                    var item4 = ((Boxed<Parameter<U>>.Array4Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(Array4Ops.Fold<T, U>(m, init, item4));
                default:
                    var item5 = ((Boxed<Parameter<U>>.Array5Case)expr).Item;
                    return Boxed<Parameter<T>>.Create(ClosureFactory2.Fold<T, U>(m, init, item5));
            }
        }

        /// <summary>
        /// Fold the simulation array starting from the initial value.
        /// </summary>
        public static Boxed<Simulation<T>> FoldArray<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Boxed<Simulation<U>> expr)
        {
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<Simulation<U>>.ScalarCase)expr).Item;
                    // Same as the parameter overload, with RunValueThunk providing a constant
                    // simulation that yields init for every run.
                    return Boxed<Simulation<T>>.Create(SimulationModule.Lift2<T, U, T>(m, new Simulation<T>(new RunValueThunk<T>(init)), item));
                case 1:
                    var item1 = ((Boxed<Simulation<U>>.Array1Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(Array1Ops.Fold<T, U>(m, init, item1));
                case 2:
                    var item2 = ((Boxed<Simulation<U>>.Array2Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(Array2Ops.Fold<T, U>(m, init, item2));
                case 3:
                    var item3 = ((Boxed<Simulation<U>>.Array3Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(Array3Ops.Fold<T, U>(m, init, item3));
                case 4:
                    var item4 = ((Boxed<Simulation<U>>.Array4Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(Array4Ops.Fold<T, U>(m, init, item4));
                default:
                    var item5 = ((Boxed<Simulation<U>>.Array5Case)expr).Item;
                    return Boxed<Simulation<T>>.Create(ClosureFactory2.Fold<T, U>(m, init, item5));
            }
        }

        /// <summary>
        /// Fold the dynamic array starting from the initial value.
        /// </summary>
        public static Boxed<Dynamics<T>> FoldArray<T, U>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Boxed<Dynamics<U>> expr)
        {
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<Dynamics<U>>.ScalarCase)expr).Item;
                    // Same again for dynamics, with PointValueThunk yielding init at every point.
                    return Boxed<Dynamics<T>>.Create(DynamicsModule.Lift2<T, U, T>(m, new Dynamics<T>(new PointValueThunk<T>(init)), item));
                case 1:
                    var item1 = ((Boxed<Dynamics<U>>.Array1Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(Array1Ops.Fold<T, U>(m, init, item1));
                case 2:
                    var item2 = ((Boxed<Dynamics<U>>.Array2Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(Array2Ops.Fold<T, U>(m, init, item2));
                case 3:
                    var item3 = ((Boxed<Dynamics<U>>.Array3Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(Array3Ops.Fold<T, U>(m, init, item3));
                case 4:
                    var item4 = ((Boxed<Dynamics<U>>.Array4Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(Array4Ops.Fold<T, U>(m, init, item4));
                default:
                    var item5 = ((Boxed<Dynamics<U>>.Array5Case)expr).Item;
                    return Boxed<Dynamics<T>>.Create(ClosureFactory2.Fold<T, U>(m, init, item5));
            }
        }

        /// <summary>
        /// Fold the block array starting from the initial value.
        /// </summary>
        public static Boxed<Block<V, T>> FoldArray<T, U, V>(FSharpFunc<T, FSharpFunc<U, T>> m, T init, Boxed<Block<V, U>> expr)
        {
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<Block<V, U>>.ScalarCase)expr).Item;
                    // init becomes a constant block through TupleBlockValueThunk, which ignores
                    // the block input and hands init to the continuation, and BlockModule.Lift2
                    // combines that block with the scalar block using m.
                    return Boxed<Block<V, T>>.Create(BlockModule.Lift2<T, U, T, V>(m, new Block<V, T>(new TupleBlockValueThunk<T, V>(init)), item));
                case 1:
                    var item1 = ((Boxed<Block<V, U>>.Array1Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(Array1Ops.Fold<T, U, V>(m, init, item1));
                case 2:
                    var item2 = ((Boxed<Block<V, U>>.Array2Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(Array2Ops.Fold<T, U, V>(m, init, item2));
                case 3:
                    var item3 = ((Boxed<Block<V, U>>.Array3Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(Array3Ops.Fold<T, U, V>(m, init, item3));
                case 4:
                    var item4 = ((Boxed<Block<V, U>>.Array4Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(Array4Ops.Fold<T, U, V>(m, init, item4));
                default:
                    var item5 = ((Boxed<Block<V, U>>.Array5Case)expr).Item;
                    return Boxed<Block<V, T>>.Create(ClosureFactory2.Fold<T, U, V>(m, init, item5));
            }
        }

        /// <summary>
        /// Fold the array of transact functions starting from the initial value.
        /// </summary>
        internal static Boxed<FSharpFunc<TransactMap, Eventive<T>>> FoldArray<T, U>(
            FSharpFunc<T, FSharpFunc<U, T>> m, T init, Boxed<FSharpFunc<TransactMap, Eventive<U>>> expr)
        {
            // Transact functions defer the fold as well. Each case returns a thunk that, once
            // given a transact, either lifts m over a constant eventive and the scalar function's
            // eventive, or folds the array case with that transact.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<FSharpFunc<TransactMap, Eventive<U>>>.ScalarCase)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new EventiveLift2Thunk<T, U>(m, init, item));
                case 1:
                    var item1 = ((Boxed<FSharpFunc<TransactMap, Eventive<U>>>.Array1Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new EventiveArray1Thunk<T, U>(m, init, item1));
                case 2:
                    var item2 = ((Boxed<FSharpFunc<TransactMap, Eventive<U>>>.Array2Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new EventiveArray2Thunk<T, U>(m, init, item2));
                case 3:
                    var item3 = ((Boxed<FSharpFunc<TransactMap, Eventive<U>>>.Array3Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new EventiveArray3Thunk<T, U>(m, init, item3));
                case 4:
                    var item4 = ((Boxed<FSharpFunc<TransactMap, Eventive<U>>>.Array4Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new EventiveArray4Thunk<T, U>(m, init, item4));
                default:
                    var item5 = ((Boxed<FSharpFunc<TransactMap, Eventive<U>>>.Array5Case)expr).Item;
                    return Boxed<FSharpFunc<TransactMap, Eventive<T>>>.Create(new EventiveArray5Thunk<T, U>(m, init, item5));
            }
        }

        /// <summary>
        /// Fold the array of transact pair functions starting from the initial value.
        /// </summary>
        internal static Boxed<FSharpFunc<TransactPair, Eventive<T>>> FoldArray<T, U>(
            FSharpFunc<T, FSharpFunc<U, T>> m, T init, Boxed<FSharpFunc<TransactPair, Eventive<U>>> expr)
        {
            // Pair counterpart of the overload above; the array thunks split the pair into its two
            // transacts before folding.
            switch (expr.Tag)
            {
                case 0:
                    var item = ((Boxed<FSharpFunc<TransactPair, Eventive<U>>>.ScalarCase)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new TupleEventiveLift2Thunk<T, U>(m, init, item));
                case 1:
                    var item1 = ((Boxed<FSharpFunc<TransactPair, Eventive<U>>>.Array1Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new TupleEventiveArray1Thunk<T, U>(m, init, item1));
                case 2:
                    var item2 = ((Boxed<FSharpFunc<TransactPair, Eventive<U>>>.Array2Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new TupleEventiveArray2Thunk<T, U>(m, init, item2));
                case 3:
                    var item3 = ((Boxed<FSharpFunc<TransactPair, Eventive<U>>>.Array3Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new TupleEventiveArray3Thunk<T, U>(m, init, item3));
                case 4:
                    var item4 = ((Boxed<FSharpFunc<TransactPair, Eventive<U>>>.Array4Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new TupleEventiveArray4Thunk<T, U>(m, init, item4));
                default:
                    var item5 = ((Boxed<FSharpFunc<TransactPair, Eventive<U>>>.Array5Case)expr).Item;
                    return Boxed<FSharpFunc<TransactPair, Eventive<T>>>.Create(new TupleEventiveArray5Thunk<T, U>(m, init, item5));
            }
        }

        /// <summary>
        /// Result source.
        /// </summary>
        public static ResultSource CreateResultSource<T>(string entityName, Boxed<T> x,
            ResultId id, FSharpFunc<string, FSharpFunc<T, FSharpFunc<ResultId, ResultSource>>> f)
        {
            // f is a curried three-argument function. For a scalar it is called once with the
            // entity name, the item and id, while each array case passes f with the same name and
            // id to its helper, which decides how the items become sources.
            switch (x.Tag)
            {
                case 0:
                    var item4 = ((Boxed<T>.ScalarCase)x).Item;
                    return FSharpFunc<string, T>.InvokeFast<ResultId, ResultSource>(f, entityName, item4, id);
                case 1:
                    var item3 = ((Boxed<T>.Array1Case)x).Item;
                    return Array1Ops.CreateResultSource<T>(entityName, item3, id, f);
                case 2:
                    var item2 = ((Boxed<T>.Array2Case)x).Item;
                    return Array2Ops.CreateResultSource<T>(entityName, item2, id, f);
                case 3:
                    var item1 = ((Boxed<T>.Array3Case)x).Item;
                    return Array3Ops.CreateResultSource<T>(entityName, item1, id, f);
                case 4:
                    var item = ((Boxed<T>.Array4Case)x).Item;
                    return Array4Ops.CreateResultSource<T>(entityName, item, id, f);
                default:
                    var item5 = ((Boxed<T>.Array5Case)x).Item;
                    return ClosureFactory2.CreateResultSource<T>(entityName, item5, id, f);
            }
        }

        /// <summary>
        /// Take the elements by the indices starting from the specified position.
        /// </summary>
        internal static Boxed<T> SliceByIndices<T>(int[] dims, int i, Boxed<T> x)
        {
            // Loop form of a recursion over dims starting at position i: each pass replaces x with
            // its element at dims[i] through GetElement and moves i forward, and the loop ends
            // when i reaches dims.Length. Example: dims {2, 5} with i 0 gives element 5 of element
            // 2 of x. With i already equal to dims.Length, x comes back untouched; i must lie
            // between 0 and dims.Length for the loop to end normally.
            while (true)
            {
                if (i == dims.Length)
                {
                    return x;
                }
                else
                {
                    // i_ holds the next position, so dims[i] is read with the current position
                    // before i advances.
                    var i_ = i + 1;
                    x = ArrayOps.GetElement<T>(x, dims[i]);
                    i = i_;
                }
            }
        }

        /// <summary>
        /// Two-argument closure that lets ArrayModule.Reduce in CombineAll call CombineSameShape.
        /// Deriving from OptimizedClosures.FSharpFunc lets F# pass both arguments in one call
        /// instead of through a partial application.
        /// </summary>
        internal sealed class CombineSameShapeFunc<T0> : OptimizedClosures.FSharpFunc<Boxed<T0>, Boxed<T0>, Boxed<T0>>
        {
            /// <summary>
            /// Shared instance per element type; the closure holds no state, so one suffices.
            /// </summary>
            internal static readonly CombineSameShapeFunc<T0> Instance = new CombineSameShapeFunc<T0>();

            internal CombineSameShapeFunc()
            {
            }

            public override Boxed<T0> Invoke(Boxed<T0> expr1, Boxed<T0> expr2)
            {
                return ArrayOps.CombineSameShape<T0>(expr1, expr2);
            }
        }

        /// <summary>
        /// Parameter body built by ParameterFromArray. Source holds the candidates to select from.
        /// </summary>
        internal sealed class ParameterFromArrayThunk<T0> : FSharpFunc<Run, T0>
        {
            public Boxed<Parameter<T0>> Source;
            /// <summary>
            /// Index parameters. They are combined into one index array on every invocation, not
            /// when this object is built.
            /// </summary>
            public Parameter<int>[] Factors;

            internal ParameterFromArrayThunk(Boxed<Parameter<T0>> source, Parameter<int>[] factors)
            {
                Source = source;
                Factors = factors;
            }

            public override T0 Invoke(Run run)
            {
                // The index parameters are combined into one Parameter<int[]> on each call, then a
                // ParameterApplyThunk evaluates the indices and the chosen element with the same
                // run.
                Parameter<int[]> indices = ParameterModule.OfArray<int>(Factors);
                var p = new Parameter<T0>(new ParameterApplyThunk<T0>(Source, indices));
                // Invoke.Invoke runs the underlying function of the parameter with this run.
                return p.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Evaluates the index array for a run, selects from Source through GetElements, and
        /// requires the result to be a single parameter, which it then evaluates with the same run.
        /// </summary>
        internal sealed class ParameterApplyThunk<T0> : FSharpFunc<Run, T0>
        {
            public Boxed<Parameter<T0>> Source;
            public Parameter<int[]> Indices;

            internal ParameterApplyThunk(Boxed<Parameter<T0>> source, Parameter<int[]> indices)
            {
                Source = source;
                Indices = indices;
            }

            public override T0 Invoke(Run run)
            {
                // Indices are computed first because the selection depends on them; both they and
                // the selected parameter see the same run.
                int[] indices = Indices.Invoke.Invoke(run);
                // If the indices leave an array rather than a single parameter, GetScalar throws a
                // DefinitionError here.
                Parameter<T0> p = ArrayOps.GetScalar<Parameter<T0>>(ArrayOps.GetElements<Parameter<T0>>(Source, indices));
                return p.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Simulation body built by SimulationFromArray. For each run it asks SimulationAt for the
        /// simulation chosen through Factors, passing null as the third argument, and runs the
        /// result.
        /// </summary>
        internal sealed class SimulationFromArrayThunk<T0> : FSharpFunc<Run, T0>
        {
            public Boxed<Simulation<T0>> Source;
            public Simulation<int>[] Factors;

            internal SimulationFromArrayThunk(Boxed<Simulation<T0>> source, Simulation<int>[] factors)
            {
                Source = source;
                Factors = factors;
            }

            public override T0 Invoke(Run run)
            {
                Simulation<T0> s = ArrayOps.SimulationAt<T0>(Source, Factors, null);
                return s.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Simulation counterpart of ParameterApplyThunk: the index array and the selected
        /// simulation run with the same Run, and a selection that is not a single element throws in
        /// GetScalar.
        /// </summary>
        internal sealed class SimulationApplyThunk<T0> : FSharpFunc<Run, T0>
        {
            public Boxed<Simulation<T0>> Source;
            public Simulation<int[]> Indices;

            internal SimulationApplyThunk(Boxed<Simulation<T0>> source, Simulation<int[]> indices)
            {
                Source = source;
                Indices = indices;
            }

            public override T0 Invoke(Run run)
            {
                int[] indices = Indices.Invoke.Invoke(run);
                Simulation<T0> s = ArrayOps.GetScalar<Simulation<T0>>(ArrayOps.GetElements<Simulation<T0>>(Source, indices));
                return s.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Dynamics body built by DynamicsFromArray; the selection is made again at every Point
        /// through DynamicsAt and then evaluated at that point.
        /// </summary>
        internal sealed class DynamicsFromArrayThunk<T0> : FSharpFunc<Point, T0>
        {
            public Boxed<Dynamics<T0>> Source;
            public Dynamics<int>[] Factors;

            internal DynamicsFromArrayThunk(Boxed<Dynamics<T0>> source, Dynamics<int>[] factors)
            {
                Source = source;
                Factors = factors;
            }

            public override T0 Invoke(Point point)
            {
                Dynamics<T0> d = ArrayOps.DynamicsAt<T0>(Source, Factors, null);
                return d.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Point-level counterpart of ParameterApplyThunk. The index dynamics and the chosen
        /// dynamics are evaluated at the same point, so the selection can change from point to
        /// point as the indices do.
        /// </summary>
        internal sealed class DynamicsApplyThunk<T0> : FSharpFunc<Point, T0>
        {
            public Boxed<Dynamics<T0>> Source;
            public Dynamics<int[]> Indices;

            internal DynamicsApplyThunk(Boxed<Dynamics<T0>> source, Dynamics<int[]> indices)
            {
                Source = source;
                Indices = indices;
            }

            public override T0 Invoke(Point point)
            {
                int[] indices = Indices.Invoke.Invoke(point);
                Dynamics<T0> d = ArrayOps.GetScalar<Dynamics<T0>>(ArrayOps.GetElements<Dynamics<T0>>(Source, indices));
                return d.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Block body built by BlockFromArray. Its argument tuple carries the block input, the
        /// process id, the continuation parameters and the current point.
        /// </summary>
        internal sealed class BlockArrayProcThunk<T0, U> : FSharpFunc<Tuple<T0, ProcId, ContParams<U>, Point>, Unit>
        {
            public Boxed<Block<T0, U>> Blocks;
            /// <summary>
            /// Index blocks, handed to BlockProcAt together with each input the block receives.
            /// </summary>
            public Block<T0, int>[] Procs;

            internal BlockArrayProcThunk(Boxed<Block<T0, U>> blocks, Block<T0, int>[] procs)
            {
                Blocks = blocks;
                Procs = procs;
            }

            public override Unit Invoke(Tuple<T0, ProcId, ContParams<U>, Point> args)
            {
                T0 input = args.Item1;
                ProcId pid = args.Item2;
                ContParams<U> cont = args.Item3;
                Point point = args.Item4;
                // A pending cancellation is handled before any work: the flag is cleared and the
                // continuation CCont is called with unit at the current point, so neither the
                // index blocks nor a selected block run.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // BlockProcAt produces a process from the candidate blocks, the index blocks and
                // the input; that process then runs with the caller's process id, continuation
                // parameters and point.
                Proc<U> proc = ArrayOps.BlockProcAt<T0, U>(Blocks, Procs, input);
                return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<U>, Point>(pid, cont, point));
            }
        }

        /// <summary>
        /// Process body that runs every index block on Input, gathers their results into one index
        /// array, and continues with the block those indices select. Failures while setting this up
        /// are passed to the error continuation rather than thrown.
        /// </summary>
        internal sealed class BlockRunArrayThunk<T0, U> : FSharpFunc<Tuple<ProcId, ContParams<U>, Point>, Unit>
        {
            public Boxed<Block<T0, U>> Blocks;
            public Block<T0, int>[] BlockArgs;
            /// <summary>
            /// Block input fixed at construction; every index block and the chosen block receive
            /// it.
            /// </summary>
            public T0 Input;

            internal BlockRunArrayThunk(Boxed<Block<T0, U>> blocks, Block<T0, int>[] blockArgs, T0 input)
            {
                Blocks = blocks;
                BlockArgs = blockArgs;
                Input = input;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<U>, Point> args)
            {
                ProcId pid = args.Item1;
                ContParams<U> cont = args.Item2;
                Point point = args.Item3;
                // Same cancellation check as BlockArrayProcThunk, done before any index block is
                // started.
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // result and error are set inside the try and checked after it, so only failures
                // while building the processes are caught; an exception raised while result runs
                // is not caught here.
                Proc<U> result = null;
                Exception error = null;
                try
                {
                    // A null BlockArgs becomes an ArgumentNullException, which the catch below
                    // hands to ECont.
                    if (BlockArgs == null)
                    {
                        throw new ArgumentNullException("array");
                    }
                    // One Proc<int> per index block in BlockArgs order, each running its block on
                    // the same Input; an empty BlockArgs gives an empty process array.
                    var procs = new Proc<int>[BlockArgs.Length];
                    for (int i = 0; i < procs.Length; i++)
                    {
                        procs[i] = BlockModule.Run<T0, int>(Input, BlockArgs[i]);
                    }
                    // ProcModule.OfArray combines the index processes into one process yielding
                    // the int array, which BlockProcClosure runs before choosing the block.
                    Proc<int[]> indices = ProcModule.OfArray<int>(procs);
                    result = new Proc<U>(new BlockProcClosure<T0, U>(Blocks, Input, indices));
                }
                catch (Exception exn)
                {
                    // A RuntimeWrappedException carries a thrown object that does not derive from
                    // Exception; its WrappedException is passed on in place of the wrapper.
                    var wrapped = exn as RuntimeWrappedException;
                    error = wrapped != null ? (Exception)wrapped.WrappedException : exn;
                }
                if (error == null)
                {
                    return result.Invoke.Invoke(new Tuple<ProcId, ContParams<U>, Point>(pid, cont, point));
                }
                // Setup errors go to the error continuation ECont at the current point instead of
                // propagating to the caller.
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, error, point);
            }
        }

        internal sealed partial class BlockArrayClosure<T0, U> : OptimizedClosures.FSharpFunc<int[], Point, Unit>
        {
            /// <summary>
            /// Continuation that receives the computed index array and the point. It keeps the
            /// candidate blocks, the block input and the caller's process id and continuation
            /// parameters, so the chosen block continues where the caller expects.
            /// </summary>
            public Boxed<Block<T0, U>> Blocks;
            public T0 Input;
            public ProcId ProcId;
            public ContParams<U> ContParams;

            internal BlockArrayClosure(Boxed<Block<T0, U>> blocks, T0 input, ProcId procId, ContParams<U> contParams)
            {
                Blocks = blocks;
                Input = input;
                ProcId = procId;
                ContParams = contParams;
            }

            public override Unit Invoke(int[] indices, Point point)
            {
                // The indices select the block that the input then passes.
                Block<T0, U> block = ArrayOps.GetScalar<Block<T0, U>>(ArrayOps.GetElements<Block<T0, U>>(Blocks, indices));
                // The selected block receives the same input and the caller's continuation
                // parameters, so its result goes to the caller's continuation, not to the one used
                // for the index process.
                return block.Invoke.Invoke(new Tuple<T0, ProcId, ContParams<U>, Point>(Input, ProcId, ContParams, point));
            }
        }

        internal sealed partial class BlockProcClosure<T0, U> : FSharpFunc<Tuple<ProcId, ContParams<U>, Point>, Unit>
        {
            /// <summary>
            /// Process that runs the index process Proc and, through a BlockArrayClosure
            /// continuation, starts the block those indices select.
            /// </summary>
            public Boxed<Block<T0, U>> Blocks;
            public T0 Input;
            public Proc<int[]> Proc;

            internal BlockProcClosure(Boxed<Block<T0, U>> blocks, T0 input, Proc<int[]> proc)
            {
                Blocks = blocks;
                Input = input;
                Proc = proc;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<U>, Point> args)
            {
                ProcId pid = args.Item1;
                ContParams<U> cont = args.Item2;
                // The continuation for the index array reuses cont.Aux, so cancellation and error
                // handling stay shared with the caller; only the success continuation is replaced
                // by BlockArrayClosure.
                ContParams<int[]> next = new ContParams<int[]>(new BlockArrayClosure<T0, U>(Blocks, Input, pid, cont), cont.Aux);
                return Proc.Invoke.Invoke(new Tuple<ProcId, ContParams<int[]>, Point>(pid, next, args.Item3));
            }
        }

        /// <summary>
        /// Eventive body for one transact: it evaluates every index function on Transact, combines
        /// their eventives into one Eventive&lt;int[]&gt;, and then runs an EventiveApplyThunk at
        /// the same point.
        /// </summary>
        internal sealed class EventiveArrayThunk<T0> : FSharpFunc<Point, T0>
        {
            public Boxed<FSharpFunc<TransactMap, Eventive<T0>>> Source;
            public FSharpFunc<TransactMap, Eventive<int>>[] Functions;
            /// <summary>
            /// The transact captured when TransactEventiveThunk built this eventive; each index
            /// function and the selected function see this same value.
            /// </summary>
            public TransactMap Transact;

            internal EventiveArrayThunk(Boxed<FSharpFunc<TransactMap, Eventive<T0>>> source, FSharpFunc<TransactMap, Eventive<int>>[] functions, TransactMap transact)
            {
                Source = source;
                Functions = functions;
                Transact = transact;
            }

            public override T0 Invoke(Point point)
            {
                // A null array of index functions becomes an ArgumentNullException, which
                // propagates to the caller because nothing in this method catches it.
                if (Functions == null)
                {
                    throw new ArgumentNullException("array");
                }
                var items = new Eventive<int>[Functions.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    // Each index function is applied to the same transact, in array order.
                    items[i] = Functions[i].Invoke(Transact);
                }
                Eventive<int[]> indices = EventiveModule.OfArray<int>(items);
                var e = new Eventive<T0>(new EventiveApplyThunk<T0>(Source, Transact, indices));
                return e.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Transact function returned by EventiveFromArray. Each transact gets its own
        /// EventiveArrayThunk, so no index is evaluated until the resulting eventive runs at a
        /// point.
        /// </summary>
        internal sealed class TransactEventiveThunk<T0> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public Boxed<FSharpFunc<TransactMap, Eventive<T0>>> Source;
            public FSharpFunc<TransactMap, Eventive<int>>[] Functions;

            internal TransactEventiveThunk(Boxed<FSharpFunc<TransactMap, Eventive<T0>>> source, FSharpFunc<TransactMap, Eventive<int>>[] functions)
            {
                Source = source;
                Functions = functions;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return new Eventive<T0>(new EventiveArrayThunk<T0>(Source, Functions, transact));
            }
        }

        /// <summary>
        /// Evaluates the index eventive at the point, selects from Source through GetElements,
        /// requires a single function, applies it to the same transact and runs the resulting
        /// eventive at the same point.
        /// </summary>
        internal sealed class EventiveApplyThunk<T0> : FSharpFunc<Point, T0>
        {
            public Boxed<FSharpFunc<TransactMap, Eventive<T0>>> Source;
            public TransactMap Transact;
            public Eventive<int[]> Indices;

            internal EventiveApplyThunk(Boxed<FSharpFunc<TransactMap, Eventive<T0>>> source, TransactMap transact, Eventive<int[]> indices)
            {
                Source = source;
                Transact = transact;
                Indices = indices;
            }

            public override T0 Invoke(Point point)
            {
                int[] indices = Indices.Invoke.Invoke(point);
                var selected = ArrayOps.GetElements<FSharpFunc<TransactMap, Eventive<T0>>>(Source, indices);
                // GetScalar throws a DefinitionError when the indices leave an array of functions
                // rather than one.
                Eventive<T0> e = ArrayOps.GetScalar<FSharpFunc<TransactMap, Eventive<T0>>>(selected).Invoke(Transact);
                return e.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Pair version of EventiveArrayThunk; the whole pair is given to each index function and
        /// later to the selected function.
        /// </summary>
        internal sealed class TupleEventiveArrayThunk<T0> : FSharpFunc<Point, T0>
        {
            public Boxed<FSharpFunc<TransactPair, Eventive<T0>>> Source;
            public FSharpFunc<TransactPair, Eventive<int>>[] Functions;
            public TransactPair Pair;

            internal TupleEventiveArrayThunk(Boxed<FSharpFunc<TransactPair, Eventive<T0>>> source, FSharpFunc<TransactPair, Eventive<int>>[] functions, TransactPair pair)
            {
                Source = source;
                Functions = functions;
                Pair = pair;
            }

            public override T0 Invoke(Point point)
            {
                if (Functions == null)
                {
                    throw new ArgumentNullException("array");
                }
                var items = new Eventive<int>[Functions.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = Functions[i].Invoke(Pair);
                }
                Eventive<int[]> indices = EventiveModule.OfArray<int>(items);
                var e = new Eventive<T0>(new TupleEventiveApplyThunk<T0>(Source, Pair, indices));
                return e.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Transact-pair function returned by the pair overload of EventiveFromArray; each pair
        /// gets a new TupleEventiveArrayThunk.
        /// </summary>
        internal sealed class TupleEventiveThunk<T0> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public Boxed<FSharpFunc<TransactPair, Eventive<T0>>> Source;
            public FSharpFunc<TransactPair, Eventive<int>>[] Functions;

            internal TupleEventiveThunk(Boxed<FSharpFunc<TransactPair, Eventive<T0>>> source, FSharpFunc<TransactPair, Eventive<int>>[] functions)
            {
                Source = source;
                Functions = functions;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                return new Eventive<T0>(new TupleEventiveArrayThunk<T0>(Source, Functions, pair));
            }
        }

        /// <summary>
        /// Pair version of EventiveApplyThunk: indices at the point, one selected function, applied
        /// to the same pair and run at the same point.
        /// </summary>
        internal sealed class TupleEventiveApplyThunk<T0> : FSharpFunc<Point, T0>
        {
            public Boxed<FSharpFunc<TransactPair, Eventive<T0>>> Source;
            public TransactPair Pair;
            public Eventive<int[]> Indices;

            internal TupleEventiveApplyThunk(Boxed<FSharpFunc<TransactPair, Eventive<T0>>> source, TransactPair pair, Eventive<int[]> indices)
            {
                Source = source;
                Pair = pair;
                Indices = indices;
            }

            public override T0 Invoke(Point point)
            {
                int[] indices = Indices.Invoke.Invoke(point);
                var selected = ArrayOps.GetElements<FSharpFunc<TransactPair, Eventive<T0>>>(Source, indices);
                Eventive<T0> e = ArrayOps.GetScalar<FSharpFunc<TransactPair, Eventive<T0>>>(selected).Invoke(Pair);
                return e.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Mapping used by IntegrateDynamics to turn the boxed initial value into plain dynamics.
        /// It is a stateless singleton and fails with DefinitionError on a non-scalar value.
        /// </summary>
        internal sealed class UnwrapDynamicsFunc : FSharpFunc<Boxed<Dynamics<double>>, Dynamics<double>>
        {
            internal static readonly UnwrapDynamicsFunc Instance = new UnwrapDynamicsFunc();

            internal UnwrapDynamicsFunc()
            {
            }

            public override Dynamics<double> Invoke(Boxed<Dynamics<double>> expr)
            {
                return ArrayOps.GetScalar<Dynamics<double>>(expr);
            }
        }

        /// <summary>
        /// Runs when the lazy initial value in IntegrateDynamics is first forced. It builds,
        /// without running anything, a dynamics whose value at a point comes from the dynamics the
        /// simulation yields for that point's run.
        /// </summary>
        internal sealed class LazyDynamicsThunk : FSharpFunc<Unit, Dynamics<double>>
        {
            public Simulation<Dynamics<double>> Simulation;

            internal LazyDynamicsThunk(Simulation<Dynamics<double>> simulation)
            {
                Simulation = simulation;
            }

            public override Dynamics<double> Invoke(Unit unit)
            {
                // PointRunFunc turns the simulation into a dynamics of dynamics, and
                // FlattenDynamicsFunc evaluates both the outer and the inner one at the same
                // point.
                var nested = new Dynamics<Dynamics<double>>(new PointRunFunc(Simulation));
                return new Dynamics<double>(new FlattenDynamicsFunc(nested));
            }
        }

        /// <summary>
        /// Flattens a dynamics of dynamics: at a point it obtains the inner dynamics and evaluates
        /// it at that same point. If the outer value at point p is a dynamics g, the result at p is
        /// g evaluated at p.
        /// </summary>
        internal sealed class FlattenDynamicsFunc : FSharpFunc<Point, double>
        {
            public Dynamics<Dynamics<double>> Dynamics;

            internal FlattenDynamicsFunc(Dynamics<Dynamics<double>> dynamics)
            {
                Dynamics = dynamics;
            }

            public override double Invoke(Point point)
            {
                Dynamics<double> d = Dynamics.Invoke.Invoke(point);
                return d.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Reads the simulation with the run that the point belongs to, so every point of one run
        /// receives the simulation's result for that run.
        /// </summary>
        internal sealed class PointRunFunc : FSharpFunc<Point, Dynamics<double>>
        {
            public Simulation<Dynamics<double>> Simulation;

            internal PointRunFunc(Simulation<Dynamics<double>> simulation)
            {
                Simulation = simulation;
            }

            public override Dynamics<double> Invoke(Point point)
            {
                return Simulation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Same body as UnwrapDynamicsFunc; SmoothDynamics uses it to unwrap x.
        /// </summary>
        internal sealed class UnwrapDynamicsSmoothFunc : FSharpFunc<Boxed<Dynamics<double>>, Dynamics<double>>
        {
            internal static readonly UnwrapDynamicsSmoothFunc Instance = new UnwrapDynamicsSmoothFunc();

            internal UnwrapDynamicsSmoothFunc()
            {
            }

            public override Dynamics<double> Invoke(Boxed<Dynamics<double>> expr)
            {
                return ArrayOps.GetScalar<Dynamics<double>>(expr);
            }
        }

        /// <summary>
        /// Builds the first lazy input of SmoothDynamics in the same way as LazyDynamicsThunk.
        /// </summary>
        internal sealed class LazyDynamicsSmoothThunk : FSharpFunc<Unit, Dynamics<double>>
        {
            public Simulation<Dynamics<double>> Simulation;

            internal LazyDynamicsSmoothThunk(Simulation<Dynamics<double>> simulation)
            {
                Simulation = simulation;
            }

            public override Dynamics<double> Invoke(Unit unit)
            {
                var nested = new Dynamics<Dynamics<double>>(new PointRunSmoothFunc(Simulation));
                return new Dynamics<double>(new FlattenDynamicsSmoothFunc(nested));
            }
        }

        /// <summary>
        /// Same flattening as FlattenDynamicsFunc, for the first lazy input of SmoothDynamics.
        /// </summary>
        internal sealed class FlattenDynamicsSmoothFunc : FSharpFunc<Point, double>
        {
            public Dynamics<Dynamics<double>> Dynamics;

            internal FlattenDynamicsSmoothFunc(Dynamics<Dynamics<double>> dynamics)
            {
                Dynamics = dynamics;
            }

            public override double Invoke(Point point)
            {
                Dynamics<double> d = Dynamics.Invoke.Invoke(point);
                return d.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Same as PointRunFunc: the simulation is read with the run of the given point.
        /// </summary>
        internal sealed class PointRunSmoothFunc : FSharpFunc<Point, Dynamics<double>>
        {
            public Simulation<Dynamics<double>> Simulation;

            internal PointRunSmoothFunc(Simulation<Dynamics<double>> simulation)
            {
                Simulation = simulation;
            }

            public override Dynamics<double> Invoke(Point point)
            {
                return Simulation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Same body as UnwrapDynamicsFunc; SmoothDynamics uses it to unwrap y.
        /// </summary>
        internal sealed class UnwrapDynamicsDelayFunc : FSharpFunc<Boxed<Dynamics<double>>, Dynamics<double>>
        {
            internal static readonly UnwrapDynamicsDelayFunc Instance = new UnwrapDynamicsDelayFunc();

            internal UnwrapDynamicsDelayFunc()
            {
            }

            public override Dynamics<double> Invoke(Boxed<Dynamics<double>> expr)
            {
                return ArrayOps.GetScalar<Dynamics<double>>(expr);
            }
        }

        /// <summary>
        /// Builds the second lazy input of SmoothDynamics in the same way as LazyDynamicsThunk.
        /// </summary>
        internal sealed class LazyDynamicsDelayThunk : FSharpFunc<Unit, Dynamics<double>>
        {
            public Simulation<Dynamics<double>> Simulation;

            internal LazyDynamicsDelayThunk(Simulation<Dynamics<double>> simulation)
            {
                Simulation = simulation;
            }

            public override Dynamics<double> Invoke(Unit unit)
            {
                var nested = new Dynamics<Dynamics<double>>(new PointRunDelayFunc(Simulation));
                return new Dynamics<double>(new FlattenDynamicsDelayFunc(nested));
            }
        }

        /// <summary>
        /// Same flattening as FlattenDynamicsFunc, for the second lazy input of SmoothDynamics.
        /// </summary>
        internal sealed class FlattenDynamicsDelayFunc : FSharpFunc<Point, double>
        {
            public Dynamics<Dynamics<double>> Dynamics;

            internal FlattenDynamicsDelayFunc(Dynamics<Dynamics<double>> dynamics)
            {
                Dynamics = dynamics;
            }

            public override double Invoke(Point point)
            {
                Dynamics<double> d = Dynamics.Invoke.Invoke(point);
                return d.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Same as PointRunFunc, for the second lazy input of SmoothDynamics.
        /// </summary>
        internal sealed class PointRunDelayFunc : FSharpFunc<Point, Dynamics<double>>
        {
            public Simulation<Dynamics<double>> Simulation;

            internal PointRunDelayFunc(Simulation<Dynamics<double>> simulation)
            {
                Simulation = simulation;
            }

            public override Dynamics<double> Invoke(Point point)
            {
                return Simulation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Same body as UnwrapDynamicsFunc; DelayDynamics uses it to unwrap sec.
        /// </summary>
        internal sealed class UnwrapDynamicsDelayNIFunc : FSharpFunc<Boxed<Dynamics<double>>, Dynamics<double>>
        {
            internal static readonly UnwrapDynamicsDelayNIFunc Instance = new UnwrapDynamicsDelayNIFunc();

            internal UnwrapDynamicsDelayNIFunc()
            {
            }

            public override Dynamics<double> Invoke(Boxed<Dynamics<double>> expr)
            {
                return ArrayOps.GetScalar<Dynamics<double>>(expr);
            }
        }

        /// <summary>
        /// Builds the lazy sec input of DelayDynamics in the same way as LazyDynamicsThunk.
        /// </summary>
        internal sealed class LazyDynamicsDelayNIThunk : FSharpFunc<Unit, Dynamics<double>>
        {
            public Simulation<Dynamics<double>> Simulation;

            internal LazyDynamicsDelayNIThunk(Simulation<Dynamics<double>> simulation)
            {
                Simulation = simulation;
            }

            public override Dynamics<double> Invoke(Unit unit)
            {
                var nested = new Dynamics<Dynamics<double>>(new PointRunDelayNIFunc(Simulation));
                return new Dynamics<double>(new FlattenDynamicsDelayNIFunc(nested));
            }
        }

        /// <summary>
        /// Same flattening as FlattenDynamicsFunc, for the lazy input of DelayDynamics.
        /// </summary>
        internal sealed class FlattenDynamicsDelayNIFunc : FSharpFunc<Point, double>
        {
            public Dynamics<Dynamics<double>> Dynamics;

            internal FlattenDynamicsDelayNIFunc(Dynamics<Dynamics<double>> dynamics)
            {
                Dynamics = dynamics;
            }

            public override double Invoke(Point point)
            {
                Dynamics<double> d = Dynamics.Invoke.Invoke(point);
                return d.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Same as PointRunFunc, for the lazy input of DelayDynamics.
        /// </summary>
        internal sealed class PointRunDelayNIFunc : FSharpFunc<Point, Dynamics<double>>
        {
            public Simulation<Dynamics<double>> Simulation;

            internal PointRunDelayNIFunc(Simulation<Dynamics<double>> simulation)
            {
                Simulation = simulation;
            }

            public override Dynamics<double> Invoke(Point point)
            {
                return Simulation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Transact function produced by the transact overload of MapArray for an Array1: each
        /// transact is passed with the combiner and the array to Array1Ops.Reduce, which returns
        /// the eventive result.
        /// </summary>
        internal sealed class Array1CombineThunk<T0> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array1<FSharpFunc<TransactMap, Eventive<T0>>> Array1;

            internal Array1CombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array1<FSharpFunc<TransactMap, Eventive<T0>>> array1)
            {
                Combiner = combiner;
                Array1 = array1;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return Array1Ops.Reduce<T0>(Combiner, Array1, transact);
            }
        }

        /// <summary>
        /// Same as Array1CombineThunk for the Array2 case, through Array2Ops.Reduce.
        /// </summary>
        internal sealed class Array2CombineThunk<T0> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array2<FSharpFunc<TransactMap, Eventive<T0>>> Array2;

            internal Array2CombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array2<FSharpFunc<TransactMap, Eventive<T0>>> array2)
            {
                Combiner = combiner;
                Array2 = array2;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return Array2Ops.Reduce<T0>(Combiner, Array2, transact);
            }
        }

        /// <summary>
        /// Same as Array1CombineThunk for the Array3 case, through Array3Ops.Reduce.
        /// </summary>
        internal sealed class Array3CombineThunk<T0> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array3<FSharpFunc<TransactMap, Eventive<T0>>> Array3;

            internal Array3CombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array3<FSharpFunc<TransactMap, Eventive<T0>>> array3)
            {
                Combiner = combiner;
                Array3 = array3;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return Array3Ops.Reduce<T0>(Combiner, Array3, transact);
            }
        }

        /// <summary>
        /// Same as Array1CombineThunk for the Array4 case, through Array4Ops.Reduce.
        /// </summary>
        internal sealed class Array4CombineThunk<T0> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array4<FSharpFunc<TransactMap, Eventive<T0>>> Array4;

            internal Array4CombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array4<FSharpFunc<TransactMap, Eventive<T0>>> array4)
            {
                Combiner = combiner;
                Array4 = array4;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return Array4Ops.Reduce<T0>(Combiner, Array4, transact);
            }
        }

        /// <summary>
        /// Same as Array1CombineThunk for the Array5 case, through ClosureFactory2.Reduce.
        /// </summary>
        internal sealed class Array5CombineThunk<T0> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array5<FSharpFunc<TransactMap, Eventive<T0>>> Array5;

            internal Array5CombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array5<FSharpFunc<TransactMap, Eventive<T0>>> array5)
            {
                Combiner = combiner;
                Array5 = array5;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return ClosureFactory2.Reduce<T0>(Combiner, Array5, transact);
            }
        }

        /// <summary>
        /// Pair counterpart of Array1CombineThunk: the pair is split into its first and second
        /// transact, which Array1Ops.Reduce takes as two separate arguments in that order.
        /// </summary>
        internal sealed class Array1TupleCombineThunk<T0> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array1<FSharpFunc<TransactPair, Eventive<T0>>> Array1;

            internal Array1TupleCombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array1<FSharpFunc<TransactPair, Eventive<T0>>> array1)
            {
                Combiner = combiner;
                Array1 = array1;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return Array1Ops.Reduce<T0>(Combiner, Array1, first, second);
            }
        }

        /// <summary>
        /// Same as Array1TupleCombineThunk for the Array2 case, through Array2Ops.Reduce.
        /// </summary>
        internal sealed class Array2TupleCombineThunk<T0> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array2<FSharpFunc<TransactPair, Eventive<T0>>> Array2;

            internal Array2TupleCombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array2<FSharpFunc<TransactPair, Eventive<T0>>> array2)
            {
                Combiner = combiner;
                Array2 = array2;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return Array2Ops.Reduce<T0>(Combiner, Array2, first, second);
            }
        }

        /// <summary>
        /// Same as Array1TupleCombineThunk for the Array3 case, through Array3Ops.Reduce.
        /// </summary>
        internal sealed class Array3TupleCombineThunk<T0> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array3<FSharpFunc<TransactPair, Eventive<T0>>> Array3;

            internal Array3TupleCombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array3<FSharpFunc<TransactPair, Eventive<T0>>> array3)
            {
                Combiner = combiner;
                Array3 = array3;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return Array3Ops.Reduce<T0>(Combiner, Array3, first, second);
            }
        }

        /// <summary>
        /// Same as Array1TupleCombineThunk for the Array4 case, through Array4Ops.Reduce.
        /// </summary>
        internal sealed class Array4TupleCombineThunk<T0> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array4<FSharpFunc<TransactPair, Eventive<T0>>> Array4;

            internal Array4TupleCombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array4<FSharpFunc<TransactPair, Eventive<T0>>> array4)
            {
                Combiner = combiner;
                Array4 = array4;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return Array4Ops.Reduce<T0>(Combiner, Array4, first, second);
            }
        }

        /// <summary>
        /// Same as Array1TupleCombineThunk for the Array5 case, through ClosureFactory2.Reduce.
        /// </summary>
        internal sealed class Array5TupleCombineThunk<T0> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<T0, T0>> Combiner;
            public Array5<FSharpFunc<TransactPair, Eventive<T0>>> Array5;

            internal Array5TupleCombineThunk(FSharpFunc<T0, FSharpFunc<T0, T0>> combiner, Array5<FSharpFunc<TransactPair, Eventive<T0>>> array5)
            {
                Combiner = combiner;
                Array5 = array5;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return ClosureFactory2.Reduce<T0>(Combiner, Array5, first, second);
            }
        }

        /// <summary>
        /// Constant parameter body that ignores the run and returns Value; FoldArray uses it to
        /// lift init into a parameter.
        /// </summary>
        internal sealed class ParameterValueThunk<T0> : FSharpFunc<Run, T0>
        {
            public T0 Value;

            internal ParameterValueThunk(T0 value)
            {
                Value = value;
            }

            public override T0 Invoke(Run run)
            {
                return Value;
            }
        }

        /// <summary>
        /// Constant simulation body for the simulation overload of FoldArray; the run is ignored.
        /// </summary>
        internal sealed class RunValueThunk<T0> : FSharpFunc<Run, T0>
        {
            public T0 Value;

            internal RunValueThunk(T0 value)
            {
                Value = value;
            }

            public override T0 Invoke(Run run)
            {
                return Value;
            }
        }

        /// <summary>
        /// Constant dynamics body for the dynamics overload of FoldArray; the point is ignored.
        /// </summary>
        internal sealed class PointValueThunk<T0> : FSharpFunc<Point, T0>
        {
            public T0 Value;

            internal PointValueThunk(T0 value)
            {
                Value = value;
            }

            public override T0 Invoke(Point point)
            {
                return Value;
            }
        }

        /// <summary>
        /// Constant block body: it ignores the block input and the process id, handles a pending
        /// cancellation like the other block bodies, and otherwise passes Value to the success
        /// continuation.
        /// </summary>
        internal sealed class TupleBlockValueThunk<T0, V> : FSharpFunc<Tuple<V, ProcId, ContParams<T0>, Point>, Unit>
        {
            public T0 Value;

            internal TupleBlockValueThunk(T0 value)
            {
                Value = value;
            }

            public override Unit Invoke(Tuple<V, ProcId, ContParams<T0>, Point> args)
            {
                ContParams<T0> cont = args.Item3;
                Point point = args.Item4;
                if (cont.Aux.Id.CancellationActivated)
                {
                    cont.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
                }
                // No process step happens between receiving the input and continuing, so Value
                // reaches Cont at the same point.
                return FSharpFunc<T0, Point>.InvokeFast<Unit>(cont.Cont, Value, point);
            }
        }

        /// <summary>
        /// Scalar case of the transact FoldArray: for each transact it lifts Combiner over a
        /// constant eventive holding Value and the eventive that Source yields for that transact.
        /// </summary>
        internal sealed class EventiveLift2Thunk<T0, U> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public FSharpFunc<TransactMap, Eventive<U>> Source;

            internal EventiveLift2Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, FSharpFunc<TransactMap, Eventive<U>> source)
            {
                Combiner = combiner;
                Value = value;
                Source = source;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return EventiveModule.Lift2<T0, U, T0>(Combiner, new Eventive<T0>(new EventiveValueThunk<T0>(Value)), Source.Invoke(transact));
            }
        }

        /// <summary>
        /// Constant eventive body holding the initial value for EventiveLift2Thunk; the point is
        /// ignored.
        /// </summary>
        internal sealed class EventiveValueThunk<T0> : FSharpFunc<Point, T0>
        {
            public T0 Value;

            internal EventiveValueThunk(T0 value)
            {
                Value = value;
            }

            public override T0 Invoke(Point point)
            {
                return Value;
            }
        }

        /// <summary>
        /// Array1 case of the transact FoldArray: for each transact it hands Combiner, the initial
        /// Value, the array and the transact to Array1Ops.Fold.
        /// </summary>
        internal sealed class EventiveArray1Thunk<T0, U> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array1<FSharpFunc<TransactMap, Eventive<U>>> Array1;

            internal EventiveArray1Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array1<FSharpFunc<TransactMap, Eventive<U>>> array1)
            {
                Combiner = combiner;
                Value = value;
                Array1 = array1;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return Array1Ops.Fold<T0, U>(Combiner, Value, Array1, transact);
            }
        }

        /// <summary>
        /// Same as EventiveArray1Thunk for the Array2 case, through Array2Ops.Fold.
        /// </summary>
        internal sealed class EventiveArray2Thunk<T0, U> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array2<FSharpFunc<TransactMap, Eventive<U>>> Array2;

            internal EventiveArray2Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array2<FSharpFunc<TransactMap, Eventive<U>>> array2)
            {
                Combiner = combiner;
                Value = value;
                Array2 = array2;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return Array2Ops.Fold<T0, U>(Combiner, Value, Array2, transact);
            }
        }

        /// <summary>
        /// Same as EventiveArray1Thunk for the Array3 case, through Array3Ops.Fold.
        /// </summary>
        internal sealed class EventiveArray3Thunk<T0, U> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array3<FSharpFunc<TransactMap, Eventive<U>>> Array3;

            internal EventiveArray3Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array3<FSharpFunc<TransactMap, Eventive<U>>> array3)
            {
                Combiner = combiner;
                Value = value;
                Array3 = array3;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return Array3Ops.Fold<T0, U>(Combiner, Value, Array3, transact);
            }
        }

        /// <summary>
        /// Same as EventiveArray1Thunk for the Array4 case, through Array4Ops.Fold.
        /// </summary>
        internal sealed class EventiveArray4Thunk<T0, U> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array4<FSharpFunc<TransactMap, Eventive<U>>> Array4;

            internal EventiveArray4Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array4<FSharpFunc<TransactMap, Eventive<U>>> array4)
            {
                Combiner = combiner;
                Value = value;
                Array4 = array4;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return Array4Ops.Fold<T0, U>(Combiner, Value, Array4, transact);
            }
        }

        /// <summary>
        /// Same as EventiveArray1Thunk for the Array5 case, through ClosureFactory2.Fold.
        /// </summary>
        internal sealed class EventiveArray5Thunk<T0, U> : FSharpFunc<TransactMap, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array5<FSharpFunc<TransactMap, Eventive<U>>> Array5;

            internal EventiveArray5Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array5<FSharpFunc<TransactMap, Eventive<U>>> array5)
            {
                Combiner = combiner;
                Value = value;
                Array5 = array5;
            }

            public override Eventive<T0> Invoke(TransactMap transact)
            {
                return ClosureFactory2.Fold<T0, U>(Combiner, Value, Array5, transact);
            }
        }

        /// <summary>
        /// Pair version of EventiveLift2Thunk; Source is applied to the whole pair, and
        /// EventiveConstThunk supplies the constant eventive.
        /// </summary>
        internal sealed class TupleEventiveLift2Thunk<T0, U> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public FSharpFunc<TransactPair, Eventive<U>> Source;

            internal TupleEventiveLift2Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, FSharpFunc<TransactPair, Eventive<U>> source)
            {
                Combiner = combiner;
                Value = value;
                Source = source;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                return EventiveModule.Lift2<T0, U, T0>(Combiner, new Eventive<T0>(new EventiveConstThunk<T0>(Value)), Source.Invoke(pair));
            }
        }

        /// <summary>
        /// Constant eventive body holding the initial value for TupleEventiveLift2Thunk; the point
        /// is ignored.
        /// </summary>
        internal sealed class EventiveConstThunk<T0> : FSharpFunc<Point, T0>
        {
            public T0 Value;

            internal EventiveConstThunk(T0 value)
            {
                Value = value;
            }

            public override T0 Invoke(Point point)
            {
                return Value;
            }
        }

        /// <summary>
        /// Pair version of EventiveArray1Thunk; the two transacts are passed to Array1Ops.Fold
        /// separately, first then second.
        /// </summary>
        internal sealed class TupleEventiveArray1Thunk<T0, U> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array1<FSharpFunc<TransactPair, Eventive<U>>> Array1;

            internal TupleEventiveArray1Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array1<FSharpFunc<TransactPair, Eventive<U>>> array1)
            {
                Combiner = combiner;
                Value = value;
                Array1 = array1;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return Array1Ops.Fold<T0, U>(Combiner, Value, Array1, first, second);
            }
        }

        /// <summary>
        /// Same as TupleEventiveArray1Thunk for the Array2 case, through Array2Ops.Fold.
        /// </summary>
        internal sealed class TupleEventiveArray2Thunk<T0, U> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array2<FSharpFunc<TransactPair, Eventive<U>>> Array2;

            internal TupleEventiveArray2Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array2<FSharpFunc<TransactPair, Eventive<U>>> array2)
            {
                Combiner = combiner;
                Value = value;
                Array2 = array2;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return Array2Ops.Fold<T0, U>(Combiner, Value, Array2, first, second);
            }
        }

        /// <summary>
        /// Same as TupleEventiveArray1Thunk for the Array3 case, through Array3Ops.Fold.
        /// </summary>
        internal sealed class TupleEventiveArray3Thunk<T0, U> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array3<FSharpFunc<TransactPair, Eventive<U>>> Array3;

            internal TupleEventiveArray3Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array3<FSharpFunc<TransactPair, Eventive<U>>> array3)
            {
                Combiner = combiner;
                Value = value;
                Array3 = array3;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return Array3Ops.Fold<T0, U>(Combiner, Value, Array3, first, second);
            }
        }

        /// <summary>
        /// Same as TupleEventiveArray1Thunk for the Array4 case, through Array4Ops.Fold.
        /// </summary>
        internal sealed class TupleEventiveArray4Thunk<T0, U> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array4<FSharpFunc<TransactPair, Eventive<U>>> Array4;

            internal TupleEventiveArray4Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array4<FSharpFunc<TransactPair, Eventive<U>>> array4)
            {
                Combiner = combiner;
                Value = value;
                Array4 = array4;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return Array4Ops.Fold<T0, U>(Combiner, Value, Array4, first, second);
            }
        }

        /// <summary>
        /// Same as TupleEventiveArray1Thunk for the Array5 case, through ClosureFactory2.Fold.
        /// </summary>
        internal sealed class TupleEventiveArray5Thunk<T0, U> : FSharpFunc<TransactPair, Eventive<T0>>
        {
            public FSharpFunc<T0, FSharpFunc<U, T0>> Combiner;
            public T0 Value;
            public Array5<FSharpFunc<TransactPair, Eventive<U>>> Array5;

            internal TupleEventiveArray5Thunk(FSharpFunc<T0, FSharpFunc<U, T0>> combiner, T0 value, Array5<FSharpFunc<TransactPair, Eventive<U>>> array5)
            {
                Combiner = combiner;
                Value = value;
                Array5 = array5;
            }

            public override Eventive<T0> Invoke(TransactPair pair)
            {
                var first = pair.Item1;
                var second = pair.Item2;
                return ClosureFactory2.Fold<T0, U>(Combiner, Value, Array5, first, second);
            }
        }
    }
}
