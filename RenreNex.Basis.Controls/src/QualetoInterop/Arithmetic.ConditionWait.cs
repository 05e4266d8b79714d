/*
 * Runs a simulation process that branches on a condition. It evaluates a boolean process, picks
 * one of two block-producing simulations from the result, and runs the chosen block against a held
 * transaction. Control is passed in continuation style: ConditionWaitContinuation runs
 * ConditionProc with BranchProcessState as its success continuation. BranchProcessState builds one
 * of two three-stage chains: a block-producing process, a transact continuation that obtains the
 * block, and a runner that calls BlockModule.Run and resumes with the original process id and
 * parameters. Each stage checks the cancellation flag first and routes exceptions from building
 * its next step to the error continuation. The small classes at the end wrap a fixed NumericValue
 * as a function of Run, and map a NumericValue to a ProcessRef through ToBlockHolder.
 */
#pragma warning disable 1591

namespace QualetoInterop
{
  
  
  public static partial class Arithmetic
  {
    
    internal sealed partial class BranchProcessState : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::System.Boolean,global::Simulation.Qualeto.Point,global::Microsoft.FSharp.Core.Unit>
    {
      
      /// <summary>
      /// Boolean continuation for the condition process. It keeps both branch simulations, the
      /// transaction and the outer call's process id and parameters. This lets the branch, once
      /// chosen, finish through the same continuations that ConditionWaitContinuation was invoked
      /// with.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal BranchProcessState(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> trueBranch, global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> falseBranch, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> input, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> parameters) {
        this.TrueBranch = trueBranch;
        this.FalseBranch = falseBranch;
        this.Input = input;
        this.ProcessId = processId;
        this.Parameters = parameters;
      }
      
