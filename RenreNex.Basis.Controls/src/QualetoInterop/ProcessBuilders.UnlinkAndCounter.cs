/*
 * Continuation-passing closures for the simulation's process type that build two block steps over
 * transacts: unlinking a computed number of entries from a link chain, and incrementing a transact
 * counter. Every process body here receives a process id, continuation parameters and a time
 * point. It first checks the id for a pending cancellation, clears it and calls the cancel
 * continuation. Otherwise it runs its work and passes the result to Cont, or a caught exception to
 * ECont. For unlinking, UnlinkContinuation runs an int-valued process, UnlinkClosure turns the
 * count into an UnlinkN step, and NestedProcRunner with ProcStarter and TransactResume then yields
 * the stored transact. Nested steps reuse the outer Aux, so cancellation state and the error and
 * cancel continuations are shared along the chain.
 */
using System;
using Microsoft.FSharp.Core;
namespace QualetoInterop
{
  public static partial class ProcessBuilders
  {
    internal sealed partial class EventiveRunner : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Runs the wrapped eventive computation at the given point as a single process step, then
      /// passes its result to Cont or its exception to ECont. The process id in Item1 is not read.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point> a)
      {
        global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> parameters = a.Item2;
        global::Simulation.Qualeto.Point point = a.Item3;
        // The cancellation flag is consumed here: it is deactivated before CCont is called, so it
        // is reported once, and the computation is not run at all on this path.
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          // F# represents unit as null at runtime, which is why null is passed. InvokeFast applies
          // the curried continuation to both the value and the point in one call.
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        global::Microsoft.FSharp.Core.Unit result = null;
        global::System.Exception error = null;
        try
        {
          // Only the computation is inside the try, so only its failures are routed to ECont.
          result = this.Computation.Invoke.Invoke(point);
        }
        catch (global::System.Exception ex)
        {
          // Non-Exception throws reach .NET wrapped in RuntimeWrappedException. The payload is
          // unwrapped so that ECont receives the original thrown object rather than the wrapper.
          object wrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
          error = (global::System.Exception)wrapped;
        }
        // Both continuations are called after the try block. An exception thrown further down the
        // chain therefore propagates to the caller instead of being caught and sent to this ECont
        // a second time.
        if (object.ReferenceEquals(error, null))
        {
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Cont, result, point);
        }
        else
        {
          return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.ECont, error, point);
        }
      }
    }
    /// <summary>
    /// Process body that completes immediately with a fixed transact. It is the last step of the
    /// unlink chain and hands the stored transact to whichever Cont it is run with.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactResume : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Transact delivered to Cont. It is set once by the constructor.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;
      /// <summary>
      /// Returns the payload without running any computation, unless cancellation is pending. In
      /// that case CCont is called instead and Payload is never delivered.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> a)
      {
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters = a.Item2;
        global::Simulation.Qualeto.Point point = a.Item3;
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        else
        {
          // Payload goes directly to Cont at the same point, so no simulated time passes in this
          // step.
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Cont, this.Payload, point);
        }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TransactResume(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> payload)
      {
        this.Payload = payload;
      }
    }
    /// <summary>
    /// Two-argument closure (unit, point) that serves as the Cont of an inner unit process. When
    /// the inner process finishes, it resumes the outer process and yields Payload through a
    /// TransactResume process.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProcStarter : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Transact the outer process yields once the inner unit process completes.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;
      /// <summary>
      /// Id of the outer process, captured at construction. It is reused when the outer process is
      /// resumed, not taken from the inner call.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      /// <summary>
      /// Continuation parameters of the outer process. Its Cont receives Payload, and its Aux.ECont
      /// receives any construction failure.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> ContinuationParams;
      /// <summary>
      /// The unit argument is the inner process's result and is ignored. Only the point p at which
      /// the inner process finished is used to resume.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.Unit unit, global::Simulation.Qualeto.Point p)
      {
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> process = null;
        global::System.Exception error = null;
        try
        {
          // Building the process sits inside try, so a failure in the Proc constructor is reported
          // through ECont instead of escaping.
          process = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new global::QualetoInterop.ProcessBuilders.TransactResume(this.Payload));
        }
        catch (global::System.Exception ex)
        {
          object wrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
          error = (global::System.Exception)wrapped;
        }
        if (object.ReferenceEquals(error, null))
        {
          // Runs the new process with the captured outer id and parameters. The transact therefore
          // reaches the outer Cont at point p, after the inner step.
          return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(this.ProcessId, this.ContinuationParams, p));
        }
        else
        {
          // Construction failed, so the exception goes to the outer error continuation at the
          // current point.
          return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.ContinuationParams.Aux.ECont, error, p);
        }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProcStarter(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> payload, global::Simulation.Qualeto.ProcId pid, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters)
      {
        this.Payload = payload;
        this.ProcessId = pid;
        this.ContinuationParams = parameters;
      }
    }
    /// <summary>
    /// Process body that runs Inner for its side effect and then yields Source. Example: with Inner
    /// as an unlink step, the caller's Cont receives Source only after the unlink has run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NestedProcRunner : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Transact returned after Inner completes, passed on to ProcStarter as its payload.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Source;
      /// <summary>
      /// Unit-valued process run first. Its result value is discarded by ProcStarter.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> Inner;
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> a)
      {
        // Id and point are forwarded unchanged to Inner, so both steps run under the same process
        // id.
        global::Simulation.Qualeto.ProcId pid = a.Item1;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters = a.Item2;
        global::Simulation.Qualeto.Point point = a.Item3;
        // A pending cancellation stops the sequence before Inner starts, so Inner is not run on
        // this path.
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        // ProcStarter is stored as a curried function so it can serve as the Cont of a ContParams
        // over unit.
        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> resume = new global::QualetoInterop.ProcessBuilders.ProcStarter(this.Source, pid, parameters);
        // Reuses the outer Aux, so Inner shares the outer cancellation id, error continuation and
        // cancel continuation. A failure inside Inner reaches the same ECont as a failure in the
        // outer step.
        global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> continuation = new global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>(resume, parameters.Aux);
        // Control passes to Inner. The outer Cont is reached only through ProcStarter once Inner
        // calls its Cont.
        return this.Inner.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>(pid, continuation, point));
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NestedProcRunner(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> source, global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Source = source;
        this.Inner = inner;
      }
    }
    /// <summary>
    /// Two-argument closure that receives the int produced by UnlinkContinuation's Body. It unlinks
    /// that many entries, then yields Payload to the stored outer continuation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UnlinkClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Link chain that UnlinkN operates on.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Chain;
      /// <summary>
      /// Transact handed to the outer Cont after the unlink completes.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;
      /// <summary>
      /// Block passed to UnlinkN along with the count and chain.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit> Target;
      /// <summary>
      /// Outer process id captured when Body started. It is used to run the unlink process.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      /// <summary>
      /// Outer continuation parameters. Cont receives Payload, and ECont receives construction
      /// failures.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> Params;
      /// <summary>
      /// count comes from Body's result, and p is the point at which Body finished. Example: if
      /// Body yields 3 at point p, UnlinkN is built with 3, runs at p, and then Payload is passed
      /// to Params.Cont.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(int count, global::Simulation.Qualeto.Point p)
      {
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> process = null;
        global::System.Exception error = null;
        try
        {
          // Argument order is count, target block, chain. The eventive is only built here; it runs
          // when EventiveRunner invokes it.
          global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> unlink = global::Simulation.Qualeto.Blocks.LinkChainModule.UnlinkN<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(count, this.Target, this.Chain);
          // Wraps the eventive as a unit process so it can be sequenced inside NestedProcRunner.
          global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> unlinkProcess = new global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit>(new global::QualetoInterop.ProcessBuilders.EventiveRunner(unlink));
          // Sequences the unlink before returning Payload. All three constructions share the try,
          // so a failure in any of them goes to ECont.
          process = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new global::QualetoInterop.ProcessBuilders.NestedProcRunner(this.Payload, unlinkProcess));
        }
        catch (global::System.Exception ex)
        {
          object wrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
          error = (global::System.Exception)wrapped;
        }
        if (object.ReferenceEquals(error, null))
        {
          // Runs under the captured outer id and parameters, so Payload ends up at the outer Cont.
          return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(this.ProcessId, this.Params, p));
        }
        else
        {
          // Failure while building the process chain is reported at point p through the outer
          // error continuation.
          return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.Params.Aux.ECont, error, p);
        }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal UnlinkClosure(global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> chain, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> payload, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit> target, global::Simulation.Qualeto.ProcId pid, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters)
      {
        this.Chain = chain;
        this.Payload = payload;
        this.Target = target;
        this.ProcessId = pid;
        this.Params = parameters;
      }
    }
    /// <summary>
    /// Process body that evaluates Body to get a count, then unlinks that many entries from Chain
    /// via UnlinkClosure and yields Payload. Chain, Payload and Target are only forwarded to the
    /// closure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UnlinkContinuation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Chain;
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Payload;
      public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit> Target;
      /// <summary>
      /// Int-valued process whose result is the number of entries to unlink.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<int> Body;
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> a)
      {
        // The incoming id and parameters are captured in UnlinkClosure, so the transact returns to
        // this caller after Body and the unlink have finished.
        global::Simulation.Qualeto.ProcId pid = a.Item1;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> parameters = a.Item2;
        global::Simulation.Qualeto.Point point = a.Item3;
        // Cancellation is checked before Body runs. If it is set, neither Body nor the unlink
        // happens.
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        // The closure captures the current pid and parameters along with this instance's fields. A
        // new closure is created on every invocation.
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> resume = new global::QualetoInterop.ProcessBuilders.UnlinkClosure(this.Chain, this.Payload, this.Target, pid, parameters);
        // Same Aux as the caller, so Body shares the cancellation state and the error
        // continuation.
        global::Simulation.Qualeto.ContParams<int> continuation = new global::Simulation.Qualeto.ContParams<int>(resume, parameters.Aux);
        // Control passes to Body. The rest of the chain starts only when Body calls its Cont with
        // the count.
        return this.Body.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<int>, global::Simulation.Qualeto.Point>(pid, continuation, point));
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal UnlinkContinuation(global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> chain, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> payload, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit> target, global::Simulation.Qualeto.Proc<int> body)
      {
        this.Chain = chain;
        this.Payload = payload;
        this.Target = target;
        this.Body = body;
      }
    }
    /// <summary>
    /// Block body that receives the transact as the first element of a four-tuple. After the
    /// cancellation check, it runs the process returned by IncrementCounter for that transact.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CountTransactProc<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Counter passed to IncrementCounter for every transact that enters the block.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.TransactCounter Counter;
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point> a)
      {
        global::Simulation.Qualeto.Blocks.Transact<T0> transact = a.Item1;
        global::Simulation.Qualeto.ProcId pid = a.Item2;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> parameters = a.Item3;
        global::Simulation.Qualeto.Point point = a.Item4;
        // A pending cancellation skips IncrementCounter entirely for this transact.
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        // A fresh process is built for each incoming transact from the shared Counter.
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>> process = global::QualetoInterop.ProcessBuilders.IncrementCounter<T0>(this.Counter, transact);
        // The incoming parameters are passed on unchanged, so whatever that process yields goes
        // directly to this block's Cont.
        return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>(pid, parameters, point));
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CountTransactProc(global::Simulation.Qualeto.Blocks.TransactCounter counter)
      {
        this.Counter = counter;
      }
    }
    /// <summary>
    /// Function from a counter to a block whose body is a CountTransactProc bound to that counter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CounterBlockFactory<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.TransactCounter, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Blocks.Transact<T0>>>
    {
      /// <summary>
      /// Shared instance for each closed type T0. The class has no fields, so a single instance can
      /// serve every call.
      /// </summary>
      internal static readonly global::QualetoInterop.ProcessBuilders.CounterBlockFactory<T0> Instance = new global::QualetoInterop.ProcessBuilders.CounterBlockFactory<T0>();
      public override global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Blocks.Transact<T0>> Invoke(global::Simulation.Qualeto.Blocks.TransactCounter counter)
      {
        // Each call creates a new block and body. Blocks built from the same counter share that
        // counter object.
        return new global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Blocks.Transact<T0>>(new global::QualetoInterop.ProcessBuilders.CountTransactProc<T0>(counter));
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CounterBlockFactory()
      { }
    }
    /// <summary>
    /// Process body that increments Counter via IncCount and then runs a TransactProcessRunner with
    /// Payload and the increment process.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IncrementCounterProc<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Counter passed to IncCount when the process runs, not when it is constructed.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.TransactCounter Counter;
      /// <summary>
      /// Transact given to TransactProcessRunner together with the increment process.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<T0> Payload;
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point> a)
      {
        global::Simulation.Qualeto.ProcId pid = a.Item1;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> parameters = a.Item2;
        global::Simulation.Qualeto.Point point = a.Item3;
        // Cancellation is checked before IncCount is built, so a cancelled process does not touch
        // the counter.
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>> process = null;
        global::System.Exception error = null;
        try
        {
          // Only builds the increment as an eventive. It executes when EventiveUnitRunner2 invokes
          // it.
          global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> increment = global::Simulation.Qualeto.Blocks.TransactCounterModule.IncCount(this.Counter);
          global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> incrementProcess = new global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit>(new global::QualetoInterop.ProcessBuilders.EventiveUnitRunner2(increment));
          // All three constructions share the try, so a failure in any of them is sent to ECont
          // instead of escaping.
          process = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>>(new global::QualetoInterop.ProcessBuilders.TransactProcessRunner<T0>(this.Payload, incrementProcess));
        }
        catch (global::System.Exception ex)
        {
          object wrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
          error = (global::System.Exception)wrapped;
        }
        if (object.ReferenceEquals(error, null))
        {
          // Runs with the incoming id and parameters, so the runner's result goes to this
          // process's Cont.
          return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>(pid, parameters, point));
        }
        else
        {
          // Construction failure is reported through the caller's error continuation at the
          // current point.
          return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.ECont, error, point);
        }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IncrementCounterProc(global::Simulation.Qualeto.Blocks.TransactCounter counter, global::Simulation.Qualeto.Blocks.Transact<T0> payload)
      {
        this.Counter = counter;
        this.Payload = payload;
      }
    }
    /// <summary>
    /// Runs a unit eventive computation as a process step, with the same cancellation, unwrap and
    /// routing steps as EventiveRunner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveUnitRunner2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Eventive run at the point given to Invoke. Its unit result is forwarded to Cont.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> Computation;
      /// <summary>
      /// The id in Item1 is not read. Only the continuation parameters and the point are used.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point> a)
      {
        global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> parameters = a.Item2;
        global::Simulation.Qualeto.Point point = a.Item3;
        // Cancellation is consumed before the computation, so the computation is skipped and CCont
        // runs instead.
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        global::Microsoft.FSharp.Core.Unit result = null;
        global::System.Exception error = null;
        try
        {
          // Only the computation is guarded. The continuations are called outside the try.
          result = this.Computation.Invoke.Invoke(point);
        }
        catch (global::System.Exception ex)
        {
          // Unwraps non-Exception throws so that ECont receives the original thrown object.
          object wrapped = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
          error = (global::System.Exception)wrapped;
        }
        // Because the continuations are called after the try, exceptions from later steps
        // propagate to the caller instead of being re-routed to this ECont.
        if (object.ReferenceEquals(error, null))
        {
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Cont, result, point);
        }
        else
        {
          return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.ECont, error, point);
        }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EventiveUnitRunner2(global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> computation)
      {
        this.Computation = computation;
      }
    }
    /// <summary>
    /// Generic process body that completes immediately with a fixed transact, unless cancellation
    /// is pending.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TransactPassThrough<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Transact delivered unchanged to Cont, set once by the constructor.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<T0> Payload;
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point> a)
      {
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> parameters = a.Item2;
        global::Simulation.Qualeto.Point point = a.Item3;
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
        }
        else
        {
          // Payload is passed to Cont at the same point, so the step takes no simulated time.
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(parameters.Cont, this.Payload, point);
        }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TransactPassThrough(global::Simulation.Qualeto.Blocks.Transact<T0> payload)
      {
        this.Payload = payload;
      }
    }
    [global::System.Serializable]
    internal sealed partial class TransactContinuation2<T0> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Transact held by this closure.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<T0> Payload;
      /// <summary>
      /// Process id stored alongside Payload.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;
      /// <summary>
      /// Continuation parameters stored alongside Payload and ProcessId, of the same transact type
      /// T0.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> Parameters;
    }
  }
}
