/*
 * Builds continuation-passing process steps that work on a transact whose value is a map of
 * attribute names to boxed values. Each step receives a process id, continuation parameters and a
 * time point. Before doing any work it consumes a pending cancellation by clearing it and calling
 * the cancel continuation. Otherwise it passes a result to the normal continuation, or an
 * exception caught while building its work to the error continuation. SetAttributeProcess runs a
 * double-valued process and hands the value to AttributeProcessStarter, which uses AttributeSetter
 * to store it under a name in a new transact, while RefBlockDispatcher picks a typed runner from
 * the reference's case tag.
 */
#pragma warning disable 1591

namespace QualetoInterop
{
  using System;
  using System.Runtime.CompilerServices;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using Simulation.Qualeto;
  using Simulation.Qualeto.Blocks;
  using Simulation.Qualeto.Results;

  public static partial class Arithmetic
  {
    internal sealed partial class AttributeProcessStarter : OptimizedClosures.FSharpFunc<double, Point, Unit>
    {
      /// <summary>
      /// Captures everything needed once the double arrives: the attribute name, the transact to
      /// copy, and the process id and continuation to resume with. Invoke itself only receives the
      /// value and the point.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AttributeProcessStarter(string attributeName, Transact<FSharpMap<string, object>> transactInput, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuation)
      {
        this.AttributeName = attributeName;
        this.TransactInput = transactInput;
        this.ProcessId = processId;
        this.Continuation = continuation;
      }

