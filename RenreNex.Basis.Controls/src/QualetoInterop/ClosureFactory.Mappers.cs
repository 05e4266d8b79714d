/*
 * Wraps a plain function from T to TResult in F# closure objects so that it can be applied to the
 * Qualeto computation types: Parameter, Simulation, Dynamics, Eventive and Block. Several of these
 * closures keep one mapping or applicative function in a public field and, when invoked, hand it
 * to the matching module's Map or Ap. The block composers build a two-stage block: the source
 * block runs on a transact, and its result goes through a continuation object to a step block that
 * applies the mapping. That step checks the shared cancellation flag before and after the mapping,
 * and on cancellation it takes the cancel continuation instead of the normal one.
 * ParameterFromValue and RunConstant together turn a single value into a parameter that gives the
 * same value for every run.
 */
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;
using System;
using System.Numerics;
using System.Collections.Immutable;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace QualetoInterop
{
  public static partial class ClosureFactory
  {
    /// <summary>
    /// Function of a Run that ignores its argument and returns the value it was built with, so
    /// every run sees the same Value.
    /// </summary>
    [Serializable]
    internal sealed class RunConstant<T> : FSharpFunc<Run, T>
    {
      /// <summary>
      /// Set once by the constructor; Invoke returns this field, so replacing it changes what every
      /// later call yields.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public T Value;
      [DebuggerNonUserCode]
      internal RunConstant(T value)
      {
        this.Value = value;
      }
      /// <summary>
      /// The run is not read, so a null or any other Run gives the same result.
      /// </summary>
      public override T Invoke(Run run)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Two-argument closure that takes a function over a single transact and a pair of transacts,
    /// and evaluates that function on the pair's first transact.
    /// </summary>
    [Serializable]
    internal sealed class ExpressionPairFromExpressionFunc<T> : OptimizedClosures.FSharpFunc<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>
    {
      [DebuggerNonUserCode]
      internal ExpressionPairFromExpressionFunc()
      {
      }

      /// <summary>
      /// Through the OptimizedClosures base, F# callers can pass both arguments in one call instead
      /// of applying them one at a time.
      /// </summary>
      public override Eventive<T> Invoke(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>> func, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
      {
        Transact<FSharpMap<string, object>> first = pair.Item1;
        Transact<FSharpMap<string, object>> second = pair.Item2;
        return func.Invoke(first);
      }

      /// <summary>
      /// Shared instance for each T; the closure has no fields, so one instance can serve every
      /// caller.
      /// </summary>
      internal static readonly ExpressionPairFromExpressionFunc<T> Instance = new ExpressionPairFromExpressionFunc<T>();
    }

    /// <summary>
    /// Lifts Mapping over a Parameter by calling ParameterModule.Map each time a source parameter
    /// is passed in.
    /// </summary>
    [Serializable]
    internal sealed class ParameterMapFunc<T, TResult> : FSharpFunc<Parameter<T>, Parameter<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal ParameterMapFunc(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      /// <summary>
      /// A new Parameter&lt;TResult&gt; is built on each call; the source parameter and Mapping are
      /// handed to the module as they are.
      /// </summary>
      public override Parameter<TResult> Invoke(Parameter<T> source)
      {
        return ParameterModule.Map<T, TResult>(this.Mapping, source);
      }
    }

    /// <summary>
    /// Lifts Mapping over a Simulation; each call builds a mapped simulation from the given source
    /// through SimulationModule.Map.
    /// </summary>
    [Serializable]
    internal sealed class SimulationMapFunc<T, TResult> : FSharpFunc<Simulation<T>, Simulation<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal SimulationMapFunc(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Simulation<TResult> Invoke(Simulation<T> source)
      {
        return SimulationModule.Map<T, TResult>(this.Mapping, source);
      }
    }

    /// <summary>
    /// Lifts Mapping over Dynamics through DynamicsModule.Map, so a Dynamics&lt;T&gt; becomes a
    /// Dynamics&lt;TResult&gt; that applies Mapping to each value it produces.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsMapFunc<T, TResult> : FSharpFunc<Dynamics<T>, Dynamics<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal DynamicsMapFunc(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Dynamics<TResult> Invoke(Dynamics<T> source)
      {
        return DynamicsModule.Map<T, TResult>(this.Mapping, source);
      }
    }

    /// <summary>
    /// Maps a transact block's output by chaining a second block after it: the source block yields
    /// T, and the appended step converts T to TResult with Mapping.
    /// </summary>
    [Serializable]
    internal sealed class BlockComposer2<T, TResult> : FSharpFunc<Block<Transact<FSharpMap<string, object>>, T>, Block<Transact<FSharpMap<string, object>>, TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal BlockComposer2(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Block<Transact<FSharpMap<string, object>>, TResult> Invoke(Block<Transact<FSharpMap<string, object>>, T> source)
      {
        // The step block checks for cancellation and runs Mapping, so a cancelled process never
        // reaches the outer continuation with a mapped value.
        Block<T, TResult> block = new Block<T, TResult>(new CancellableContinuation<T, TResult>(this.Mapping));
        // The pipeline feeds the same transact input the outer block receives into source, then
        // routes source's result into the step block.
        return new Block<Transact<FSharpMap<string, object>>, TResult>(new TransactBlockPipeline<T, TResult>(source, block));
      }
    }

    /// <summary>
    /// Continuation of two arguments that resumes the target block with a value produced earlier,
    /// reusing the process id and continuation parameters captured when the pipeline started.
    /// </summary>
    [Serializable]
    internal sealed class BlockInvoker<T, TResult> : OptimizedClosures.FSharpFunc<T, Point, Microsoft.FSharp.Core.Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Block<T, TResult> Block;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProcId ProcessId;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ContParams<TResult> ContParams;

      [DebuggerNonUserCode]
      internal BlockInvoker(Block<T, TResult> block, ProcId processId, ContParams<TResult> contParams)
      {
        this.Block = block;
        ProcessId = processId;
        ContParams = contParams;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(T input, Point point)
      {
        // The captured ProcessId and ContParams are repacked with the incoming value and point
        // into the four-item tuple the block's Invoke expects.
        return this.Block.Invoke.Invoke(Tuple.Create<T, ProcId, ContParams<TResult>, Point>(input, ProcessId, ContParams, point));
      }
    }

    /// <summary>
    /// Runs Source on a transact and passes its result to Target; the process id, point and outer
    /// continuation parameters carry over between the two stages.
    /// </summary>
    [Serializable]
    internal sealed class TransactBlockPipeline<T, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<TResult>, Point>, Microsoft.FSharp.Core.Unit>
    {
      public Block<Transact<FSharpMap<string, object>>, T> Source;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Block<T, TResult> Target;

      [DebuggerNonUserCode]
      internal TransactBlockPipeline(Block<Transact<FSharpMap<string, object>>, T> source, Block<T, TResult> target)
      {
        this.Source = source;
        Target = target;
      }

        /// <summary>
        /// The transact passes the source block first; its result goes on through the target block.
        /// </summary>
        public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<TResult>, Point> args)
        {
          // The intermediate continuation shares Aux with the outer one, so cancellation state and
          // the cancel continuation are the same for both stages; only Cont is replaced with one
          // that calls Target.
          ContParams<T> next = new ContParams<T>(new BlockInvoker<T, TResult>(Target, args.Item2, args.Item3), args.Item3.Aux);
          // Item1 (the transact), Item2 (the process id) and Item4 (the point) pass through
          // unchanged; only the continuation parameters are swapped for the intermediate ones.
          return this.Source.Invoke.Invoke(Tuple.Create<Transact<FSharpMap<string, object>>, ProcId, ContParams<T>, Point>(args.Item1, args.Item2, next, args.Item4));
        }
    }

    /// <summary>
    /// Block body that converts its input with Convert and passes the result to Cont, unless the
    /// process's cancellation flag is set, in which case it passes Unit to the cancel continuation.
    /// </summary>
    [Serializable]
    internal sealed class CancellableContinuation<T, TResult> : FSharpFunc<Tuple<T, ProcId, ContParams<TResult>, Point>, Microsoft.FSharp.Core.Unit>
    {
      public FSharpFunc<T, TResult> Convert;

      [DebuggerNonUserCode]
      internal CancellableContinuation(FSharpFunc<T, TResult> convert)
      {
        this.Convert = convert;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<T, ProcId, ContParams<TResult>, Point> args)
      {
        T input = args.Item1;
        ContParams<TResult> contParams = args.Item3;
        Point point = args.Item4;
        // Checked before Convert, so a process that is already cancelled never runs the
        // conversion.
        if (contParams.Aux.Id.CancellationActivated)
        {
          // The flag is cleared before the cancel continuation runs, so a later check on the same
          // process id does not see this cancellation a second time.
          contParams.Aux.Id.DeactivateCancellation();
          // F# represents Unit as null, so null here is the unit value handed to the cancel
          // continuation at the current point.
          return FSharpFunc<Microsoft.FSharp.Core.Unit, Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
        }
        else
        {
          // Example: with input 3 and Convert doubling its argument, result is 6, and 6 goes to
          // Cont unless cancellation became active meanwhile.
          TResult result = this.Convert.Invoke(input);
          // A second check after Convert means that a cancellation turned on while Convert was
          // running still keeps the result from reaching Cont.
          if (contParams.Aux.Id.CancellationActivated)
          {
            contParams.Aux.Id.DeactivateCancellation();
            return FSharpFunc<Microsoft.FSharp.Core.Unit, Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
          }
          else
            return FSharpFunc<TResult, Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(contParams.Cont, result, point);
        }
      }
    }

    /// <summary>
    /// Maps the eventive computation obtained from func: func is applied to the transact, and
    /// EventiveModule.Map then applies Mapping to the result.
    /// </summary>
    [Serializable]
    internal sealed class EventiveMapper<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>, Transact<FSharpMap<string, object>>, Eventive<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal EventiveMapper(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Eventive<TResult> Invoke(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>> func, Transact<FSharpMap<string, object>> transact)
      {
        // func runs first, on the given transact; Mapping is applied only through the eventive
        // returned by EventiveModule.Map.
        return EventiveModule.Map<T, TResult>(this.Mapping, func.Invoke(transact));
      }
    }

    /// <summary>
    /// Like EventiveMapper, but func takes the whole pair of transacts; the pair reaches func
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ExpressionPairMapFunc<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal ExpressionPairMapFunc(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Eventive<TResult> Invoke(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>> func, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
      {
        // The full pair is passed on, unlike ExpressionPairFromExpressionFunc, which passes func
        // only the first transact.
        return EventiveModule.Map<T, TResult>(this.Mapping, func.Invoke(pair));
      }
    }

    /// <summary>
    /// Lifts Mapping over a Parameter through ParameterModule.Map, the same call ParameterMapFunc
    /// makes.
    /// </summary>
    [Serializable]
    internal sealed class ParameterFunctorMapper<T, TResult> : FSharpFunc<Parameter<T>, Parameter<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal ParameterFunctorMapper(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Parameter<TResult> Invoke(Parameter<T> source)
      {
        return ParameterModule.Map<T, TResult>(this.Mapping, source);
      }
    }

    /// <summary>
    /// Lifts Mapping over a Simulation through SimulationModule.Map, the same call
    /// SimulationMapFunc makes.
    /// </summary>
    [Serializable]
    internal sealed class SimulationFunctorMapper<T, TResult> : FSharpFunc<Simulation<T>, Simulation<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal SimulationFunctorMapper(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Simulation<TResult> Invoke(Simulation<T> source)
      {
        return SimulationModule.Map<T, TResult>(this.Mapping, source);
      }
    }

    /// <summary>
    /// Lifts Mapping over Dynamics through DynamicsModule.Map, the same call DynamicsMapFunc makes.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsFunctorMapper<T, TResult> : FSharpFunc<Dynamics<T>, Dynamics<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal DynamicsFunctorMapper(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Dynamics<TResult> Invoke(Dynamics<T> source)
      {
        return DynamicsModule.Map<T, TResult>(this.Mapping, source);
      }
    }

    /// <summary>
    /// Builds the same two-stage block as BlockComposer2, using CancellableStep and
    /// TransactBlockChain2 as its parts.
    /// </summary>
    [Serializable]
    internal sealed class BlockFunctorComposer<T, TResult> : FSharpFunc<Block<Transact<FSharpMap<string, object>>, T>, Block<Transact<FSharpMap<string, object>>, TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal BlockFunctorComposer(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Block<Transact<FSharpMap<string, object>>, TResult> Invoke(Block<Transact<FSharpMap<string, object>>, T> source)
      {
        // The step keeps no state of its own besides Mapping, so a fresh block is created for each
        // source block passed in.
        Block<T, TResult> block = new Block<T, TResult>(new CancellableStep<T, TResult>(this.Mapping));
        return new Block<Transact<FSharpMap<string, object>>, TResult>(new TransactBlockChain2<T, TResult>(source, block));
      }
    }

    /// <summary>
    /// Continuation that resumes Block with the value delivered by the earlier stage, together with
    /// the process id and continuation parameters captured when it was built.
    /// </summary>
    [Serializable]
    internal sealed class BlockContinuationInvoker<T, TResult> : OptimizedClosures.FSharpFunc<T, Point, Microsoft.FSharp.Core.Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Block<T, TResult> Block;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ProcId ProcessId;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ContParams<TResult> ContParams;

      [DebuggerNonUserCode]
      internal BlockContinuationInvoker(Block<T, TResult> block, ProcId processId, ContParams<TResult> contParams)
      {
        Block = block;
        ProcessId = processId;
        ContParams = contParams;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(T input, Point point)
      {
        // The captured ProcessId and ContParams are repacked with the incoming value and point to
        // form the tuple Block expects.
        return this.Block.Invoke.Invoke(new Tuple<T, ProcId, ContParams<TResult>, Point>(input, ProcessId, ContParams, point));
      }
    }

    /// <summary>
    /// Chains Source and Target in the same way as TransactBlockPipeline: Source's result continues
    /// into Target under the same process id and cancellation state.
    /// </summary>
    [Serializable]
    internal sealed class TransactBlockChain2<T, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<TResult>, Point>, Microsoft.FSharp.Core.Unit>
    {
      public Block<Transact<FSharpMap<string, object>>, T> Source;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Block<T, TResult> Target;

      [DebuggerNonUserCode]
      internal TransactBlockChain2(Block<Transact<FSharpMap<string, object>>, T> source, Block<T, TResult> target)
      {
        Source = source;
        Target = target;
      }

        public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<TResult>, Point> args)
        {
          // Keeping args.Item3.Aux means a cancellation raised in either stage goes to the outer
          // cancel continuation.
          ContParams<T> next = new ContParams<T>(new BlockContinuationInvoker<T, TResult>(Target, args.Item2, args.Item3), args.Item3.Aux);
          // The process id and point pass through unchanged; Source receives the intermediate
          // continuation in place of the outer one.
          return Source.Invoke.Invoke(Tuple.Create<Transact<FSharpMap<string, object>>, ProcId, ContParams<T>, Point>(args.Item1, args.Item2, next, args.Item4));
        }
    }

    /// <summary>
    /// Step body with the same cancellation handling as CancellableContinuation: the flag is
    /// checked before and after Convert, and on cancellation it is cleared and the cancel
    /// continuation receives Unit.
    /// </summary>
    [Serializable]
    internal sealed class CancellableStep<T, TResult> : FSharpFunc<Tuple<T, ProcId, ContParams<TResult>, Point>, Microsoft.FSharp.Core.Unit>
    {
      public FSharpFunc<T, TResult> Convert;

      [DebuggerNonUserCode]
      internal CancellableStep(FSharpFunc<T, TResult> convert)
      {
        this.Convert = convert;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<T, ProcId, ContParams<TResult>, Point> args)
      {
        T input = args.Item1;
        ContParams<TResult> contParams = args.Item3;
        Point point = args.Item4;
        // If cancellation is already active, Convert is skipped completely and the flag is cleared
        // before the cancel continuation runs.
        if (contParams.Aux.Id.CancellationActivated)
        {
          contParams.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
        }
        else
        {
          // Convert runs only when no cancellation was pending at entry.
          TResult result = this.Convert.Invoke(input);
          // Rechecked so that a cancellation set while Convert ran sends control to the cancel
          // continuation instead of sending the result to Cont.
          if (contParams.Aux.Id.CancellationActivated)
          {
            contParams.Aux.Id.DeactivateCancellation();
            return FSharpFunc<Microsoft.FSharp.Core.Unit, Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
          }
          else
            return FSharpFunc<TResult, Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(contParams.Cont, result, point);
        }
      }
    }

    /// <summary>
    /// Applies func to the transact, then maps the resulting eventive with Mapping through
    /// EventiveModule.Map.
    /// </summary>
    [Serializable]
    internal sealed class EventiveFunctorMapper<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>, Transact<FSharpMap<string, object>>, Eventive<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal EventiveFunctorMapper(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Eventive<TResult> Invoke(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>> func, Transact<FSharpMap<string, object>> transact)
      {
        return EventiveModule.Map<T, TResult>(this.Mapping, func.Invoke(transact));
      }
    }

    /// <summary>
    /// Eventive mapper over a pair of transacts: the pair reaches func unchanged, and Mapping is
    /// applied to the eventive that comes back.
    /// </summary>
    [Serializable]
    internal sealed class TupleEventiveFunctorMapper<T, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
    {
      public FSharpFunc<T, TResult> Mapping;

      [DebuggerNonUserCode]
      internal TupleEventiveFunctorMapper(FSharpFunc<T, TResult> mapping)
      {
        this.Mapping = mapping;
      }

      public override Eventive<TResult> Invoke(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>> func, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
      {
        return EventiveModule.Map<T, TResult>(this.Mapping, func.Invoke(pair));
      }
    }

    /// <summary>
    /// Applicative application: a parameter holding functions is combined with a parameter holding
    /// inputs through ParameterModule.Ap.
    /// </summary>
    [Serializable]
    internal sealed class ParameterApply<T, TResult> : FSharpFunc<Parameter<T>, Parameter<TResult>>
    {
      public Parameter<FSharpFunc<T, TResult>> Function;

      [DebuggerNonUserCode]
      internal ParameterApply(Parameter<FSharpFunc<T, TResult>> function)
      {
        this.Function = function;
      }

      public override Parameter<TResult> Invoke(Parameter<T> source)
      {
        // Function is the parameter of functions and source supplies the arguments; both are
        // passed to ParameterModule.Ap unchanged.
        return ParameterModule.Ap<T, TResult>(this.Function, source);
      }
    }

    /// <summary>
    /// Turns a plain value into a Parameter whose every run yields that value, by wrapping it in
    /// RunConstant.
    /// </summary>
    [Serializable]
    internal sealed class ParameterFromValue<T> : FSharpFunc<T, Parameter<T>>
    {
      [DebuggerNonUserCode]
      internal ParameterFromValue()
      {
      }

      public override Parameter<T> Invoke(T value)
      {
        // A new RunConstant is created for each value, so two parameters built from one value are
        // separate objects.
        return new Parameter<T>(new RunConstant<T>(value));
      }

      /// <summary>
      /// Shared instance for each T; the closure has no fields, so one instance serves every
      /// caller.
      /// </summary>
      internal static readonly ParameterFromValue<T> Instance = new ParameterFromValue<T>();
    }

    /// <summary>
    /// Combines a parameter of functions with a parameter of inputs through ParameterModule.Ap, the
    /// same call ParameterApply makes.
    /// </summary>
    [Serializable]
    internal sealed class ParameterApplier<T, TResult> : FSharpFunc<Parameter<T>, Parameter<TResult>>
    {
      public Parameter<FSharpFunc<T, TResult>> Function;

      [DebuggerNonUserCode]
      internal ParameterApplier(Parameter<FSharpFunc<T, TResult>> function)
      {
        Function = function;
      }

      public override Parameter<TResult> Invoke(Parameter<T> source)
      {
        return ParameterModule.Ap<T, TResult>(this.Function, source);
      }
    }

    [Serializable]
    internal sealed partial class RunParameterFunction<T, TResult> : FSharpFunc<Run, FSharpFunc<T, TResult>>
    {
      public Parameter<FSharpFunc<T, TResult>> Parameter;
    }

    /// <summary>
    /// Applicative application for simulations: a simulation that yields functions is combined with
    /// one that yields inputs.
    /// </summary>
    [Serializable]
    internal sealed class SimulationApplier<T, TResult> : FSharpFunc<Simulation<T>, Simulation<TResult>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Simulation<FSharpFunc<T, TResult>> SimulationFunction;

      [DebuggerNonUserCode]
      internal SimulationApplier(Simulation<FSharpFunc<T, TResult>> simulationFunction)
      {
        this.SimulationFunction = simulationFunction;
      }

      public override Simulation<TResult> Invoke(Simulation<T> source)
      {
        // SimulationModule.Ap receives the simulation of functions and the source simulation
        // together and produces a simulation of results.
        return SimulationModule.Ap<T, TResult>(this.SimulationFunction, source);
      }
    }
  }
}
