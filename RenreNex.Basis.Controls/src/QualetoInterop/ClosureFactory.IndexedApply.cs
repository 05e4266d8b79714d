/*
 * Static helpers that take a Cell<T>, branch on its Tag, cast it to the matching case class and
 * pass that case's Boxed payload to a generic ArrayOps routine. Seven payload shapes are handled:
 * plain values, Parameter, Simulation, Dynamics, Block over a Transact of FSharpMap<string,
 * object>, and two FSharpFunc shapes that produce Eventive. The index methods wrap their int
 * results as constant cells, ExtractValue returns a bare int, and the two lift methods rebuild a
 * cell. The last group builds result sources, folds a simulation of block cells into one boxed
 * block, and swaps in a constant false cell when a flag is off.
 */
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;

namespace QualetoInterop
{
    public static partial class ClosureFactory
    {
        /// <summary>
        /// CompilationArgumentCounts {1, 1} makes F# callers see cell and index as two curried
        /// arguments. Each branch passes its payload and the unchanged index to
        /// ArrayOps.GetStartIndexAt and wraps the int it returns with Cell&lt;int&gt;.NewConstant.
        /// The result is therefore a constant cell whatever case came in: a Simulation or Dynamics
        /// cell still yields a constant, not a cell of that kind.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> ApplyIndexed<T>(Cell<T> cell, int index)
        {
            // Tag picks the branch and the next cast assumes Tag agrees with the runtime case
            // class. If the two disagree, the cast throws InvalidCastException and no value is
            // computed.
            switch (cell.Tag)
            {
                // Tag 0 holds plain values, so the ArrayOps call is instantiated at T itself
                // rather than at a wrapper type.
                case 0:
                    Cell<T>.ConstantCase constantCase = (Cell<T>.ConstantCase)cell;
                    Boxed<T> values = constantCase.Values;
                    // The index goes to ArrayOps untouched; this method does no range check of its
                    // own, so an out-of-range index is handled only by whatever GetStartIndexAt
                    // does.
                    return Cell<int>.NewConstant(ArrayOps.GetStartIndexAt<T>(values, index));
                case 1:
                    // Tags 1 to 3 differ only in the wrapper type, Parameter, Simulation or
                    // Dynamics, at which the ArrayOps call is instantiated.
                    Cell<T>.ParameterCase parameterCase = (Cell<T>.ParameterCase)cell;
                    Boxed<Parameter<T>> parameters = parameterCase.Parameters;
                    return Cell<int>.NewConstant(ArrayOps.GetStartIndexAt<Parameter<T>>(parameters, index));
                case 2:
                    Cell<T>.SimulationCase simulationCase = (Cell<T>.SimulationCase)cell;
                    Boxed<Simulation<T>> simulations = simulationCase.Simulations;
                    return Cell<int>.NewConstant(ArrayOps.GetStartIndexAt<Simulation<T>>(simulations, index));
                case 3:
                    Cell<T>.DynamicsCase dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    Boxed<Dynamics<T>> dynamics = dynamicsCase.DynamicsValues;
                    return Cell<int>.NewConstant(ArrayOps.GetStartIndexAt<Dynamics<T>>(dynamics, index));
                case 4:
                    Cell<T>.BlockCase blockCase = (Cell<T>.BlockCase)cell;
                    // The block payload's element type is the whole
                    // Block<Transact<FSharpMap<string, object>>, T>, so the type argument to
                    // GetStartIndexAt spells it out to match the Boxed element type exactly.
                    Boxed<Block<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, T>> blocks = blockCase.Blocks;
                    return Cell<int>.NewConstant(ArrayOps.GetStartIndexAt<Block<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, T>>(blocks, index));
                case 5:
                    // Tag 5 carries functions from one Transact value to Eventive<T>.
                    Cell<T>.EventiveCase eventiveCase = (Cell<T>.EventiveCase)cell;
                    Boxed<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap
                        <string, object>>, Eventive<T>>> eventives = eventiveCase.Eventives;
                    return Cell<int>.NewConstant(ArrayOps.GetStartIndexAt<FSharpFunc<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, Eventive<T>>>(eventives, index));
                // Every tag other than 0 to 5 lands here and is cast to EventivePairArgCase, whose
                // functions take a Tuple of two Transact values. A cell of any other case would
                // fail this cast with InvalidCastException.
                default:
                    Cell<T>.EventivePairArgCase pairCase = (Cell<T>.EventivePairArgCase)cell;
                    Boxed<FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>, Eventive<T>>>
                        eventivePairs = pairCase.EventivePairs;
                    return Cell<int>.NewConstant(ArrayOps.GetStartIndexAt<FSharpFunc<global::System.Tuple
                        <Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, Transact<
                            global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Eventive<T>>>(eventivePairs, index));
            }
        }
        /// <summary>
        /// Same seven-way dispatch as ApplyIndexed, but without an index: each branch passes only
        /// its payload to ArrayOps.GetEndIndices and wraps the int in a constant cell. Any Cell
        /// case beyond tags 0 to 5 falls into the default cast, as in every switch in this file.
        /// </summary>
        public static Cell<int> EvaluateToInt<T>(Cell<T> cell)
        {
            switch (cell.Tag)
            {
                case 0:
                    Cell<T>.ConstantCase constantCase = (Cell<T>.ConstantCase)cell;
                    Boxed<T> values = constantCase.Values;
                    // The ArrayOps call runs now, during this method, and its result is frozen
                    // into the constant cell.
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndices<T>(values));
                case 1:
                    Cell<T>.ParameterCase parameterCase = (Cell<T>.ParameterCase)cell;
                    Boxed<Parameter<T>> parameters = parameterCase.Parameters;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndices<Parameter<T>>(parameters));
                case 2:
                    Cell<T>.SimulationCase simulationCase = (Cell<T>.SimulationCase)cell;
                    Boxed<Simulation<T>> simulations = simulationCase.Simulations;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndices<Simulation<T>>(simulations));
                case 3:
                    Cell<T>.DynamicsCase dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    Boxed<Dynamics<T>> dynamics = dynamicsCase.DynamicsValues;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndices<Dynamics<T>>(dynamics));
                case 4:
                    Cell<T>.BlockCase blockCase = (Cell<T>.BlockCase)cell;
                    Boxed<Block<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, T>> blocks = blockCase.Blocks;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndices<Block<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, T>>(blocks));
                case 5:
                    Cell<T>.EventiveCase eventiveCase = (Cell<T>.EventiveCase)cell;
                    Boxed<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap
                        <string, object>>, Eventive<T>>> eventives = eventiveCase.Eventives;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndices<FSharpFunc<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, Eventive<T>>>(eventives));
                default:
                    // As in ApplyIndexed, a cell that is not EventivePairArgCase but carries an
                    // unhandled tag throws here.
                    Cell<T>.EventivePairArgCase pairCase = (Cell<T>.EventivePairArgCase)cell;
                    Boxed<FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>, Eventive<T>>>
                        eventivePairs = pairCase.EventivePairs;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndices<FSharpFunc<global::System.Tuple
                        <Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, Transact<
                            global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Eventive<T>>>(eventivePairs));
            }
        }

        /// <summary>
        /// Same shape as ApplyIndexed but calls ArrayOps.GetEndIndexAt with the payload and index.
        /// The call runs immediately inside this method and its int is fixed into a constant cell
        /// at once; nothing is put off until later despite the name.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> ApplyIndexedDeferred<T>(Cell<T> cell, int index)
        {
            switch (cell.Tag)
            {
                case 0:
                    Cell<T>.ConstantCase constantCase = (Cell<T>.ConstantCase)cell;
                    Boxed<T> values = constantCase.Values;
                    // GetEndIndexAt receives the same index the caller passed; the arguments are
                    // not adjusted between ApplyIndexed and this method.
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndexAt<T>(values, index));
                case 1:
                    Cell<T>.ParameterCase parameterCase = (Cell<T>.ParameterCase)cell;
                    Boxed<Parameter<T>> parameters = parameterCase.Parameters;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndexAt<Parameter<T>>(parameters, index));
                case 2:
                    Cell<T>.SimulationCase simulationCase = (Cell<T>.SimulationCase)cell;
                    Boxed<Simulation<T>> simulations = simulationCase.Simulations;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndexAt<Simulation<T>>(simulations, index));
                case 3:
                    Cell<T>.DynamicsCase dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    Boxed<Dynamics<T>> dynamics = dynamicsCase.DynamicsValues;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndexAt<Dynamics<T>>(dynamics, index));
                case 4:
                    Cell<T>.BlockCase blockCase = (Cell<T>.BlockCase)cell;
                    Boxed<Block<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, T>> blocks = blockCase.Blocks;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndexAt<Block<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, T>>(blocks, index));
                case 5:
                    Cell<T>.EventiveCase eventiveCase = (Cell<T>.EventiveCase)cell;
                    Boxed<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap
                        <string, object>>, Eventive<T>>> eventives = eventiveCase.Eventives;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndexAt<FSharpFunc<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, Eventive<T>>>(eventives, index));
                default:
                    // The default branch has the same cast rule as the other switches: only
                    // EventivePairArgCase succeeds here.
                    Cell<T>.EventivePairArgCase pairCase = (Cell<T>.EventivePairArgCase)cell;
                    Boxed<FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>, Eventive<T>>>
                        eventivePairs = pairCase.EventivePairs;
                    return Cell<int>.NewConstant(ArrayOps.GetEndIndexAt<FSharpFunc<global::System.Tuple
                        <Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, Transact<
                            global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Eventive<T>>>(eventivePairs, index));
            }
        }
        /// <summary>
        /// Takes no index and passes each payload to ArrayOps.GetLowerBounds, wrapping the int in a
        /// constant cell. As with ApplyIndexedDeferred, the work is done eagerly inside this call,
        /// whatever the name suggests.
        /// </summary>
        public static Cell<int> EvaluateToIntLazy<T>(Cell<T> cell)
        {
            switch (cell.Tag)
            {
                case 0:
                    Cell<T>.ConstantCase constantCase = (Cell<T>.ConstantCase)cell;
                    Boxed<T> values = constantCase.Values;
                    // Even for constant input the result is a new cell built by NewConstant, not
                    // the input cell.
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBounds<T>(values));
                case 1:
                    Cell<T>.ParameterCase parameterCase = (Cell<T>.ParameterCase)cell;
                    Boxed<Parameter<T>> parameters = parameterCase.Parameters;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBounds<Parameter<T>>(parameters));
                case 2:
                    Cell<T>.SimulationCase simulationCase = (Cell<T>.SimulationCase)cell;
                    Boxed<Simulation<T>> simulations = simulationCase.Simulations;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBounds<Simulation<T>>(simulations));
                case 3:
                    Cell<T>.DynamicsCase dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    Boxed<Dynamics<T>> dynamics = dynamicsCase.DynamicsValues;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBounds<Dynamics<T>>(dynamics));
                case 4:
                    Cell<T>.BlockCase blockCase = (Cell<T>.BlockCase)cell;
                    Boxed<Block<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, T>> blocks = blockCase.Blocks;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBounds<Block<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, T>>(blocks));
                case 5:
                    Cell<T>.EventiveCase eventiveCase = (Cell<T>.EventiveCase)cell;
                    Boxed<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap
                        <string, object>>, Eventive<T>>> eventives = eventiveCase.Eventives;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBounds<FSharpFunc<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, Eventive<T>>>(eventives));
                default:
                    Cell<T>.EventivePairArgCase pairCase = (Cell<T>.EventivePairArgCase)cell;
                    Boxed<FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>, Eventive<T>>>
                        eventivePairs = pairCase.EventivePairs;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBounds<FSharpFunc<global::System.Tuple
                        <Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, Transact<
                            global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Eventive<T>>>(eventivePairs));
            }
        }
        /// <summary>
        /// Pairs with EvaluateToIntLazy as the indexed form: each branch forwards its payload and
        /// the index to ArrayOps.GetLowerBoundAt and wraps the int in a constant cell.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> ApplyIndexedLazy<T>(Cell<T> cell, int index)
        {
            switch (cell.Tag)
            {
                case 0:
                    Cell<T>.ConstantCase constantCase = (Cell<T>.ConstantCase)cell;
                    Boxed<T> values = constantCase.Values;
                    // The index travels unchanged into GetLowerBoundAt, so its valid range is
                    // whatever that routine accepts.
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBoundAt<T>(values, index));
                case 1:
                    Cell<T>.ParameterCase parameterCase = (Cell<T>.ParameterCase)cell;
                    Boxed<Parameter<T>> parameters = parameterCase.Parameters;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBoundAt<Parameter<T>>(parameters, index));
                case 2:
                    Cell<T>.SimulationCase simulationCase = (Cell<T>.SimulationCase)cell;
                    Boxed<Simulation<T>> simulations = simulationCase.Simulations;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBoundAt<Simulation<T>>(simulations, index));
                case 3:
                    Cell<T>.DynamicsCase dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    Boxed<Dynamics<T>> dynamics = dynamicsCase.DynamicsValues;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBoundAt<Dynamics<T>>(dynamics, index));
                case 4:
                    Cell<T>.BlockCase blockCase = (Cell<T>.BlockCase)cell;
                    Boxed<Block<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, T>> blocks = blockCase.Blocks;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBoundAt<Block<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, T>>(blocks, index));
                case 5:
                    Cell<T>.EventiveCase eventiveCase = (Cell<T>.EventiveCase)cell;
                    Boxed<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap
                        <string, object>>, Eventive<T>>> eventives = eventiveCase.Eventives;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBoundAt<FSharpFunc<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, Eventive<T>>>(eventives, index));
                default:
                    Cell<T>.EventivePairArgCase pairCase = (Cell<T>.EventivePairArgCase)cell;
                    Boxed<FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>, Eventive<T>>>
                        eventivePairs = pairCase.EventivePairs;
                    return Cell<int>.NewConstant(ArrayOps.GetLowerBoundAt<FSharpFunc<global::System.Tuple
                        <Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, Transact<
                            global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Eventive<T>>>(eventivePairs, index));
            }
        }
        /// <summary>
        /// The only dispatcher here that returns a bare int instead of a cell: the value from
        /// ArrayOps.GetCount goes straight back to the caller. Each branch reads the payload from
        /// the case property directly, with no local variable.
        /// </summary>
        public static int ExtractValue<T>(Cell<T> cell)
        {
            switch (cell.Tag)
            {
                case 0:
                    Cell<T>.ConstantCase constantCase = (Cell<T>.ConstantCase)cell;
                    // Constant payloads are counted at T; the other branches count at their
                    // wrapper types, so the count is of the payload's elements, not of any inner
                    // values.
                    return ArrayOps.GetCount<T>(constantCase.Values);
                case 1:
                    Cell<T>.ParameterCase parameterCase = (Cell<T>.ParameterCase)cell;
                    return ArrayOps.GetCount<Parameter<T>>(parameterCase.Parameters);
                case 2:
                    Cell<T>.SimulationCase simulationCase = (Cell<T>.SimulationCase)cell;
                    return ArrayOps.GetCount<Simulation<T>>(simulationCase.Simulations);
                case 3:
                    Cell<T>.DynamicsCase dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    return ArrayOps.GetCount<Dynamics<T>>(dynamicsCase.DynamicsValues);
                case 4:
                    Cell<T>.BlockCase blockCase = (Cell<T>.BlockCase)cell;
                    return ArrayOps.GetCount<Block<Transact<global::Microsoft.FSharp
                       .Collections.FSharpMap<string, object>>, T>>(blockCase.Blocks);
                case 5:
                    Cell<T>.EventiveCase eventiveCase = (Cell<T>.EventiveCase)cell;
                    return ArrayOps.GetCount<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap
                        <string, object>>, Eventive<T>>>(eventiveCase.Eventives);
                default:
                    // A tag outside 0 to 5 on a non-pair cell throws at this cast, so ExtractValue
                    // has no fallback count.
                    Cell<T>.EventivePairArgCase pairCase = (Cell<T>.EventivePairArgCase)cell;
                    return ArrayOps.GetCount<FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>, Eventive<T>>>(pairCase.EventivePairs);
            }
        }

        /// <summary>
        /// combine is a curried F# function T -&gt; T -&gt; T, passed as is with each payload to
        /// ArrayOps.MapArray. Unlike the index methods, the output keeps the element type T, and
        /// only the constant branch rebuilds with NewConstant; the other six hand MapArray's result
        /// to Cell&lt;T&gt;.Create.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<T> LiftBinary<T>(FSharpFunc<T, FSharpFunc<T, T>> combine, Cell<T> cell)
        {
            switch (cell.Tag)
            {
                case 0:
                    Cell<T>.ConstantCase constantCase = (Cell<T>.ConstantCase)cell;
                    Boxed<T> values = constantCase.Values;
                    // Constant input stays constant: the mapped Boxed<T> is wrapped by
                    // NewConstant, matching how tag 0 is read.
                    return Cell<T>.NewConstant(ArrayOps.MapArray<T>(combine, values));
                case 1:
                    Cell<T>.ParameterCase parameterCase = (Cell<T>.ParameterCase)cell;
                    Boxed<Parameter<T>> parameters = parameterCase.Parameters;
                    // From here on the result comes from Cell<T>.Create rather than a named case
                    // constructor, so the case of the output follows from what MapArray returns
                    // for this payload type.
                    return Cell<T>.Create(ArrayOps.MapArray<T>(combine, parameters));
                case 2:
                    Cell<T>.SimulationCase simulationCase = (Cell<T>.SimulationCase)cell;
                    Boxed<Simulation<T>> simulations = simulationCase.Simulations;
                    return Cell<T>.Create(ArrayOps.MapArray<T>(combine, simulations));
                case 3:
                    Cell<T>.DynamicsCase dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    Boxed<Dynamics<T>> dynamics = dynamicsCase.DynamicsValues;
                    return Cell<T>.Create(ArrayOps.MapArray<T>(combine, dynamics));
                case 4:
                    Cell<T>.BlockCase blockCase = (Cell<T>.BlockCase)cell;
                    Boxed<Block<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, T>> blocks = blockCase.Blocks;
                    // The block branch is the only one that gives MapArray a second type argument,
                    // the Block's first parameter Transact<FSharpMap<string, object>>.
                    return Cell<T>.Create(ArrayOps.MapArray<T,
                        Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>(combine, blocks));
                case 5:
                    Cell<T>.EventiveCase eventiveCase = (Cell<T>.EventiveCase)cell;
                    Boxed<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap
                        <string, object>>, Eventive<T>>> eventives = eventiveCase.Eventives;
                    return Cell<T>.Create(ArrayOps.MapArray<T>(combine, eventives));
                default:
                    Cell<T>.EventivePairArgCase pairCase = (Cell<T>.EventivePairArgCase)cell;
                    Boxed<FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>, Eventive<T>>>
                        eventivePairs = pairCase.EventivePairs;
                    return Cell<T>.Create(ArrayOps.MapArray<T>(combine, eventivePairs));
            }
        }


        /// <summary>
        /// Three curried arguments. combine is TState -&gt; TItem -&gt; TState and seed is the
        /// starting state; both go with each payload to ArrayOps.FoldArray. The result cell is
        /// typed by TState, so the input's item type does not appear in the output.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static Cell<TState> LiftBinaryWithSeed<TState, TItem>(FSharpFunc<TState, FSharpFunc<TItem, TState>> combine, TState seed, Cell<TItem> cell)
        {
            switch (cell.Tag)
            {
                case 0:
                    Cell<TItem>.ConstantCase constantCase = (Cell<TItem>.ConstantCase)cell;
                    Boxed<TItem> values = constantCase.Values;
                    // Constant input gives a constant cell via NewConstant; every other branch
                    // goes through Cell<TState>.Create, as in LiftBinary.
                    return Cell<TState>.NewConstant(ArrayOps.FoldArray<TState, TItem>(combine, seed, values));
                case 1:
                    Cell<TItem>.ParameterCase parameterCase = (Cell<TItem>.ParameterCase)cell;
                    Boxed<Parameter<TItem>> parameters = parameterCase.Parameters;
                    // seed is passed by value into FoldArray for each branch, and this method
                    // never reads it, so any TState value, null included, reaches ArrayOps
                    // unchanged.
                    return Cell<TState>.Create(ArrayOps.FoldArray<TState, TItem>(combine, seed, parameters));
                case 2:
                    Cell<TItem>.SimulationCase simulationCase = (Cell<TItem>.SimulationCase)cell;
                    Boxed<Simulation<TItem>> simulations = simulationCase.Simulations;
                    return Cell<TState>.Create(ArrayOps.FoldArray<TState, TItem>(combine, seed, simulations));
                case 3:
                    Cell<TItem>.DynamicsCase dynamicsCase = (Cell<TItem>.DynamicsCase)cell;
                    Boxed<Dynamics<TItem>> dynamics = dynamicsCase.DynamicsValues;
                    return Cell<TState>.Create(ArrayOps.FoldArray<TState, TItem>(combine, seed, dynamics));
                case 4:
                    Cell<TItem>.BlockCase blockCase = (Cell<TItem>.BlockCase)cell;
                    Boxed<Block<Transact<global::Microsoft.FSharp
                        .Collections.FSharpMap<string, object>>, TItem>> blocks = blockCase.Blocks;
                    // As in LiftBinary, only the block branch names Transact<FSharpMap<string,
                    // object>> as an extra type argument, here the third one to FoldArray.
                    return Cell<TState>.Create(ArrayOps.FoldArray<TState, TItem,
                        Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>(combine, seed, blocks));
                case 5:
                    Cell<TItem>.EventiveCase eventiveCase = (Cell<TItem>.EventiveCase)cell;
                    Boxed<FSharpFunc<Transact<global::Microsoft.FSharp.Collections.FSharpMap
                        <string, object>>, Eventive<TItem>>> eventives = eventiveCase.Eventives;
                    return Cell<TState>.Create(ArrayOps.FoldArray<TState, TItem>(combine, seed, eventives));
                default:
                    Cell<TItem>.EventivePairArgCase pairCase = (Cell<TItem>.EventivePairArgCase)cell;
                    Boxed<FSharpFunc<global::System.Tuple<Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>, Transact<global::Microsoft.FSharp.Collections
                        .FSharpMap<string, object>>>, Eventive<TItem>>>
                        eventivePairs = pairCase.EventivePairs;
                    return Cell<TState>.Create(ArrayOps.FoldArray<TState, TItem>(combine, seed, eventivePairs));
            }
        }
        /// <summary>
        /// Turns a Simulation of Unit-typed block cells into a single Boxed block typed by T.
        /// source never mentions T, so T is fixed only by the caller's type argument.
        /// </summary>
        internal static Boxed<Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T>> WrapSimulationBlock<T>(
              Simulation<Cell<Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              global::Microsoft.FSharp.Core.Unit>>> source)
        {
            // Two SimulationModule.Map calls, inner first. BlockWrapper.Instance turns each
            // Cell<Block<..., Unit>> into a Boxed of Block<..., Block<..., Unit>>, then
            // BlockUnwrapper.Instance turns that Boxed into the bare Block<..., Block<..., Unit>>.
            // The type arguments fix this order, and swapping the two mappers would not compile.
            Simulation<Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              Block<Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              global::Microsoft.FSharp.Core.Unit>>> unwrapped = global::Simulation.Qualeto.SimulationModule
              .Map<Boxed<Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              global::Microsoft.FSharp.Core.Unit>>>,
              Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              global::Microsoft.FSharp.Core.Unit>>>(BlockUnwrapper.Instance, global::Simulation.Qualeto.SimulationModule
              .Map<Cell<Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              global::Microsoft.FSharp.Core.Unit>>, Boxed<Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              global::Microsoft.FSharp.Core.Unit>>>>(BlockWrapper.Instance, source));
            // The mapped simulation goes into a CancellableProcStarter inside a Unit-typed block.
            // That block is then wrapped by BlockTransferInvoker<T>, so it becomes the inner part
            // of the T-typed block that is returned.
            Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              global::Microsoft.FSharp.Core.Unit> starter
              = new Block<Transact<
             global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
              global::Microsoft.FSharp.Core.Unit>(new CancellableProcStarter(unwrapped));
            // NewScalar boxes the single block built here, so the returned Boxed holds one block,
            // not one per simulated cell.
            return Boxed<Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T>>
                .NewScalar(new Block<Transact<
              global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T>(
              new BlockTransferInvoker<T>(starter)));
        }




        /// <summary>
        /// Four curried arguments per the attribute. Tags 4, 5 and 6 return
        /// ResultSourceModule.Empty(name, id) without using createSource. Every other tag, 0 to 3
        /// included, is converted by ToDynamics&lt;T&gt; and passed with name, id and createSource
        /// to ArrayOps.CreateResultSource&lt;Dynamics&lt;T&gt;&gt;.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static ResultSource CreateResultSource<T>(string name, Cell<T> cell, ResultId id, FSharpFunc<string, FSharpFunc<Dynamics<T>, FSharpFunc<ResultId, ResultSource>>> createSource)
        {
            switch (cell.Tag)
            {
                // Tags 4 and 5 are the block and Eventive-function cases of the switches above.
                // Tag 6 is listed here, while those switches reach it only through their default
                // branch.
                case 4:
                case 5:
                case 6:
                    return ResultSourceModule.Empty(name, id);
                default:
                    // createSource is curried string -> Dynamics<T> -> ResultId -> ResultSource.
                    // It is forwarded here, not called, so when and whether it runs depends on
                    // ArrayOps.CreateResultSource.
                    return ArrayOps.CreateResultSource<Dynamics<T>>(name, ToDynamics<T>(cell), id, createSource);
            }
        }

        /// <summary>
        /// When enabled is true the same source object is returned untouched. When false, source is
        /// ignored and a new simulation is built from a ConstantOutcome that holds a constant cell
        /// of scalar false. For example, GuardWithDefault(s, false) gives that fallback simulation
        /// whatever s is, even null, since source is never read on that path.
        /// </summary>
        internal static Simulation<Cell<bool>> GuardWithDefault(Simulation<Cell<bool>> source, bool enabled)
        {


            if (enabled) return source;
            else
            {
                // A new fallback cell is created on each disabled call; nothing is cached between
                // calls.
                Cell<bool> fallback = Cell<bool>.NewConstant(Boxed<bool>.NewScalar(false));
                return new Simulation<Cell<bool>>(new ConstantOutcome(fallback));
            }
        }



    }

}