      /// <summary>
      /// Called with the value produced by the delay process. Work splits into a guarded build
      /// phase and an unguarded run phase: failures while building the updated transact and its
      /// process go to the error continuation, while anything thrown by running that process
      /// propagates to the caller.
      /// </summary>
      public override Unit Invoke(double value, Point point)
      {
        Proc<Transact<FSharpMap<string, object>>> process = null;
        Exception error = null;
        try
        {
          object boxedValue;
          FSharpFunc<FSharpMap<string, object>, FSharpMap<string, object>> setter;
          Transact<FSharpMap<string, object>> updated;
          // Boxing is needed because the attribute map holds object values; 3.5 is stored as a
          // boxed double, so a reader must unbox it as double and not as int.
          boxedValue = value;
          setter = (new global::QualetoInterop.Arithmetic.AttributeSetter(this.AttributeName, boxedValue));
          // The new transact keeps the old TransactId and only its attribute map is replaced. The
          // original map is left as it was, since AttributeSetter returns a new map.
          updated = new global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>(this.TransactInput.TransactId, setter.Invoke(this.TransactInput.Value));
          process = new Proc<Transact<FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.AttributeProcessFactory(updated));
        }
        catch (Exception caught)
        {
          // A RuntimeWrappedException is unwrapped so that the error continuation sees the inner
          // exception rather than the wrapper.
          object unwrapped = caught is RuntimeWrappedException ? ((RuntimeWrappedException)caught).WrappedException : caught;
          error = (Exception)unwrapped;
        }
        if (error == null)
        {
          // Resumes with the process id and continuation captured at construction, at the point
          // supplied together with the value.
          return process.Invoke.Invoke(Tuple.Create<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(this.ProcessId, this.Continuation, point));
        }
        // Reached only when building failed; the error is handed to the error continuation at the
        // same point instead of being thrown.
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Continuation.Aux.ECont, error, point);
      }

    }

    /// <summary>
    /// Sets one attribute of a transact to a value computed by another process. The value is not
    /// computed here: DelayProcess is run, and AttributeProcessStarter is chained in as its
    /// continuation.
    /// </summary>
    [Serializable]
    internal sealed class SetAttributeProcess : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
    {
      public string AttributeName;

      /// <summary>
      /// The transact whose attribute map is copied and extended; it is not changed in place.
      /// </summary>
      public Transact<FSharpMap<string, object>> TransactInput;

      /// <summary>
      /// Produces the double to store. It runs with the same process id and auxiliary continuation
      /// data as this step, so its cancellation and error paths are those of the caller.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Proc<double> DelayProcess;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SetAttributeProcess(string attributeName, Transact<FSharpMap<string, object>> transactInput, Proc<double> delayProcess)
      {
        this.AttributeName = attributeName;
        this.TransactInput = transactInput;
        this.DelayProcess = delayProcess;
      }

      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
      {
        ProcId processId = args.Item1;
        ContParams<Transact<FSharpMap<string, object>>> continuation = args.Item2;
        Point point = args.Item3;
        // Cancellation is checked before any work, so a cancelled process never runs DelayProcess
        // and never sets the attribute.
        bool cancellationActivated = continuation.Aux.Id.CancellationActivated;
        if (cancellationActivated)
        {
          // The flag is cleared before the cancel continuation is called, so the request is
          // consumed by this step.
          continuation.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
        }

        else
        {
          // Only the success continuation is replaced and continuation.Aux is reused. An error or
          // cancellation inside DelayProcess therefore goes straight to this step's caller without
          // touching the attribute.
          FSharpFunc<double, FSharpFunc<Point, Unit>> next = (new global::QualetoInterop.Arithmetic.AttributeProcessStarter(this.AttributeName, this.TransactInput, processId, continuation));
          ContParams<double> valueContinuation = new ContParams<double>(next, continuation.Aux);
          return this.DelayProcess.Invoke.Invoke(Tuple.Create<ProcId, ContParams<double>, Point>(processId, valueContinuation, point));
        }
      }

    }



    /// <summary>
    /// Map transformer used by AttributeProcessStarter to write one named value into a transact's
    /// attributes.
    /// </summary>
    [Serializable]
    internal sealed class AttributeSetter : FSharpFunc<FSharpMap<string, object>, FSharpMap<string, object>>
    {
      public string AttributeName;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public object AttributeValue;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AttributeSetter(string attributeName, object attributeValue)
      {
        this.AttributeName = attributeName;
        this.AttributeValue = attributeValue;
      }

      public override FSharpMap<string, object> Invoke(FSharpMap<string, object> attributes)
      {
        // FSharpMap.Add returns a new map and replaces any existing binding for the key. Starting
        // from {"a"->1.0}, adding "a"->2.5 gives {"a"->2.5}, while adding "b"->2.5 gives a map
        // holding both keys.
        return attributes.Add(this.AttributeName, this.AttributeValue);
      }

    }
    
    /// <summary>
    /// Receives the transact in its arguments rather than at construction. Unless cancelled, it
    /// passes Selector, RefBlockSpec and the transact to AssignRef and runs the returned process
    /// with the same id, continuation and point.
    /// </summary>
    [Serializable]
    internal sealed class ProcSelector : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
    {
      public NumericValue Selector;

      public BlockHandle RefBlockSpec;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProcSelector(NumericValue selector, BlockHandle refBlockSpec)
      {
        this.Selector = selector;
        this.RefBlockSpec = refBlockSpec;
      }

      public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
      {
        Transact<FSharpMap<string, object>> transact = args.Item1;
        ProcId processId = args.Item2;
        ContParams<Transact<FSharpMap<string, object>>> continuation = args.Item3;
        Point point = args.Item4;
        bool cancellationActivated = continuation.Aux.Id.CancellationActivated;
        if (cancellationActivated)
        {
          continuation.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
        }

        else
        {
          // Exceptions from AssignRef or from running its process are not caught here and
          // propagate to the caller, whereas RefBlockDispatcher routes its build errors to the
          // error continuation.
          Proc<Transact<FSharpMap<string, object>>> process = global::QualetoInterop.Arithmetic.AssignRef(this.Selector, this.RefBlockSpec, transact);
          return process.Invoke.Invoke(Tuple.Create<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(processId, continuation, point));
        }
      }

    }

    /// <summary>
    /// Unless cancelled, it chooses a runner for the reference case held in RefBlockSpec. It
    /// evaluates Selector against TransactInput as an expression of the matching type, then runs
    /// the runner with the caller's id, continuation and point.
    /// </summary>
    [Serializable]
    internal sealed class RefBlockDispatcher : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
    {
      public NumericValue Selector;

      public BlockHandle RefBlockSpec;

      public Transact<FSharpMap<string, object>> TransactInput;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RefBlockDispatcher(NumericValue selector, BlockHandle refBlockSpec, Transact<FSharpMap<string, object>> transactInput)
      {
        this.Selector = selector;
        this.RefBlockSpec = refBlockSpec;
        this.TransactInput = transactInput;
      }

      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
      {
        // Both stay null until the build phase below either succeeds or fails; exactly one of them
        // is set when the try block ends.
        Proc<Transact<FSharpMap<string, object>>> process = null;
        Exception error = null;
        ProcId processId = args.Item1;
        ContParams<Transact<FSharpMap<string, object>>> continuation = args.Item2;
        Point point = args.Item3;
        bool cancellationActivated = continuation.Aux.Id.CancellationActivated;
        if (cancellationActivated)
        {
          continuation.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
        }

        else
        {
          try
          {
            switch (this.RefBlockSpec.Tag)
            {
              case 6:
                {
                  BlockHandle.IntRefCell cell = (BlockHandle.IntRefCell)this.RefBlockSpec;
                  Ref<int> reference = global::QualetoInterop.ArrayOps.GetScalar<Ref<int>>(cell.Item);
                  // The selector is converted to an expression of the reference's element type,
                  // made into a block, and run against the transact, giving a process that yields
                  // the value. Any exception raised while doing so is caught below and sent to the
                  // error continuation.
                  Block<Transact<FSharpMap<string, object>>, int> block = global::QualetoInterop.ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, int>>(global::QualetoInterop.ClosureFactory.ToBlock<int>(global::QualetoInterop.Arithmetic.ToIntExpression(this.Selector)));
                  Proc<int> valueProcess = BlockModule.Run<Transact<FSharpMap<string, object>>, int>(this.TransactInput, block);
                  process = new Proc<Transact<FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.IntProcessRunner(this.TransactInput, reference, valueProcess));
                  break;
                }

              case 7:
                {
                  BlockHandle.DoubleRefCell cell = (BlockHandle.DoubleRefCell)this.RefBlockSpec;
                  Ref<double> reference = global::QualetoInterop.ArrayOps.GetScalar<Ref<double>>(cell.Item);
                  Block<Transact<FSharpMap<string, object>>, double> block = global::QualetoInterop.ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, double>>(global::QualetoInterop.ClosureFactory.ToBlock<double>(global::QualetoInterop.Arithmetic.ToDoubleExpression(this.Selector)));
                  Proc<double> valueProcess = BlockModule.Run<Transact<FSharpMap<string, object>>, double>(this.TransactInput, block);
                  process = new Proc<Transact<FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.DoubleProcessRunner(this.TransactInput, reference, valueProcess));
                  break;
                }

              case 8:
                {
                  BlockHandle.IntSamplingStatsRefComputation cell = (BlockHandle.IntSamplingStatsRefComputation)this.RefBlockSpec;
                  Ref<SamplingStats<int>> reference = global::QualetoInterop.ArrayOps.GetScalar<Ref<SamplingStats<int>>>(cell.Item);
                  Block<Transact<FSharpMap<string, object>>, SamplingStats<int>> block = global::QualetoInterop.ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, SamplingStats<int>>>(global::QualetoInterop.ClosureFactory.ToBlock<SamplingStats<int>>(global::QualetoInterop.Arithmetic.ToIntSamplingStatsExpression(this.Selector)));
                  Proc<SamplingStats<int>> valueProcess = BlockModule.Run<Transact<FSharpMap<string, object>>, SamplingStats<int>>(this.TransactInput, block);
                  process = new Proc<Transact<FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.IntStatsRunner(this.TransactInput, reference, valueProcess));
                  break;
                }

              case 9:
                {
                  BlockHandle.DoubleSamplingStatsRefComputation cell = (BlockHandle.DoubleSamplingStatsRefComputation)this.RefBlockSpec;
                  Ref<SamplingStats<double>> reference = global::QualetoInterop.ArrayOps.GetScalar<Ref<SamplingStats<double>>>(cell.Item);
                  Block<Transact<FSharpMap<string, object>>, SamplingStats<double>> block = global::QualetoInterop.ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, SamplingStats<double>>>(global::QualetoInterop.ClosureFactory.ToBlock<SamplingStats<double>>(global::QualetoInterop.Arithmetic.ToDoubleSamplingStatsExpression(this.Selector)));
                  Proc<SamplingStats<double>> valueProcess = BlockModule.Run<Transact<FSharpMap<string, object>>, SamplingStats<double>>(this.TransactInput, block);
                  process = new Proc<Transact<FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.RefSamplingDoubleAssignProcess(this.TransactInput, reference, valueProcess));
                  break;
                }

              case 10:
                {
                  BlockHandle.IntTimingStatsRefComputation cell = (BlockHandle.IntTimingStatsRefComputation)this.RefBlockSpec;
                  Ref<TimingStats<int>> reference = global::QualetoInterop.ArrayOps.GetScalar<Ref<TimingStats<int>>>(cell.Item);
                  Block<Transact<FSharpMap<string, object>>, TimingStats<int>> block = global::QualetoInterop.ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, TimingStats<int>>>(global::QualetoInterop.ClosureFactory.ToBlock<TimingStats<int>>(global::QualetoInterop.Arithmetic.ToIntTimingStatsExpression(this.Selector)));
                  Proc<TimingStats<int>> valueProcess = BlockModule.Run<Transact<FSharpMap<string, object>>, TimingStats<int>>(this.TransactInput, block);
                  process = new Proc<Transact<FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.RefTimingIntAssignProcess(this.TransactInput, reference, valueProcess));
                  break;
                }

              case 11:
                {
                  BlockHandle.DoubleTimingStatsRefComputation cell = (BlockHandle.DoubleTimingStatsRefComputation)this.RefBlockSpec;
                  Ref<TimingStats<double>> reference = global::QualetoInterop.ArrayOps.GetScalar<Ref<TimingStats<double>>>(cell.Item);
                  Block<Transact<FSharpMap<string, object>>, TimingStats<double>> block = global::QualetoInterop.ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, TimingStats<double>>>(global::QualetoInterop.ClosureFactory.ToBlock<TimingStats<double>>(global::QualetoInterop.Arithmetic.ToDoubleTimingStatsExpression(this.Selector)));
                  Proc<TimingStats<double>> valueProcess = BlockModule.Run<Transact<FSharpMap<string, object>>, TimingStats<double>>(this.TransactInput, block);
                  process = new Proc<Transact<FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.RefTimingDoubleAssignProcess(this.TransactInput, reference, valueProcess));
                  break;
                }

              default:
                // Every other tag lands here. The exception is thrown inside the try, so it
                // reaches the error continuation rather than the caller.
                NumericException mismatch = new NumericException("The reference type and transact expression type mismatch");
                throw mismatch;
            }
          }
          catch (Exception caught)
          {
            object unwrapped = caught is RuntimeWrappedException ? ((RuntimeWrappedException)caught).WrappedException : caught;
            error = (Exception)unwrapped;
          }
          if (error == null)
          {
            // Reached only when a runner was built; exceptions thrown by the runner itself are not
            // caught by this method.
            return process.Invoke.Invoke(Tuple.Create<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(processId, continuation, point));
          }
          return FSharpFunc<Exception, Point>.InvokeFast<Unit>(continuation.Aux.ECont, error, point);
        }
      }

    }
    /// <summary>
    /// Turns a unit-valued event action into a process step. The action runs at once at the given
    /// point, and its result goes to the normal continuation.
    /// </summary>
    [Serializable]
    internal sealed class EventiveRunner : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<Unit> EventAction;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EventiveRunner(Eventive<Unit> eventAction)
      {
        this.EventAction = eventAction;
      }

      public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
      {
        ContParams<Unit> continuation = args.Item2;
        Point point = args.Item3;
        bool cancellationActivated = continuation.Aux.Id.CancellationActivated;
        if (cancellationActivated)
        {
          continuation.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
        }

        else
        {
          Unit result = null;
          Exception error = null;
          try
          {
            // Only the action call is guarded. The continuation calls sit outside the try, so
            // exceptions from later steps are not reported as failures of this action.
            result = this.EventAction.Invoke.Invoke(point);
          }
          catch (Exception caught)
          {
            object unwrapped = caught is RuntimeWrappedException ? ((RuntimeWrappedException)caught).WrappedException : caught;
            error = (Exception)unwrapped;
          }
          if (error == null)
          {
            return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Cont, result, point);
          }

          else
          {
            return FSharpFunc<Exception, Point>.InvokeFast<Unit>(continuation.Aux.ECont, error, point);
          }

        }

      }

    }

    /// <summary>
    /// Process that completes immediately with a fixed transact; ProcessStarter uses it to resume
    /// with the transact a process started with.
    /// </summary>
    [Serializable]
    internal sealed class TransactForwarder : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
    {
      public Transact<FSharpMap<string, object>> TransactValue;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TransactForwarder(Transact<FSharpMap<string, object>> transactValue)
      {
        this.TransactValue = transactValue;
      }

      public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
      {
        ContParams<Transact<FSharpMap<string, object>>> continuation = args.Item2;
        Point point = args.Item3;
        bool cancellationActivated = continuation.Aux.Id.CancellationActivated;
        if (cancellationActivated)
        {
          continuation.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(continuation.Aux.CCont, null, point);
        }

        else
        {
          // No time passes: the transact is delivered to the normal continuation at the same point
          // the step was invoked with.
          return FSharpFunc<Transact<FSharpMap<string, object>>, Point>.InvokeFast<Unit>(continuation.Cont, this.TransactValue, point);
        }

      }

    }

    [Serializable]
    internal sealed partial class ProcessStarter : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
    {
      /// <summary>
      /// Transact delivered to Continuation when this callback fires.
      /// </summary>
      public Transact<FSharpMap<string, object>> TransactValue;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public ProcId ProcessId;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public ContParams<Transact<FSharpMap<string, object>>> Continuation;

      /// <summary>
      /// All three values are captured because the callback only supplies a unit and a point.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProcessStarter(Transact<FSharpMap<string, object>> transactValue, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuation)
      {
        this.TransactValue = transactValue;
        this.ProcessId = processId;
        this.Continuation = continuation;
      }

        /// <summary>
        /// After the unit step the process goes on with the transact it started with.
        /// </summary>
        public override Unit Invoke(Unit unit, Point point)
        {
          // Going through a fresh TransactForwarder rather than calling Continuation.Cont directly
          // means a cancellation pending on ProcessId is still honoured before the transact is
          // passed on.
          Proc<Transact<FSharpMap<string, object>>> process = new Proc<Transact<FSharpMap<string, object>>>(new global::QualetoInterop.Arithmetic.TransactForwarder(this.TransactValue));
          return process.Invoke.Invoke(Tuple.Create<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(this.ProcessId, this.Continuation, point));
        }
    }
  }
}

#pragma warning restore 1591
