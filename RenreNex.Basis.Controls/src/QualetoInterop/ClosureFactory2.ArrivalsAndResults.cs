/*
 * These closures adapt F# function types for a simulation library. Invoking ArrivalSequenceClosure
 * at a point applies each branch to the stored transact pair, wraps the resulting Eventive in an
 * EventBindClosure and runs it at once at that same point. Each EventBindClosure reads one item
 * and folds it into the shared ref cell through the curried Step function. State therefore threads
 * through StateRef in the enumeration order of Branches. ConstantPointClosure ignores its point,
 * and the last two classes are two-argument closures keyed by an index that pass Values and that
 * index to C.
 */
using System;
using System.Collections.Generic;
using QualetoInterop;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using System.Diagnostics;
using System.Reflection;

namespace QualetoInterop;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class ClosureFactory2
{
    [Serializable]
    internal sealed class ArrivalSequenceClosure<T0, TItem> : FSharpFunc<Point, Unit>
    {
        public FSharpFunc<T0, FSharpFunc<TItem, T0>> Step;

        public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> TransactPair;

        /// <summary>
        /// Every EventBindClosure built in Invoke receives this same reference, so each branch's
        /// update starts from the value the previous branch left.
        /// </summary>
        public FSharpRef<T0> StateRef;

        /// <summary>
        /// This is enumerated again on every Invoke, so a lazy sequence is re-evaluated each time;
        /// an empty one leaves StateRef unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TItem>>> Branches;

        [DebuggerNonUserCode]
        internal ArrivalSequenceClosure(FSharpFunc<T0, FSharpFunc<TItem, T0>> step, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> transactPair, FSharpRef<T0> stateRef, IEnumerable<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TItem>>> branches)
        {
            Step = step;
            TransactPair = transactPair;
            StateRef = stateRef;
            Branches = branches;
        }
        public override Unit Invoke(Point point)
        {
            // The order of folding is the enumeration order. For example, with Step as addition, a
            // state of 0, and branches yielding 2 then 3 at this point, StateRef goes 0, then 2,
            // then 5.
            foreach (var branch in Branches)
            {
                new EventBindClosure<T0, TItem>(Step, StateRef, branch.Invoke(TransactPair)).Invoke(point);
            }
            // F# represents the unit value as null at runtime, so null is the unit result here.
            return null;
        }
    }

    [Serializable]
    internal sealed class EventBindClosure<T0, TItem> : FSharpFunc<Point, Unit>
    {
        public FSharpFunc<T0, FSharpFunc<TItem, T0>> Step;

        public FSharpRef<T0> StateRef;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Eventive<TItem> Source;

        [DebuggerNonUserCode]
        internal EventBindClosure(FSharpFunc<T0, FSharpFunc<TItem, T0>> step, FSharpRef<T0> stateRef, Eventive<TItem> source)
        {
            Step = step;
            StateRef = stateRef;
            Source = source;
        }
        public override Unit Invoke(Point point)
        {
            // The item is read at the caller's point before Step runs, and InvokeFast applies both
            // curried arguments in one call; the result overwrites the cell.
            TItem item = Source.Invoke.Invoke(point);
            StateRef.contents = FSharpFunc<T0, TItem>.InvokeFast(Step, StateRef.contents, item);
            return null;
        }
    }

    [Serializable]
    internal sealed class ConstantPointClosure<T0> : FSharpFunc<Point, T0>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public T0 Value;

        [DebuggerNonUserCode]
        internal ConstantPointClosure(T0 value)
        {
            Value = value;
        }

        /// <summary>
        /// The point is ignored, so every time yields the same captured value.
        /// </summary>
        public override T0 Invoke(Point point)
        {
            return Value;
        }
    }

    [Serializable]
    internal sealed class ResultSourceFactory<T0> : OptimizedClosures.FSharpFunc<int, Simulation.Qualeto.Results.Array4<T0>, Simulation.Qualeto.Results.ResultSource>
    {
        public string Prefix;

        public Simulation.Qualeto.Results.Array5<T0> Values;

        public Simulation.Qualeto.Results.ResultId ResultId;

        public FSharpFunc<string, FSharpFunc<T0, FSharpFunc<Simulation.Qualeto.Results.ResultId, Simulation.Qualeto.Results.ResultSource>>> CreateSource;

        [DebuggerNonUserCode]
        internal ResultSourceFactory(string prefix, Simulation.Qualeto.Results.Array5<T0> values, Simulation.Qualeto.Results.ResultId resultId, FSharpFunc<string, FSharpFunc<T0, FSharpFunc<Simulation.Qualeto.Results.ResultId, Simulation.Qualeto.Results.ResultSource>>> createSource)
        {
            Prefix = prefix;
            Values = values;
            ResultId = resultId;
            CreateSource = createSource;
        }

        /// <summary>
        /// The name is formed by appending the result of C for this index to Prefix; a null from C
        /// concatenates as an empty string.
        /// </summary>
        public override Simulation.Qualeto.Results.ResultSource Invoke(int index, Simulation.Qualeto.Results.Array4<T0> array)
        {
            return Array4Ops.A(Prefix + C(Values, index), array, ResultId, CreateSource);
        }
    }

    [Serializable]
    internal sealed class LabelSelectorClosure<T0> : OptimizedClosures.FSharpFunc<int, Simulation.Qualeto.Results.ResultSource, string>
    {
        public Simulation.Qualeto.Results.Array5<T0> Values;

        [DebuggerNonUserCode]
        internal LabelSelectorClosure(Simulation.Qualeto.Results.Array5<T0> values)
        {
            Values = values;
        }

        /// <summary>
        /// The source argument is unused, so the label depends only on Values and the index.
        /// </summary>
        public override string Invoke(int index, Simulation.Qualeto.Results.ResultSource source)
        {
            return C(Values, index);
        }
    }
}
