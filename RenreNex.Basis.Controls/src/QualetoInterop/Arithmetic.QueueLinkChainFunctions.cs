/*
 * Exposes queue, link-chain and transact-counter measures from the Qualeto simulation library as
 * F# function objects that produce NumericValue results. Four shapes recur. Generic functions
 * ignore their argument and return an Eventive computation taken from a block module for a stored
 * block. Run functions get a Simulation<NumericValue> from an Arithmetic helper for a stored block
 * and apply it to the given Run. Constant run functions return a stored NumericValue unchanged.
 * Dynamics run functions evaluate a stored Simulation<Dynamics<T>>, pass the result to an
 * Arithmetic lift method, and evaluate the lifted simulation against the same Run.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Qualeto = global::Simulation.Qualeto;
using QualetoBlocks = global::Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
  public static partial class Arithmetic
  {
    internal sealed partial class QueueEventFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<int>>
    {
      /// <summary>
      /// Only keeps the queue; nothing is computed until Invoke is called.
      /// </summary>
      [DebuggerNonUserCode]
      internal QueueEventFunction(QualetoBlocks.Queue @if)
      {
        this.LineRef = @if;
      }

      /// <summary>
      /// The T0 argument is never read, so any value of T0 gives the same result for the same
      /// stored queue.
      /// </summary>
      public override Qualeto.Eventive<int> Invoke(T0 @if)
      {
        // Hands back what QueueModule.ZeroEntryEnqueueCount returns for the stored queue, without
        // wrapping or converting it.
        return QualetoBlocks.QueueModule.ZeroEntryEnqueueCount(this.LineRef);
      }
    }

    /// <summary>
    /// Turns a Run into a NumericValue for the stored queue by going through
    /// Arithmetic.QueueZeroEntryEnqueueCount rather than calling QueueModule directly.
    /// </summary>
    [Serializable]
    internal sealed class QueueSimulationRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// Public and writable, so assigning a different queue between calls changes what later
      /// Invoke calls read.
      /// </summary>
      public QualetoBlocks.Queue Queue;

      [DebuggerNonUserCode]
      internal QueueSimulationRun(QualetoBlocks.Queue @if)
      {
        this.Queue = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        // The Simulation wrapper is rebuilt on every call, with null as the helper's second
        // argument; nothing is cached between calls.
        Qualeto.Simulation<NumericValue> @in = Arithmetic.QueueZeroEntryEnqueueCount(this.Queue, null);
        // Invoke exposes the Simulation's underlying function, and the second Invoke applies it to
        // the run passed in.
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Ignores the run and always returns the NumericValue fixed at construction.
    /// </summary>
    [Serializable]
    internal sealed class ConstantRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// DebuggerBrowsable(Never) hides this field from debugger variable views even though it
      /// stays public.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantRun(NumericValue @if)
      {
        this.Result = @if;
      }

      /// <summary>
      /// The run argument is unused, so the result is the same for every run.
      /// </summary>
      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Evaluates in two stages against one run: the stored simulation yields a Dynamics&lt;int&gt;,
    /// and LiftIntSnapshot turns that into a Simulation&lt;NumericValue&gt;, which is then run.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsIntRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<int>> Simulation;

      [DebuggerNonUserCode]
      internal DynamicsIntRun(Qualeto.Simulation<Qualeto.Dynamics<int>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        // This step must come first, because the lift below needs the Dynamics value it produces.
        Qualeto.Dynamics<int> @in = this.Simulation.Invoke.Invoke(@if);
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftIntSnapshot(@in);
        // Both stages receive the same Run object, so the lifted value is read from the run that
        // produced the Dynamics.
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Same pattern as QueueEventFunction, but typed to yield SamplingStats&lt;double&gt; from
    /// QueueModule.WaitTime.
    /// </summary>
    [Serializable]
    internal sealed class QueueWaitTimeFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<Qualeto.SamplingStats<double>>>
    {
      public QualetoBlocks.Queue Queue;

      [DebuggerNonUserCode]
      internal QueueWaitTimeFunction(QualetoBlocks.Queue @if)
      {
        this.Queue = @if;
      }

      public override Qualeto.Eventive<Qualeto.SamplingStats<double>> Invoke(T0 @if)
      {
        // The argument is ignored; only the stored queue decides the returned computation.
        return QualetoBlocks.QueueModule.WaitTime(this.Queue);
      }
    }

    /// <summary>
    /// Gets its NumericValue from Arithmetic.QueueWaitTime for the stored queue, so it pairs with
    /// QueueWaitTimeFunction's source data.
    /// </summary>
    [Serializable]
    internal sealed class QueueStatsRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.Queue Queue;

      [DebuggerNonUserCode]
      internal QueueStatsRun(QualetoBlocks.Queue @if)
      {
        this.Queue = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        // Passes null as the second argument, just as the other run classes here do with their
        // Arithmetic helpers.
        Qualeto.Simulation<NumericValue> @in = Arithmetic.QueueWaitTime(this.Queue, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns the stored result whatever run is given; its behaviour matches ConstantRun.
    /// </summary>
    [Serializable]
    internal sealed class ConstantRunResult : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantRunResult(NumericValue @if)
      {
        this.Result = @if;
      }

      /// <summary>
      /// The run parameter exists only to satisfy the FSharpFunc&lt;Run, NumericValue&gt;
      /// signature.
      /// </summary>
      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Runs the stored simulation to get a Dynamics&lt;SamplingStats&lt;double&gt;&gt;, lifts it
    /// with LiftSamplingStatsDouble, and runs the lifted simulation.
    /// </summary>
    [Serializable]
    internal sealed class SamplingStatsRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<Qualeto.SamplingStats<double>>> Simulation;

      [DebuggerNonUserCode]
      internal SamplingStatsRun(Qualeto.Simulation<Qualeto.Dynamics<Qualeto.SamplingStats<double>>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        // The outer simulation has to be evaluated before lifting, since the lift takes its
        // Dynamics result as input.
        Qualeto.Dynamics<Qualeto.SamplingStats<double>> @in = this.Simulation.Invoke.Invoke(@if);
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftSamplingStatsDouble(@in);
        // Uses the same run as the first stage, so both evaluations see one run.
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns QueueModule.NonZeroEntryWaitTime for the stored queue whenever it is invoked,
    /// whatever argument it gets.
    /// </summary>
    [Serializable]
    internal sealed class NonZeroQueueWaitTimeFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<Qualeto.SamplingStats<double>>>
    {
      public QualetoBlocks.Queue Queue;

      [DebuggerNonUserCode]
      internal NonZeroQueueWaitTimeFunction(QualetoBlocks.Queue @if)
      {
        this.Queue = @if;
      }

      public override Qualeto.Eventive<Qualeto.SamplingStats<double>> Invoke(T0 @if)
      {
        return QualetoBlocks.QueueModule.NonZeroEntryWaitTime(this.Queue);
      }
    }

    /// <summary>
    /// Reads Arithmetic.QueueNonZeroEntryWaitTime for the stored queue, so its result comes from
    /// the same non-zero-entry wait-time source as NonZeroQueueWaitTimeFunction and not from a
    /// queue count.
    /// </summary>
    [Serializable]
    internal sealed class QueueCountRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.Queue Queue;

      [DebuggerNonUserCode]
      internal QueueCountRun(QualetoBlocks.Queue @if)
      {
        this.Queue = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        // Built fresh per call with a null second argument, then applied to the run.
        Qualeto.Simulation<NumericValue> @in = Arithmetic.QueueNonZeroEntryWaitTime(this.Queue, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Holds a precomputed NumericValue and returns it for every run.
    /// </summary>
    [Serializable]
    internal sealed class ConstantStatsRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantStatsRun(NumericValue @if)
      {
        this.Result = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Same two-stage shape as SamplingStatsRun, but lifts with LiftDoubleValue instead of
    /// LiftSamplingStatsDouble.
    /// </summary>
    [Serializable]
    internal sealed class SamplingStatsSimulationRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<Qualeto.SamplingStats<double>>> Simulation;

      [DebuggerNonUserCode]
      internal SamplingStatsSimulationRun(Qualeto.Simulation<Qualeto.Dynamics<Qualeto.SamplingStats<double>>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Dynamics<Qualeto.SamplingStats<double>> @in = this.Simulation.Invoke.Invoke(@if);
        // LiftDoubleValue is applied here to a Dynamics<SamplingStats<double>> and in DoubleRun to
        // a Dynamics<double>, so the stored element type decides which form is used.
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftDoubleValue(@in);
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Wraps a link chain whose elements are FSharpMap&lt;string, object&gt; and returns
    /// LinkChainModule.QueueCount for it, ignoring the T0 argument.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainQueueCountFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<int>>
    {
      /// <summary>
      /// Every link-chain class in this file uses the FSharpMap&lt;string, object&gt; element type,
      /// so a chain of another type cannot be stored here.
      /// </summary>
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainQueueCountFunction(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override Qualeto.Eventive<int> Invoke(T0 @if)
      {
        // The explicit type argument must match the chain's element type for the module call to
        // resolve.
        return QualetoBlocks.LinkChainModule.QueueCount<FSharpMap<string, object>>(this.LinkChain);
      }
    }

    /// <summary>
    /// Converts a Run into a NumericValue through Arithmetic.LinkChainQueueCount for the stored
    /// chain.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainSimulationRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainSimulationRun(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        // The helper is called afresh on each Invoke with null as its second argument, and its
        // result is applied to the same run.
        Qualeto.Simulation<NumericValue> @in = Arithmetic.LinkChainQueueCount(this.LinkChain, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns the stored value and never looks at the run.
    /// </summary>
    [Serializable]
    internal sealed class ConstantIntRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantIntRun(NumericValue @if)
      {
        this.Result = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Runs the stored simulation for a Dynamics&lt;int&gt;, lifts it with LiftIntTotal, and runs
    /// the lifted simulation with the same Run; it differs from DynamicsIntRun only in the lift
    /// method.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsIntGRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<int>> Simulation;

      [DebuggerNonUserCode]
      internal DynamicsIntGRun(Qualeto.Simulation<Qualeto.Dynamics<int>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Dynamics<int> @in = this.Simulation.Invoke.Invoke(@if);
        // Changing this lift changes the NumericValue produced while the outer simulation stays
        // the same.
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftIntTotal(@in);
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns LinkChainModule.QueueCountStats for the stored chain as an
    /// Eventive&lt;TimingStats&lt;int&gt;&gt;, with the argument unused.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainQueueCountStatsFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<Qualeto.TimingStats<int>>>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainQueueCountStatsFunction(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override Qualeto.Eventive<Qualeto.TimingStats<int>> Invoke(T0 @if)
      {
        return QualetoBlocks.LinkChainModule.QueueCountStats<FSharpMap<string, object>>(this.LinkChain);
      }
    }

    /// <summary>
    /// Reads Arithmetic.LinkChainQueueCountStats for the stored chain and evaluates it against the
    /// run.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainCountStatsRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainCountStatsRun(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Simulation<NumericValue> @in = Arithmetic.LinkChainQueueCountStats(this.LinkChain, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Constant result, the same for every run.
    /// </summary>
    [Serializable]
    internal sealed class ConstantTimingRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantTimingRun(NumericValue @if)
      {
        this.Result = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Takes a Dynamics&lt;TimingStats&lt;int&gt;&gt; from the stored simulation and lifts it with
    /// LiftDoubleMean, so integer timing statistics end up as a NumericValue.
    /// </summary>
    [Serializable]
    internal sealed class TimingStatsRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<Qualeto.TimingStats<int>>> Simulation;

      [DebuggerNonUserCode]
      internal TimingStatsRun(Qualeto.Simulation<Qualeto.Dynamics<Qualeto.TimingStats<int>>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Dynamics<Qualeto.TimingStats<int>> @in = this.Simulation.Invoke.Invoke(@if);
        // The lift depends on the Dynamics evaluated just above, so the two calls cannot be
        // reordered.
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftDoubleMean(@in);
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns LinkChainModule.TotalWaitTime for the stored chain as an Eventive&lt;double&gt;; the
    /// argument is ignored.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainTotalWaitTimeFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<double>>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainTotalWaitTimeFunction(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override Qualeto.Eventive<double> Invoke(T0 @if)
      {
        return QualetoBlocks.LinkChainModule.TotalWaitTime<FSharpMap<string, object>>(this.LinkChain);
      }
    }

    /// <summary>
    /// Evaluates Arithmetic.LinkChainTotalWaitTime for the stored chain against the given run.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainWaitRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainWaitRun(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Simulation<NumericValue> @in = Arithmetic.LinkChainTotalWaitTime(this.LinkChain, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Ignores the run and returns the value fixed when it was constructed.
    /// </summary>
    [Serializable]
    internal sealed class ConstantDoubleRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantDoubleRun(NumericValue @if)
      {
        this.Result = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Runs the stored Dynamics&lt;double&gt; simulation, lifts it with LiftDoubleValue, and runs
    /// the result against the same Run.
    /// </summary>
    [Serializable]
    internal sealed class DoubleRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<double>> Simulation;

      [DebuggerNonUserCode]
      internal DoubleRun(Qualeto.Simulation<Qualeto.Dynamics<double>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        // First stage: produces the Dynamics<double> that the lift consumes.
        Qualeto.Dynamics<double> @in = this.Simulation.Invoke.Invoke(@if);
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftDoubleValue(@in);
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns LinkChainModule.WaitTime for the stored chain as an
    /// Eventive&lt;SamplingStats&lt;double&gt;&gt;, whatever argument is passed.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainWaitTimeFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<Qualeto.SamplingStats<double>>>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainWaitTimeFunction(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override Qualeto.Eventive<Qualeto.SamplingStats<double>> Invoke(T0 @if)
      {
        return QualetoBlocks.LinkChainModule.WaitTime<FSharpMap<string, object>>(this.LinkChain);
      }
    }

    /// <summary>
    /// Gets its value from Arithmetic.LinkChainWaitTime for the stored chain, so it matches
    /// LinkChainWaitTimeFunction's source data rather than a queue count.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainQueueRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainQueueRun(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Simulation<NumericValue> @in = Arithmetic.LinkChainWaitTime(this.LinkChain, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Stored result returned as is; the run is not consulted.
    /// </summary>
    [Serializable]
    internal sealed class ConstantSamplingRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantSamplingRun(NumericValue @if)
      {
        this.Result = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Lifts a Dynamics&lt;SamplingStats&lt;double&gt;&gt; with LiftDoubleSample, using one Run for
    /// both stages.
    /// </summary>
    [Serializable]
    internal sealed class SamplingRunFromDynamics : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<Qualeto.SamplingStats<double>>> Simulation;

      [DebuggerNonUserCode]
      internal SamplingRunFromDynamics(Qualeto.Simulation<Qualeto.Dynamics<Qualeto.SamplingStats<double>>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Dynamics<Qualeto.SamplingStats<double>> @in = this.Simulation.Invoke.Invoke(@if);
        // LiftDoubleSample also appears in DoubleDynamicsRun with a Dynamics<double>, so the
        // element type of the stored simulation decides which form applies.
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftDoubleSample(@in);
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns LinkChainModule.AverageResidenceTime for the stored chain as an
    /// Eventive&lt;double&gt;, ignoring its argument.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainAverageResidenceTimeFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<double>>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainAverageResidenceTimeFunction(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override Qualeto.Eventive<double> Invoke(T0 @if)
      {
        return QualetoBlocks.LinkChainModule.AverageResidenceTime<FSharpMap<string, object>>(this.LinkChain);
      }
    }

    /// <summary>
    /// Evaluates Arithmetic.LinkChainAverageResidenceTime for the stored chain, so its value
    /// follows the average-residence-time source and not a counter.
    /// </summary>
    [Serializable]
    internal sealed class LinkChainCounterRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.LinkChain<FSharpMap<string, object>> LinkChain;

      [DebuggerNonUserCode]
      internal LinkChainCounterRun(QualetoBlocks.LinkChain<FSharpMap<string, object>> @if)
      {
        this.LinkChain = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Simulation<NumericValue> @in = Arithmetic.LinkChainAverageResidenceTime(this.LinkChain, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns its stored NumericValue for any run.
    /// </summary>
    [Serializable]
    internal sealed class ConstantDoubleValueRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantDoubleValueRun(NumericValue @if)
      {
        this.Result = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Runs the stored Dynamics&lt;double&gt; simulation, lifts it with LiftDoubleSample, and
    /// evaluates the lift against the same Run; it differs from DoubleRun only in the lift method.
    /// </summary>
    [Serializable]
    internal sealed class DoubleDynamicsRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<double>> Simulation;

      [DebuggerNonUserCode]
      internal DoubleDynamicsRun(Qualeto.Simulation<Qualeto.Dynamics<double>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Dynamics<double> @in = this.Simulation.Invoke.Invoke(@if);
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftDoubleSample(@in);
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns TransactCounterModule.TotalCount for the stored counter as an Eventive&lt;int&gt;;
    /// the argument is unused.
    /// </summary>
    [Serializable]
    internal sealed class TransactCountFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<int>>
    {
      public QualetoBlocks.TransactCounter TransactCounter;

      [DebuggerNonUserCode]
      internal TransactCountFunction(QualetoBlocks.TransactCounter @if)
      {
        this.TransactCounter = @if;
      }

      public override Qualeto.Eventive<int> Invoke(T0 @if)
      {
        return QualetoBlocks.TransactCounterModule.TotalCount(this.TransactCounter);
      }
    }

    /// <summary>
    /// Evaluates Arithmetic.TransactCounterTotalCount for the stored counter against the run,
    /// rebuilding the simulation on each call.
    /// </summary>
    [Serializable]
    internal sealed class TransactCounterRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.TransactCounter TransactCounter;

      [DebuggerNonUserCode]
      internal TransactCounterRun(QualetoBlocks.TransactCounter @if)
      {
        this.TransactCounter = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Simulation<NumericValue> @in = Arithmetic.TransactCounterTotalCount(this.TransactCounter, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns the constant supplied to the constructor, whatever run is passed.
    /// </summary>
    [Serializable]
    internal sealed class ConstantIntValueRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;

      [DebuggerNonUserCode]
      internal ConstantIntValueRun(NumericValue @if)
      {
        this.Result = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Runs the stored Dynamics&lt;int&gt; simulation, lifts it with LiftIntMax, and runs the
    /// lifted simulation with the same Run.
    /// </summary>
    [Serializable]
    internal sealed class IntDynamicsRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Qualeto.Simulation<Qualeto.Dynamics<int>> Simulation;

      [DebuggerNonUserCode]
      internal IntDynamicsRun(Qualeto.Simulation<Qualeto.Dynamics<int>> @if)
      {
        this.Simulation = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        Qualeto.Dynamics<int> @in = this.Simulation.Invoke.Invoke(@if);
        // Only the lift method sets this class apart from DynamicsIntRun and DynamicsIntGRun,
        // which use LiftIntSnapshot and LiftIntTotal.
        Qualeto.Simulation<NumericValue> @is = Arithmetic.LiftIntMax(@in);
        return @is.Invoke.Invoke(@if);
      }
    }

    /// <summary>
    /// Returns TransactCounterModule.Count rather than TotalCount for the stored counter, so it
    /// reads a different measure from TransactCountFunction.
    /// </summary>
    [Serializable]
    internal sealed class TransactCounterCountFunction<T0> : FSharpFunc<T0, Qualeto.Eventive<int>>
    {
      public QualetoBlocks.TransactCounter TransactCounter;

      [DebuggerNonUserCode]
      internal TransactCounterCountFunction(QualetoBlocks.TransactCounter @if)
      {
        this.TransactCounter = @if;
      }

      public override Qualeto.Eventive<int> Invoke(T0 @if)
      {
        return QualetoBlocks.TransactCounterModule.Count(this.TransactCounter);
      }
    }

    /// <summary>
    /// Evaluates Arithmetic.TransactCounterCount for the stored counter, the run-level form of
    /// TransactCounterCountFunction's source.
    /// </summary>
    [Serializable]
    internal sealed class TransactCounterSimulationRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      public QualetoBlocks.TransactCounter TransactCounter;

      [DebuggerNonUserCode]
      internal TransactCounterSimulationRun(QualetoBlocks.TransactCounter @if)
      {
        this.TransactCounter = @if;
      }

      public override NumericValue Invoke(Qualeto.Run @if)
      {
        // As elsewhere, the helper gets null as its second argument and its simulation is applied
        // directly to the run.
        Qualeto.Simulation<NumericValue> @in = Arithmetic.TransactCounterCount(this.TransactCounter, null);
        return @in.Invoke.Invoke(@if);
      }
    }

    [Serializable]
    internal sealed partial class ConstantEmptyRun : FSharpFunc<Qualeto.Run, NumericValue>
    {
      /// <summary>
      /// Holds the NumericValue this run function carries; DebuggerBrowsable(Never) hides it from
      /// debugger views, like the other constant classes.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public NumericValue Result;
    }
  }
}
