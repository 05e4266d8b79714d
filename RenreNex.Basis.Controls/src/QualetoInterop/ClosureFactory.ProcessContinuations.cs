/*
 * Runs a two-way choice for one transaction in continuation-passing style. A bool block runs on
 * the transaction, and its answer picks one of two simulations. The chosen simulation's Cell<T0>
 * becomes a block that runs on the same transaction, and that block's T0 goes to the caller's
 * continuation. ProcessStateHolder starts the chain, ConditionProcess and ConditionContinuation
 * pick the branch, the branch processes and closures carry the cell into a block, and ValueProcess
 * or ValueCaptureProcess hand over the final value. Every step reuses the caller's Aux, so the Id,
 * cancel continuation and error continuation stay shared. TransactEventFromParameter,
 * EventiveRunner and ConditionalBranch build an Eventive form of the same choice.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Unit = Microsoft.FSharp.Core.Unit;

namespace QualetoInterop {
  public static partial class ClosureFactory {
    internal sealed partial class ProcessStateHolder<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Process body of type (ProcId, ContParams&lt;T0&gt;, Point) -&gt; unit. The constructor
      /// only stores the two alternative simulations, the bool block and the transaction; nothing
      /// runs before Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ProcessStateHolder(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> first, global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> second, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> block, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input) {
        this.First = first;
        this.Second = second;
        this.Block = block;
        this.Input = input;
      }
      /// <summary>
      /// The tuple carries the process id, the continuations the process must end through, and the
      /// current point. All three are passed on unchanged to the process built below.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId procId;
        procId = args.Item1;
        global::Simulation.Qualeto.ContParams<T0> contParams;
        contParams = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // Cancellation is checked before any work. When the Id's flag is set, it is cleared first
        // and the cancel continuation CCont is called with null, the compiled form of F# unit.
        // Neither the block nor either alternative runs in that case.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        } else {
          // process starts as the default and is replaced only when the try finishes. failure
          // stays null on success, and that null, not process, decides which path follows the try.
          global::Simulation.Qualeto.Proc<T0> initial, process;
          initial = default(global::Simulation.Qualeto.Proc<T0>);
          process = initial;
          global::System.Exception failure;
          failure = null;
          // Only building the condition process is guarded: BlockModule.Run and the
          // ConditionProcess constructor. The built process is invoked after the try, so
          // exceptions raised while it runs do not come back through this catch.
          try {
            global::Simulation.Qualeto.Proc<bool> condition;
            // Running the bool block on the transaction gives a process whose result chooses
            // between First and Second.
            condition = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool>(this.Input, this.Block);
            // The answer is not read here. ConditionProcess keeps the bool process with both
            // alternatives and the transaction, and reads the answer later through
            // ConditionContinuation.
            process = new global::Simulation.Qualeto.Proc<T0>(new global::QualetoInterop.ClosureFactory.ConditionProcess<T0>(this.First, this.Second, this.Input, condition));
          } catch (global::System.Exception ex) {
            object wrapped;
            // An object thrown that is not an Exception reaches catch (Exception) wrapped in
            // RuntimeWrappedException. It is taken out so the error continuation gets the thrown
            // object rather than the wrapper; otherwise the exception itself is kept.
            if (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException) {
              wrapped = ((global::System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException;
            } else {
              wrapped = ex;
            }
            global::System.Exception error;
            error = (global::System.Exception) wrapped;
            failure = error;
          }
          global::System.Exception caught;
          caught = failure;
          // A null failure means the try ran to the end, so process now holds the
          // ConditionProcess.
          if (object.ReferenceEquals(caught, null)) {
            global::Simulation.Qualeto.Proc<T0> next;
            next = process;
            // The caller's procId, contParams and point go straight through, so the condition
            // process ends through the same continuations this body was given.
            return next.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(procId, contParams, point));
          } else {
            // On failure the exception and the current point go to the error continuation ECont.
            // Neither alternative is started.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, caught, point);
          }
        }
      }
    }

    /// <summary>
    /// Curried continuation bool -&gt; Point -&gt; unit that receives the condition process's
    /// answer. Deriving from OptimizedClosures.FSharpFunc lets InvokeFast call the two-argument
    /// Invoke directly instead of applying one argument at a time.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConditionContinuation<T0> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<bool, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Alternative run when the condition is true.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> First;
      /// <summary>
      /// Alternative run when the condition is false.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> Second;
      /// <summary>
      /// Transaction shared by the block and whichever branch runs.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
      /// <summary>
      /// Id of the outer process, captured when ConditionProcess ran. The branch is started with
      /// it, not with anything taken from the bool-typed params.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      /// <summary>
      /// Continuations of the outer ContParams&lt;T0&gt;; the chosen branch's T0 result ends up in
      /// their Cont.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<T0> Params;
      /// <summary>
      /// Built once per ConditionProcess.Invoke, with that call's procId and contParams.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConditionContinuation(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> first, global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> second, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<T0> contParams) {
        this.First = first;
        this.Second = second;
        this.Input = input;
        this.ProcessId = processId;
        this.Params = contParams;
      }
        /// <summary>
        /// The chosen alternative is computed and applied to the transaction, and the outer process goes
        /// on with its value.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(bool condition, global::Simulation.Qualeto.Point point) {
          global::Simulation.Qualeto.Proc<T0> process;
          // The two answers differ in both stages. For example, true builds SimulationRunClosure
          // over First inside TransactProcess, while false builds SimulationResultClosure over
          // Second inside TransactResultProcess. Only the chosen simulation is ever invoked.
          if (condition) {
            process = new global::Simulation.Qualeto.Proc<T0>(new global::QualetoInterop.ClosureFactory.TransactProcess<T0>(this.Input, new global::Simulation.Qualeto.Proc<global::QualetoInterop.Cell<T0>>(new global::QualetoInterop.ClosureFactory.SimulationRunClosure<T0>(this.First))));
          } else {
            process = new global::Simulation.Qualeto.Proc<T0>(new global::QualetoInterop.ClosureFactory.TransactResultProcess<T0>(this.Input, new global::Simulation.Qualeto.Proc<global::QualetoInterop.Cell<T0>>(new global::QualetoInterop.ClosureFactory.SimulationResultClosure<T0>(this.Second))));
          }
          // The branch starts at the point where the condition finished. It uses the outer
          // ProcessId and Params, so its T0 reaches the outer process's continuation.
          return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Params, point));
        }
    }

    /// <summary>
    /// Process body that runs the bool process first and then continues into the chosen branch.
    /// ProcessStateHolder builds it after running the block on the transaction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConditionProcess<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// First, Second and Input are not used here; they are handed to ConditionContinuation, which
      /// chooses between the two alternatives.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> First;
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> Second;
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
      /// <summary>
      /// Bool-yielding process that ProcessStateHolder obtained from BlockModule.Run on the
      /// transaction.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<bool> Process;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConditionProcess(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> first, global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> second, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input, global::Simulation.Qualeto.Proc<bool> process) {
        this.First = first;
        this.Second = second;
        this.Input = input;
        this.Process = process;
      }
      /// <summary>
      /// Chains the bool process into the branch choice, passing procId and point through
      /// unchanged.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId procId;
        procId = args.Item1;
        global::Simulation.Qualeto.ContParams<T0> contParams;
        contParams = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // Same guard as the other bodies: a set flag is cleared and CCont gets unit, so the bool
        // process is never started.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        } else {
          Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> continuation;
          // The continuation captures this call's procId and contParams, so the branch can end
          // through them even though the bool process works with ContParams<bool>.
          continuation = new global::QualetoInterop.ClosureFactory.ConditionContinuation<T0>(this.First, this.Second, this.Input, procId, contParams);
          global::Simulation.Qualeto.ContParams<bool> conditionParams;
          // Only Cont changes with the type. The caller's Aux is reused, so cancellation or an
          // error inside the bool process goes to the same CCont and ECont as the outer process.
          conditionParams = new global::Simulation.Qualeto.ContParams<bool>(continuation, contParams.Aux);
          // The bool process runs under the same procId and point. Its answer arrives in
          // ConditionContinuation.Invoke.
          return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>(procId, conditionParams, point));
        }
      }
    }

    /// <summary>
    /// Cell-yielding process body for the true branch. It evaluates a Simulation with the Run taken
    /// from the current point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationRunClosure<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Called through its Invoke field with a Run, returning the Cell&lt;T0&gt;.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> Simulation;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SimulationRunClosure(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> simulation) {
        this.Simulation = simulation;
      }
      /// <summary>
      /// Only Item2 and Item3 are read; the process id plays no part in computing the cell.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>> contParams;
        contParams = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // A set cancellation flag is cleared and the cancel continuation is taken, so the
        // simulation is not evaluated.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        } else {
          global::Simulation.Qualeto.Run run;
          // The Run comes from the point the process has reached and is passed to the simulation
          // as is.
          run = point.Run;
          global::QualetoInterop.Cell<T0> result;
          // result is read only when failure is still null after the try, so the null here never
          // reaches Cont.
          result = null;
          global::System.Exception failure;
          failure = null;
          // Only the simulation call is guarded. Cont runs outside the try, so an exception thrown
          // by Cont is not turned into a call to ECont.
          try {
            result = this.Simulation.Invoke.Invoke(run);
          } catch (global::System.Exception ex) {
            object wrapped;
            // Unwraps a non-Exception throw the same way ProcessStateHolder does, so ECont gets
            // the thrown object itself.
            if (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException) {
              wrapped = ((global::System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException;
            } else {
              wrapped = ex;
            }
            global::System.Exception error;
            error = (global::System.Exception) wrapped;
            failure = error;
          }
          global::System.Exception caught;
          caught = failure;
          if (object.ReferenceEquals(caught, null)) {
            // On success the cell and the point go to Cont. In the chain built here, that Cont is
            // a TransactContinuation.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::QualetoInterop.Cell<T0>, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Cont, result, point);
          } else {
            // A failed simulation ends the process through ECont with the unwrapped exception.
            // Cont is not called.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.ECont, caught, point);
          }
        }
      }
    }

    /// <summary>
    /// Continuation that receives the true branch's cell and turns it into the outer process's T0.
    /// As an optimized two-argument closure, it is called through InvokeFast by
    /// SimulationRunClosure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactContinuation<T0> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::QualetoInterop.Cell<T0>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Transaction that the block built from the cell is run on.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
      /// <summary>
      /// Outer process id captured by TransactProcess. The final T0 process is started with it.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      /// <summary>
      /// Outer ContParams&lt;T0&gt;; the T0 produced from the cell ends in their Cont.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<T0> Params;
      /// <summary>
      /// Made fresh on each TransactProcess.Invoke, holding that call's procId and contParams.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TransactContinuation(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<T0> contParams) {
        this.Input = input;
        this.ProcessId = processId;
        this.Params = contParams;
      }
        /// <summary>
        /// The outcome is taken as a block, which the transaction passes through as a process of its own.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::QualetoInterop.Cell<T0> outcome, global::Simulation.Qualeto.Point point) {
          // ToBlock converts the cell, and ArrayOps.GetScalar reads a Block<Transact, T0> from the
          // result. BlockModule.Run applies that block to the same Input, giving a process that
          // yields T0. No try surrounds these calls.
          global::Simulation.Qualeto.Proc<T0> inner = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>(this.Input, global::QualetoInterop.ArrayOps.GetScalar<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>>(global::QualetoInterop.ClosureFactory.ToBlock<T0>(outcome)));
          // Wrapping in ValueProcess adds a cancellation check before inner starts. It also gives
          // inner a continuation that forwards its T0 to Params.Cont.
          global::Simulation.Qualeto.Proc<T0> process = new global::Simulation.Qualeto.Proc<T0>(new global::QualetoInterop.ClosureFactory.ValueProcess<T0>(inner));
          // Starts at the point where the simulation produced the cell, under the outer ProcessId
          // and Params.
          return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Params, point));
        }
    }

    /// <summary>
    /// Process body for the true branch. It runs a Cell&lt;T0&gt; process and hands the cell to
    /// TransactContinuation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactProcess<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Transaction passed on to TransactContinuation.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
      /// <summary>
      /// Cell-yielding process; in the chain built here, a SimulationRunClosure over First.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<global::QualetoInterop.Cell<T0>> Process;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TransactProcess(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input, global::Simulation.Qualeto.Proc<global::QualetoInterop.Cell<T0>> process) {
        this.Input = input;
        this.Process = process;
      }
        /// <summary>
        /// Adapts a Cell&lt;T0&gt; process to a ContParams&lt;T0&gt; caller by putting
        /// TransactContinuation between them.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
          global::Simulation.Qualeto.ProcId procId = args.Item1;
          global::Simulation.Qualeto.ContParams<T0> contParams = args.Item2;
          global::Simulation.Qualeto.Point point = args.Item3;
          // A set flag is cleared and CCont is called with unit, so the cell process is never
          // started.
          if (contParams.Aux.Id.CancellationActivated) {
            contParams.Aux.Id.DeactivateCancellation();
            return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
          }
          // The process gives the outcome; the continuation applies it to the transaction.
          global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>> nextParams = new global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>>(new global::QualetoInterop.ClosureFactory.TransactContinuation<T0>(this.Input, procId, contParams), contParams.Aux);
          // procId and point pass through unchanged.
          return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>>, global::Simulation.Qualeto.Point>(procId, nextParams, point));
        }
    }

    /// <summary>
    /// Process body that yields its stored Value. After the cancellation check it passes Value and
    /// the point straight to the caller's Cont, without running any simulation or block.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ValueContinuation<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Returned as stored; nothing is computed per call.
      /// </summary>
      public T0 Value;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ValueContinuation(T0 value) {
        this.Value = value;
      }
      /// <summary>
      /// Reads only the continuations and the point; the process id is not needed to produce Value.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<T0> contParams;
        contParams = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // Cancellation takes priority over the value: the flag is cleared and CCont runs instead
        // of Cont.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        } else {
          global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> continuation;
          continuation = contParams.Cont;
          T0 value;
          value = this.Value;
          // InvokeFast takes the two-argument fast path when Cont is an optimized closure, and
          // otherwise applies it one argument at a time.
          return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(continuation, value, point);
        }
      }
    }

    /// <summary>
    /// Continuation used by ValueProcess. It forwards the inner process's value to the outer Cont
    /// unchanged and does no cancellation check of its own.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ValueClosure<T0> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T0, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Id of the outer process, captured with its continuations when ValueProcess ran.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      /// <summary>
      /// Outer continuations; their Cont gets the value.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<T0> Params;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ValueClosure(global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<T0> contParams) {
        this.ProcessId = processId;
        this.Params = contParams;
      }
        /// <summary>
        /// Gets the T0 and the point where the inner process finished, and passes both on. The
        /// outer process therefore resumes at that point, not where ValueProcess started.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(T0 value, global::Simulation.Qualeto.Point point) {
          return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(this.Params.Cont, value, point);
        }
    }

    /// <summary>
    /// Process body that runs another Proc&lt;T0&gt; under a fresh continuation and passes its
    /// result to the caller. It adds a cancellation check before the inner process starts.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ValueProcess<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Inner process; in the chain built here, the one BlockModule.Run made from the true
      /// branch's cell.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<T0> Process;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ValueProcess(global::Simulation.Qualeto.Proc<T0> process) {
        this.Process = process;
      }
      /// <summary>
      /// Puts a ValueClosure between the caller and the inner process.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId procId;
        procId = args.Item1;
        global::Simulation.Qualeto.ContParams<T0> contParams;
        contParams = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // A set flag is cleared and CCont is called, so the inner process is never invoked.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        } else {
          Microsoft.FSharp.Core.FSharpFunc<T0, Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> continuation;
          // The new continuation captures this call's procId and contParams.
          continuation = new global::QualetoInterop.ClosureFactory.ValueClosure<T0>(procId, contParams);
          global::Simulation.Qualeto.ContParams<T0> nextParams;
          // Only Cont differs from the caller's params. Aux is carried over, so the Id, cancel
          // continuation and error continuation are shared with the inner process.
          nextParams = new global::Simulation.Qualeto.ContParams<T0>(continuation, contParams.Aux);
          // The inner process starts with the same procId and point. Its value comes back through
          // ValueClosure.
          return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(procId, nextParams, point));
        }
      }
    }

    /// <summary>
    /// Cell-yielding process body for the false branch. It has the same body as
    /// SimulationRunClosure and, in the chain built here, is made over Second.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationResultClosure<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Simulation evaluated with the point's Run; its cell or exception decides which
      /// continuation is taken.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> Simulation;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SimulationResultClosure(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> simulation) {
        this.Simulation = simulation;
      }
      /// <summary>
      /// Reads the continuations and point only; the process id is not used.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>> contParams;
        contParams = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // A set flag is cleared and CCont is called, so Second is not evaluated.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        } else {
          global::Simulation.Qualeto.Run run;
          // The Run comes from the current point, as in SimulationRunClosure.
          run = point.Run;
          global::QualetoInterop.Cell<T0> result;
          result = null;
          global::System.Exception failure;
          failure = null;
          // Only the simulation call is inside the try; Cont and ECont are called after it.
          try {
            result = this.Simulation.Invoke.Invoke(run);
          } catch (global::System.Exception ex) {
            object wrapped;
            // Unwraps a non-Exception throw so ECont sees the thrown object.
            if (ex is global::System.Runtime.CompilerServices.RuntimeWrappedException) {
              wrapped = ((global::System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException;
            } else {
              wrapped = ex;
            }
            global::System.Exception error;
            error = (global::System.Exception) wrapped;
            failure = error;
          }
          global::System.Exception caught;
          caught = failure;
          if (object.ReferenceEquals(caught, null)) {
            // On success the cell goes to Cont. In the chain built here, that Cont is a
            // ResultContinuation.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::QualetoInterop.Cell<T0>, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Cont, result, point);
          } else {
            // On failure the unwrapped exception ends the process through ECont.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.ECont, caught, point);
          }
        }
      }
    }

    /// <summary>
    /// False-branch counterpart of TransactContinuation. It turns the cell into a block, runs the
    /// block on the transaction, and ends through ValueCaptureProcess instead of ValueProcess.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResultContinuation<T0> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::QualetoInterop.Cell<T0>, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Transaction the block from the cell is applied to.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
      /// <summary>
      /// Outer process id captured by TransactResultProcess.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      /// <summary>
      /// Outer ContParams&lt;T0&gt;; their Cont gets the false branch's final T0.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<T0> Params;
      /// <summary>
      /// Made fresh on each TransactResultProcess.Invoke with that call's procId and contParams.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ResultContinuation(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<T0> contParams) {
        this.Input = input;
        this.ProcessId = processId;
        this.Params = contParams;
      }
        /// <summary>
        /// The outcome is taken as a block, which the transaction passes through as a process of its own.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::QualetoInterop.Cell<T0> outcome, global::Simulation.Qualeto.Point point) {
          // Same conversion as in TransactContinuation: the cell becomes a Block<Transact, T0>
          // through ToBlock and ArrayOps.GetScalar, and BlockModule.Run applies it to Input.
          global::Simulation.Qualeto.Proc<T0> inner = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>(this.Input, global::QualetoInterop.ArrayOps.GetScalar<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>>(global::QualetoInterop.ClosureFactory.ToBlock<T0>(outcome)));
          // ValueCaptureProcess checks cancellation before inner starts and forwards inner's T0 to
          // Params.Cont through ValueCapture.
          global::Simulation.Qualeto.Proc<T0> process = new global::Simulation.Qualeto.Proc<T0>(new global::QualetoInterop.ClosureFactory.ValueCaptureProcess<T0>(inner));
          // Starts at the point where Second produced its cell, under the outer ProcessId and
          // Params.
          return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Params, point));
        }
    }

    /// <summary>
    /// Process body for the false branch. It runs a Cell&lt;T0&gt; process and hands the cell to
    /// ResultContinuation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactResultProcess<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Transaction passed on to ResultContinuation.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
      /// <summary>
      /// Cell-yielding process; in the chain built here, a SimulationResultClosure over Second.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<global::QualetoInterop.Cell<T0>> Process;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TransactResultProcess(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input, global::Simulation.Qualeto.Proc<global::QualetoInterop.Cell<T0>> process) {
        this.Input = input;
        this.Process = process;
      }
        /// <summary>
        /// Adapts a Cell&lt;T0&gt; process to a ContParams&lt;T0&gt; caller, like TransactProcess
        /// but with ResultContinuation in between.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
          global::Simulation.Qualeto.ProcId procId = args.Item1;
          global::Simulation.Qualeto.ContParams<T0> contParams = args.Item2;
          global::Simulation.Qualeto.Point point = args.Item3;
          // A set flag is cleared and CCont runs, so the cell process is not started.
          if (contParams.Aux.Id.CancellationActivated) {
            contParams.Aux.Id.DeactivateCancellation();
            return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
          }
          // The process gives the outcome; the continuation applies it to the transaction.
          global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>> nextParams = new global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>>(new global::QualetoInterop.ClosureFactory.ResultContinuation<T0>(this.Input, procId, contParams), contParams.Aux);
          // procId and point pass through unchanged.
          return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<T0>>, global::Simulation.Qualeto.Point>(procId, nextParams, point));
        }
    }

    /// <summary>
    /// Process body with the same logic as ValueContinuation. It ignores the process id and gives
    /// its stored Value to Cont unless cancellation is set.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantContinuation<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Returned as stored on every call.
      /// </summary>
      public T0 Value;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConstantContinuation(T0 value) {
        this.Value = value;
      }
      /// <summary>
      /// Reads only Item2 and Item3.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<T0> contParams;
        contParams = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // A set flag is cleared and CCont is called instead of Cont, so Value is not delivered.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        } else {
          global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> continuation;
          continuation = contParams.Cont;
          T0 value;
          value = this.Value;
          // Value and the current point go to the caller's Cont through InvokeFast.
          return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(continuation, value, point);
        }
      }
    }

    /// <summary>
    /// Continuation used by ValueCaptureProcess. It passes the inner value and point to the outer
    /// Cont with no check of its own.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ValueCapture<T0> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T0, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Outer process id captured by ValueCaptureProcess.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      /// <summary>
      /// Outer continuations; Invoke forwards to their Cont.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<T0> Params;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ValueCapture(global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<T0> contParams) {
        this.ProcessId = processId;
        this.Params = contParams;
      }
        /// <summary>
        /// The point is the one where the inner process finished, so the outer process resumes
        /// there.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(T0 value, global::Simulation.Qualeto.Point point) {
          return global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(this.Params.Cont, value, point);
        }
    }

    /// <summary>
    /// Process body that runs an inner Proc&lt;T0&gt; through ValueCapture. ResultContinuation uses
    /// it for the false branch's final value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ValueCaptureProcess<T0> : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Inner process; in the chain built here, the one BlockModule.Run made from the false
      /// branch's cell.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<T0> Process;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ValueCaptureProcess(global::Simulation.Qualeto.Proc<T0> process) {
        this.Process = process;
      }
      /// <summary>
      /// Same shape as ValueProcess.Invoke: check cancellation, wrap Cont, run inner.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId procId;
        procId = args.Item1;
        global::Simulation.Qualeto.ContParams<T0> contParams;
        contParams = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // A set flag is cleared and CCont is called, so the inner process is never invoked.
        if (contParams.Aux.Id.CancellationActivated) {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
        } else {
          Microsoft.FSharp.Core.FSharpFunc<T0, Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> continuation;
          // Captures this call's procId and contParams.
          continuation = new global::QualetoInterop.ClosureFactory.ValueCapture<T0>(procId, contParams);
          global::Simulation.Qualeto.ContParams<T0> nextParams;
          // Aux is reused, so inner shares the Id and the cancel and error continuations with the
          // caller.
          nextParams = new global::Simulation.Qualeto.ContParams<T0>(continuation, contParams.Aux);
          // Inner runs with the same procId and point; its T0 comes back through ValueCapture.
          return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<T0>, global::Simulation.Qualeto.Point>(procId, nextParams, point));
        }
      }
    }

    /// <summary>
    /// Constant function from Run to Cell&lt;T0&gt;. It holds one cell and returns it whatever run
    /// it is given.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunConstant2<T0> : Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<T0>> {
      /// <summary>
      /// Cell returned by every call.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.Cell<T0> Value;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RunConstant2(global::QualetoInterop.Cell<T0> value) {
        this.Value = value;
      }
      /// <summary>
      /// The run argument is ignored, so every call returns the same Cell reference.
      /// </summary>
      public override global::QualetoInterop.Cell<T0> Invoke(global::Simulation.Qualeto.Run run) {
        return this.Value;
      }
    }

    /// <summary>
    /// Eventive-side counterpart of ProcessStateHolder. A function from Point to T0 builds the
    /// choice as an Eventive&lt;T0&gt; and evaluates it right away at the given point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveRunner<T0> : Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0> {
      /// <summary>
      /// First, Second and Input are handed to ConditionalBranch together with the condition.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> First;
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> Second;
      /// <summary>
      /// Unlike ProcessStateHolder's block, this is a function from a transaction to an
      /// Eventive&lt;bool&gt;. It is not run through BlockModule.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<bool>> Block;
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
      /// <summary>
      /// Built by TransactEventFromParameter, one per transaction it is given.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EventiveRunner(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> first, global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> second, Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<bool>> block, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input) {
        this.First = first;
        this.Second = second;
        this.Block = block;
        this.Input = input;
      }
      /// <summary>
      /// Returns T0 directly rather than through continuations.
      /// </summary>
      public override T0 Invoke(global::Simulation.Qualeto.Point point) {
        global::Simulation.Qualeto.Eventive<T0> branch;
        global::Simulation.Qualeto.Eventive<bool> condition;
        // The block is applied to the transaction on every Invoke, so each evaluation gets its own
        // Eventive<bool>.
        condition = this.Block.Invoke(this.Input);
        // ConditionalBranch receives the condition together with both alternatives and the
        // transaction.
        branch = new global::Simulation.Qualeto.Eventive<T0>(new global::QualetoInterop.ClosureFactory.ConditionalBranch<T0>(this.First, this.Second, this.Input, condition));
        global::Simulation.Qualeto.Eventive<T0> eventive;
        eventive = branch;
        // The Eventive is evaluated at the same point that was passed in, and its T0 is returned
        // as is. No try surrounds this, so any exception propagates to the caller of Invoke.
        return eventive.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Function from a transaction to an Eventive&lt;T0&gt;. Each call wraps a new EventiveRunner,
    /// so nothing runs until the returned Eventive is evaluated at a point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactEventFromParameter<T0> : Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<T0>> {
      /// <summary>
      /// Both alternatives and the block are kept here and copied into each EventiveRunner.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> First;
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> Second;
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<bool>> Block;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TransactEventFromParameter(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> first, global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> second, Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<bool>> block) {
        this.First = first;
        this.Second = second;
        this.Block = block;
      }
      /// <summary>
      /// Binds the given transaction into a new EventiveRunner; neither the block nor either
      /// alternative is evaluated here.
      /// </summary>
      public override global::Simulation.Qualeto.Eventive<T0> Invoke(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input) {
        return new global::Simulation.Qualeto.Eventive<T0>(new global::QualetoInterop.ClosureFactory.EventiveRunner<T0>(this.First, this.Second, this.Block, input));
      }
    }

    [global::System.Serializable]
    internal sealed partial class ConditionalBranch<T0> : Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0> {
      /// <summary>
      /// First, Second and Input are received from EventiveRunner exactly as it holds them.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> First;
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> Second;
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
      /// <summary>
      /// The Eventive&lt;bool&gt; that EventiveRunner got by applying its block to the transaction.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Eventive<bool> Condition;
      /// <summary>
      /// The constructor only stores its four arguments.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ConditionalBranch(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> first, global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<T0>> second, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input, global::Simulation.Qualeto.Eventive<bool> condition) {
        this.First = first;
        this.Second = second;
        this.Input = input;
        this.Condition = condition;
      }
    }
  }
}