      /// <summary>
      /// Called with the condition's result and the point where it became available. If condition
      /// is true, TrueBranch is wrapped in BlockRunContinuation and handed to
      /// TransactContinuation4. If it is false, FalseBranch is wrapped in SimulationRunContinuation
      /// and handed to TransactLaunchContinuation. In both cases Input is the transaction that the
      /// resulting block will run.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Boolean condition, global::Simulation.Qualeto.Point point) {
        global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> next;
        next = null;
        global::System.Exception error;
        error = null;
        // Only the construction of the chosen chain is guarded. The call to next comes after the
        // try block, so an exception thrown while the chain itself runs propagates to the caller
        // rather than being sent to ECont from here.
        try {
          global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> blockProc;
          if (condition) {
            blockProc = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>(new global::QualetoInterop.Arithmetic.BlockRunContinuation(this.TrueBranch));
            next = new global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit>(new global::QualetoInterop.Arithmetic.TransactContinuation4(this.Input, blockProc));
          }
          else {
            blockProc = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>(new global::QualetoInterop.Arithmetic.SimulationRunContinuation(this.FalseBranch));
            next = new global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit>(new global::QualetoInterop.Arithmetic.TransactLaunchContinuation(this.Input, blockProc));
          }
        }
        catch (global::System.Exception exception) {
          error = exception;
        }
        if (error == null) {
          // Starts the chosen chain with the ProcessId and Parameters captured at construction
          // rather than any new values. Its eventual Unit result therefore reaches the success
          // continuation originally passed to ConditionWaitContinuation.
          return next.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point>(this.ProcessId, this.Parameters, point));
        }
        // Failure path: the captured exception and the current point go to the error continuation
        // carried in Parameters.Aux, and no branch is started.
        return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Parameters.Aux.ECont, error, point);
      }
    }
    
    /// <summary>
    /// Entry step of the conditional. As a Unit process body, it takes a process id, continuation
    /// parameters and a point. It runs ConditionProc first and defers the branch choice to
    /// BranchProcessState.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class ConditionWaitContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point>,global::Microsoft.FSharp.Core.Unit>
    {
      
      /// <summary>
      /// Simulation evaluated at the current Run to produce the block when the condition yields
      /// true; FalseBranch plays the same role for false.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> TrueBranch;
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> FalseBranch;
      /// <summary>
      /// Transaction handed unchanged down whichever chain is chosen, and finally paired with the
      /// produced block in BlockModule.Run.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> Transaction;
      /// <summary>
      /// Boolean-producing process whose result selects the branch. It runs under the same process
      /// id as this step.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<global::System.Boolean> ConditionProc;
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ConditionWaitContinuation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> trueBranch, global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> falseBranch, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> transaction, global::Simulation.Qualeto.Proc<global::System.Boolean> conditionProc) {
        this.TrueBranch = trueBranch;
        this.FalseBranch = falseBranch;
        this.Transaction = transaction;
        this.ConditionProc = conditionProc;
      }
      
      /// <summary>
      /// Unpacks the tuple into process id, continuation parameters and point. All three travel
      /// with the call, so one instance can be invoked repeatedly with different arguments.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId processId;
        processId = args.Item1;
        global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> parameters;
        parameters = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // A pending cancellation stops the step before the condition runs. The flag is deactivated
        // and the cancel continuation CCont is resumed with null, which is how F# represents the
        // unit value. Neither branch is evaluated in this case.
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        else {
          global::Microsoft.FSharp.Core.FSharpFunc<global::System.Boolean,global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,global::Microsoft.FSharp.Core.Unit>> continuation;
          // The boolean continuation captures this call's processId and parameters, so that after
          // the condition result arrives, the branch can complete into the caller's continuations.
          continuation = new global::QualetoInterop.Arithmetic.BranchProcessState(this.TrueBranch, this.FalseBranch, this.Transaction, processId, parameters);
          global::Simulation.Qualeto.ContParams<global::System.Boolean> conditionParams;
          // Reuses parameters.Aux, so the condition process shares the same cancellation id and
          // the same error and cancel continuations. Only the success continuation changes, from
          // Unit to Boolean.
          conditionParams = new global::Simulation.Qualeto.ContParams<global::System.Boolean>(continuation, parameters.Aux);
          // Hands control to the condition process. Its result reaches BranchProcessState.Invoke
          // through conditionParams.
          return this.ConditionProc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::System.Boolean>,global::Simulation.Qualeto.Point>(processId, conditionParams, point));
        }
      }
    }
    
    /// <summary>
    /// Block-producing process used on the true path. It evaluates SimulationBody at the Run taken
    /// from the point and passes the resulting block to its success continuation.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class BlockRunContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>,global::Simulation.Qualeto.Point>,global::Microsoft.FSharp.Core.Unit>
    {
      
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> SimulationBody;
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal BlockRunContinuation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> simulationBody) {
        this.SimulationBody = simulationBody;
      }
      
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>,global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> parameters;
        parameters = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // Same cancellation rule as the other steps: clear the flag, resume CCont with null, and
        // skip evaluating the simulation body.
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        global::Simulation.Qualeto.Run run;
        // The simulation is a function of Run, so the Run held by the current point is what the
        // body is evaluated against.
        run = point.Run;
        global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit> block;
        block = null;
        global::System.Exception error;
        error = null;
        // An exception from evaluating the body is captured instead of thrown, so it can be
        // delivered to ECont below together with the current point.
        try {
          block = this.SimulationBody.Invoke.Invoke(run);
        }
        catch (global::System.Exception exception) {
          error = exception;
        }
        if (error == null) {
          // On the true chain, parameters.Cont is the TransactBlockRunner created by
          // TransactContinuation4. The produced block and point therefore go straight to the step
          // that runs the block on the transaction.
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Cont, block, point);
        }
        // Failure path: the exception from the body goes to the error continuation, and the
        // success continuation is never called.
        return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.ECont, error, point);
      }
    }
    
    /// <summary>
    /// Two-argument continuation that receives the produced block and the point, then runs the
    /// block against Transaction. It keeps the process id and parameters of the
    /// TransactContinuation4 call that created it.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class TransactBlockRunner : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point,global::Microsoft.FSharp.Core.Unit>
    {
      
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> Transaction;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> Params;
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TransactBlockRunner(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> transaction, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> parameters) {
        this.Transaction = transaction;
        this.ProcessId = processId;
        this.Params = parameters;
      }
      
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit> block, global::Simulation.Qualeto.Point point) {
        global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> next;
        next = null;
        global::System.Exception error;
        error = null;
        try {
          // BlockModule.Run combines the transaction and the block into a Unit process. An
          // exception raised while building it is captured rather than thrown.
          next = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>(this.Transaction, block);
        }
        catch (global::System.Exception exception) {
          error = exception;
        }
        if (error == null) {
          // Starts the block's process with the stored id and parameters. On the true chain, this
          // is the last step: the Unit result flows to the continuation first given to
          // ConditionWaitContinuation.
          return next.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point>(this.ProcessId, this.Params, point));
        }
        // Failure path: an exception from BlockModule.Run goes to the error continuation in
        // Params.Aux.
        return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Params.Aux.ECont, error, point);
      }
    }
    
    /// <summary>
    /// Unit process on the true chain that first obtains a block from Process, then runs it on
    /// Transaction through a TransactBlockRunner. BranchProcessState starts it with the outer
    /// process id and parameters.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class TransactContinuation4 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point>,global::Microsoft.FSharp.Core.Unit>
    {
      
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> Transaction;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> Process;
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TransactContinuation4(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> transaction, global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> process) {
        this.Transaction = transaction;
        this.Process = process;
      }
      
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId processId;
        processId = args.Item1;
        global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> parameters;
        parameters = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // On cancellation, the flag is cleared and CCont is resumed with null, so the block is
        // neither produced nor run.
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>,global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,global::Microsoft.FSharp.Core.Unit>> continuation;
        // The runner captures this call's processId and parameters, so that running the block
        // later completes into the same continuations.
        continuation = new global::QualetoInterop.Arithmetic.TransactBlockRunner(this.Transaction, processId, parameters);
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> blockParams;
        // The error and cancel continuations and the cancellation id stay the same through Aux.
        // Only the success continuation becomes the block runner.
        blockParams = new global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>(continuation, parameters.Aux);
        // Runs the block-producing process under the same process id. Its block arrives at the
        // runner's two-argument Invoke.
        return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>,global::Simulation.Qualeto.Point>(processId, blockParams, point));
      }
    }
    
    /// <summary>
    /// Block-producing process used on the false path. It performs the same steps as
    /// BlockRunContinuation, evaluating Body at the point's Run and passing the block on.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class SimulationRunContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>,global::Simulation.Qualeto.Point>,global::Microsoft.FSharp.Core.Unit>
    {
      
      public global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> Body;
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SimulationRunContinuation(global::Simulation.Qualeto.Simulation<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> body) {
        this.Body = body;
      }
      
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>,global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> parameters;
        parameters = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // Cancellation handling matches the other steps: deactivate the flag, resume CCont with
        // null, and do not evaluate Body.
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        global::Simulation.Qualeto.Run run;
        // Body is a function of Run, so it is evaluated against the Run held by the current point.
        run = point.Run;
        global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit> block;
        block = null;
        global::System.Exception error;
        error = null;
        // A failing body evaluation is captured so that it can be reported through ECont instead
        // of escaping this call.
        try {
          block = this.Body.Invoke.Invoke(run);
        }
        catch (global::System.Exception exception) {
          error = exception;
        }
        if (error == null) {
          // On the false chain, parameters.Cont is the TransactBlockLauncher created by
          // TransactLaunchContinuation, which receives the block and point.
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Cont, block, point);
        }
        // Failure path: the exception goes to the error continuation, and no block is passed on.
        return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.ECont, error, point);
      }
    }
    
    /// <summary>
    /// Two-argument continuation on the false chain. Like TransactBlockRunner, it takes the
    /// produced block and point, runs the block against Transaction, and resumes with the stored id
    /// and parameters.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class TransactBlockLauncher : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point,global::Microsoft.FSharp.Core.Unit>
    {
      
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> Transaction;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> Params;
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TransactBlockLauncher(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> transaction, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> parameters) {
        this.Transaction = transaction;
        this.ProcessId = processId;
        this.Params = parameters;
      }
      
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit> block, global::Simulation.Qualeto.Point point) {
        global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> next;
        next = null;
        global::System.Exception error;
        error = null;
        try {
          // Pairs the transaction with the block through BlockModule.Run to get the Unit process
          // that runs the block. Failures are captured here.
          next = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>(this.Transaction, block);
        }
        catch (global::System.Exception exception) {
          error = exception;
        }
        if (error == null) {
          // Final step on the false chain: the block's process runs as the same process, and its
          // Unit result reaches the conditional's original success continuation.
          return next.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point>(this.ProcessId, this.Params, point));
        }
        // Failure path: an exception from building the block's process goes to Params.Aux.ECont
        // with the current point.
        return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Params.Aux.ECont, error, point);
      }
    }
    
    /// <summary>
    /// Unit process on the false chain. It runs Process to get a block, then hands it to a
    /// TransactBlockLauncher that runs it on Transaction.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class TransactLaunchContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point>,global::Microsoft.FSharp.Core.Unit>
    {
      
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> Transaction;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> Process;
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TransactLaunchContinuation(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>> transaction, global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> process) {
        this.Transaction = transaction;
        this.Process = process;
      }
      
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId processId;
        processId = args.Item1;
        global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> parameters;
        parameters = args.Item2;
        global::Simulation.Qualeto.Point point;
        point = args.Item3;
        // A pending cancellation is cleared and CCont is resumed with null before any block is
        // produced.
        if (parameters.Aux.Id.CancellationActivated) {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit,global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>,global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point,global::Microsoft.FSharp.Core.Unit>> continuation;
        // The launcher captures this call's process id and parameters, so the block's completion
        // reaches the same continuations.
        continuation = new global::QualetoInterop.Arithmetic.TransactBlockLauncher(this.Transaction, processId, parameters);
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>> blockParams;
        // Keeps the cancellation id and the error and cancel continuations through Aux. Only the
        // success continuation is replaced with the launcher.
        blockParams = new global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>(continuation, parameters.Aux);
        // Runs the block-producing process under the same process id. Its output arrives at
        // TransactBlockLauncher.Invoke.
        return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId,global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String,global::System.Object>>,global::Microsoft.FSharp.Core.Unit>>,global::Simulation.Qualeto.Point>(processId, blockParams, point));
      }
    }
    
    /// <summary>
    /// Function of Run that ignores its argument and returns Result. It lets a fixed NumericValue
    /// be used where a value computed from a Run is expected.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class ConstantRunFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run,NumericValue>
    {
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Result;
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ConstantRunFunc(NumericValue result) {
        this.Result = result;
      }
      
      /// <summary>
      /// The run argument is not read, so every Run yields the same stored value.
      /// </summary>
      public override NumericValue Invoke(global::Simulation.Qualeto.Run run) {
        return this.Result;
      }
    }
    
    /// <summary>
    /// Stateless function converting a NumericValue to a ProcessRef by calling ToBlockHolder.
    /// Because it holds no state, the single Instance below can be shared by all callers.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class RunResultMapper : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue,ProcessRef>
    {
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal RunResultMapper() {
      }
      
      public override ProcessRef Invoke(NumericValue value) {
        return global::QualetoInterop.Arithmetic.ToBlockHolder(value);
      }
      
      /// <summary>
      /// Shared instance; the class has no fields, so one object serves every use.
      /// </summary>
      internal static readonly global::QualetoInterop.Arithmetic.RunResultMapper Instance = new global::QualetoInterop.Arithmetic.RunResultMapper();
    }
    
    /// <summary>
    /// Performs the same conversion as RunResultMapper, through ToBlockHolder, as its own stateless
    /// function type with its own shared instance.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class RunResultMapperAlt : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue,ProcessRef>
    {
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal RunResultMapperAlt() {
      }
      
      public override ProcessRef Invoke(NumericValue value) {
        return global::QualetoInterop.Arithmetic.ToBlockHolder(value);
      }
      
      /// <summary>
      /// Shared instance of this stateless mapper.
      /// </summary>
      internal static readonly global::QualetoInterop.Arithmetic.RunResultMapperAlt Instance = new global::QualetoInterop.Arithmetic.RunResultMapperAlt();
    }
    
    /// <summary>
    /// Another stateless NumericValue-to-ProcessRef function, again calling ToBlockHolder with the
    /// value unchanged.
    /// </summary>
    [global::System.Serializable()]
    internal sealed class RunResultMapperSecond : global::Microsoft.FSharp.Core.FSharpFunc<NumericValue,ProcessRef>
    {
      
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal RunResultMapperSecond() {
      }
      
      public override ProcessRef Invoke(NumericValue value) {
        return global::QualetoInterop.Arithmetic.ToBlockHolder(value);
      }
      
      /// <summary>
      /// Shared instance; no per-call state exists, so reuse has no effect on results.
      /// </summary>
      internal static readonly global::QualetoInterop.Arithmetic.RunResultMapperSecond Instance = new global::QualetoInterop.Arithmetic.RunResultMapperSecond();
    }
    
  }
  
}

#pragma warning restore 1591
