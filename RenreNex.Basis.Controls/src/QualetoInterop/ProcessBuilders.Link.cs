/*
 * Closures that build and run simulation processes for matching and linking transacts. Most are
 * processes that take a process id, continuation parameters and a point. They first consume a
 * pending cancellation through CCont; otherwise they build a process, run it with the same
 * arguments and send build exceptions to ECont. For linking, LinkTransactProcClosure wraps
 * RunSimulationClosure in ProcLinkClosure. The model's ProcessRef reaches ContinuationClosure,
 * which builds an unlink action and runs it through EventiveUnitClosure inside
 * TransactProcClosure; TransactPointClosure then resumes the caller with the original transact.
 * New continuation parameters reuse the outer Aux, so cancellation state, id and error handling
 * are shared along the chain.
 */
#nullable enable

namespace QualetoInterop {
  using System;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.CompilerServices;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;

  public static partial class ProcessBuilders {
    internal sealed partial class MatchChainProcClosure {
      /// <summary>
      /// Runs the match step as a process. Otherwise MatchTransact builds a unit process from the
      /// Input transact's id and Chain. ProcStartContinuation turns that into a process yielding a
      /// transact, which is run with the same id, continuation parameters and point.
      /// </summary>
      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId p = args.Item1;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>> resumptionAux = args.Item2;
        global::Simulation.Qualeto.Point p2 = args.Item3;
        // The flag is cleared before CCont is called, so the next check on the same Id does not
        // fire again for this one cancellation; matching is skipped entirely on this path.
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          // F# represents unit as null, so null is the unit argument to the curried cancellation
          // continuation, followed by the current point.
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p2);
        }
        // Both start as null. r stays null only when the build throws, and then p3 is set, so the
        // null process is never invoked.
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>> r, r2 = default(global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>);
        r = r2;
        global::System.Exception p3 = default(global::System.Exception);
        // Only construction of the process is guarded. An exception thrown later, while the built
        // process runs at the return below, is outside this try and is not routed to ECont from
        // here.
        try {
          global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit> arg_86_0 = global::Simulation.Qualeto.Blocks.MatchChainModule.MatchTransact(Input.TransactId, Chain);
          object obj = new ProcStartContinuation(Input, arg_86_0);
          r = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>)obj);
        }
        catch (global::System.Exception ex) {
          // A RuntimeWrappedException is unwrapped so that ECont receives its inner
          // WrappedException, cast back to Exception, rather than the wrapper.
          object obj2 = (ex is RuntimeWrappedException) ? ((RuntimeWrappedException)(object)ex).WrappedException : ex;
          p3 = (global::System.Exception)obj2;
        }
        r2 = r;
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>> obj3;
        // p3 is non-null only when the catch ran, so this chooses between running the built
        // process and reporting the build failure.
        if (p3 == null)
        {
          obj3 = r2;
          return obj3.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Point>(p, resumptionAux, p2));
        }
        // Build failures go to the error continuation at the same point; the normal continuation
        // Cont is not called on this path.
        return FSharpFunc<System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.ECont, p3, p2);
      }
    }

    /// <summary>
    /// Block body for matching: given a transact y and the process arguments, it builds a process
    /// with MatchTransactProc over the captured Chain and y, then runs it with the same id,
    /// continuation parameters and point.
    /// </summary>
    [Serializable]
    internal sealed class TransactMatchClosure : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Match chain fixed at construction and used for every transact this closure receives.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.MatchChain Chain;

      [DebuggerNonUserCode]
      internal TransactMatchClosure(global::Simulation.Qualeto.Blocks.MatchChain chain) {
        Chain = chain;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>> y = args.Item1;
        global::Simulation.Qualeto.ProcId p = args.Item2;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>> resumptionAux = args.Item3;
        global::Simulation.Qualeto.Point p2 = args.Item4;
        // Same cancellation handling as the other processes: clear the flag once, then resume
        // through CCont without building a match process.
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p2);
        }
        // A new process is built for each transact, since the process depends on y.
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>> arg_74_0 = ProcessBuilders.MatchTransactProc(Chain, y);
        return arg_74_0.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Point>(p, resumptionAux, p2));
      }
    }

    /// <summary>
    /// Block body for linking. For each incoming Transact&lt;T0&gt; it builds LinkTransactProc from
    /// the captured Model and Links and runs it with the caller's arguments. The block's output
    /// type equals its input type, so the transact passes through the link step.
    /// </summary>
    [Serializable]
    internal sealed class LinkTransactClosure<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> Model;

      /// <summary>
      /// The chain's transacts carry a map from string to object whatever T0 is, so the chain's
      /// element type does not follow the block's type parameter.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> Links;

      [DebuggerNonUserCode]
      internal LinkTransactClosure(global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> model, global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> links) {
        Model = model;
        Links = links;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.Blocks.Transact<T0> y = args.Item1;
        global::Simulation.Qualeto.ProcId p = args.Item2;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> resumptionAux = args.Item3;
        global::Simulation.Qualeto.Point p2 = args.Item4;
        // A pending cancellation skips building the link process and resumes through CCont after
        // clearing the flag.
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p2);
        }
        // The id, continuation parameters and point go on unchanged, so the built process resumes
        // the caller's own continuations.
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>> arg_74_0 = ProcessBuilders.LinkTransactProc<T0>(Model, Links, y);
        return arg_74_0.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>(p, resumptionAux, p2));
      }
    }

    /// <summary>
    /// Curried builder. Model is fixed at construction, and each Invoke with a link chain returns a
    /// Block whose function is a LinkTransactClosure over Model and that chain.
    /// </summary>
    [Serializable]
    internal sealed class LinkBlockFactory<T0> : FSharpFunc<global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>>, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Blocks.Transact<T0>>> {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> Model;

      [DebuggerNonUserCode]
      internal LinkBlockFactory(global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> model) {
        Model = model;
      }

      /// <summary>
      /// Nothing is cached. Two calls with the same chain give two distinct Block instances that
      /// share the same Model.
      /// </summary>
      public override global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Blocks.Transact<T0>> Invoke(global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> links) {
        // The cast only restates the closure's FSharpFunc base type, which is the function type
        // the Block constructor takes.
        return new global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Blocks.Transact<T0>>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>)new LinkTransactClosure<T0>(Model, links));
      }
    }

    /// <summary>
    /// Process that links one transact. It runs Model through RunSimulationClosure to obtain a
    /// ProcessRef. ProcLinkClosure then carries that ProcessRef to the unlink step and resumes the
    /// caller with Input.
    /// </summary>
    [Serializable]
    internal sealed class LinkTransactProcClosure<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> Model;

      public global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> Links;

      /// <summary>
      /// Transact handed to the caller's continuation once the model has run and the unlink step
      /// has finished.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<T0> Input;

      [DebuggerNonUserCode]
      internal LinkTransactProcClosure(global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> model, global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> links, global::Simulation.Qualeto.Blocks.Transact<T0> input) {
        Model = model;
        Links = links;
        Input = input;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId p = args.Item1;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> resumptionAux = args.Item2;
        global::Simulation.Qualeto.Point p2 = args.Item3;
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p2);
        }
        // Both start as null. r stays null only when the build throws, and then p3 is set, so r is
        // not invoked.
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>> r, r2 = default(global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>>);
        r = r2;
        global::System.Exception p3 = default(global::System.Exception);
        try {
          // Wrapping the model in a process defers running it until ProcLinkClosure invokes it.
          // The model therefore runs at the point where this process runs, not when it is built.
          global::Simulation.Qualeto.Proc<global::QualetoInterop.ProcessRef> arg_86_0 = new global::Simulation.Qualeto.Proc<global::QualetoInterop.ProcessRef>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>)new RunSimulationClosure(Model));
          r = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>)new ProcLinkClosure<T0>(Links, Input, arg_86_0));
        }
        catch (global::System.Exception ex) {
          // A wrapped non-Exception throw is unwrapped so that ECont sees the inner object as an
          // Exception.
          object obj = (ex is RuntimeWrappedException) ? ((RuntimeWrappedException)(object)ex).WrappedException : ex;
          p3 = (global::System.Exception)obj;
        }
        r2 = r;
        global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>> obj2;
        if (p3 == null)
        {
          obj2 = r2;
          return obj2.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>(p, resumptionAux, p2));
        }
        // Only build failures reach ECont here. Exceptions from evaluating the model are caught by
        // RunSimulationClosure and reach the same ECont, because the Aux is shared.
        return FSharpFunc<System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.ECont, p3, p2);
      }
    }

    /// <summary>
    /// Process that evaluates Model against the Run of the current point and passes the resulting
    /// ProcessRef straight to Cont at that same point, without suspending. The process id argument
    /// is not read.
    /// </summary>
    [Serializable]
    internal sealed class RunSimulationClosure : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> Model;

      [DebuggerNonUserCode]
      internal RunSimulationClosure(global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> model) {
        Model = model;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef> resumptionAux = args.Item2;
        global::Simulation.Qualeto.Point p = args.Item3;
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p);
        }
        // The run is taken from the point, so the model is evaluated against the run that is
        // executing this process.
        global::Simulation.Qualeto.Run run = p.Run;
        // Starts as null and is passed to Cont only when Model returned without throwing.
        global::QualetoInterop.ProcessRef? processRef = null;
        global::System.Exception p2 = default(global::System.Exception), ex;
        try {
          // Unlike the build-only try blocks elsewhere, this one guards the actual evaluation, so
          // a model failure becomes an ECont call instead of an escaping exception.
          processRef = Model.Invoke.Invoke(run);
        }
        catch (global::System.Exception ex2) {
          object obj = (ex2 is RuntimeWrappedException) ? ((RuntimeWrappedException)(object)ex2).WrappedException : ex2;
          ex = (global::System.Exception)obj;
          p2 = ex;
        }
        // p2 is set only in the catch, so ex is null exactly when the model call succeeded.
        ex = p2;
        if (ex == null) {
          // On success, the ProcessRef and the unchanged point go to the normal continuation.
          return FSharpFunc<global::QualetoInterop.ProcessRef, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Cont, processRef, p);
        }

        // On failure, the unwrapped exception goes to the error continuation at the same point,
        // and Cont is not called.
        return FSharpFunc<System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.ECont, ex, p);
      }
    }

    /// <summary>
    /// Two-argument continuation that receives the ProcessRef produced by the model. It captures
    /// the outer process id and continuation parameters so that the process it builds can resume
    /// the original caller.
    /// </summary>
    [Serializable]
    internal sealed class ContinuationClosure<T0> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::QualetoInterop.ProcessRef, global::Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
      public global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> Links;

      public global::Simulation.Qualeto.Blocks.Transact<T0> Input;

      /// <summary>
      /// Id of the process that started the link, reused when the built transact process runs.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;

      /// <summary>
      /// Continuations of the outer process. Its Cont finally receives Input, and its Aux.ECont
      /// receives failures to build the unlink process.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> ContinuationParams;

      [DebuggerNonUserCode]
      internal ContinuationClosure(global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> links, global::Simulation.Qualeto.Blocks.Transact<T0> input, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> continuationParams) {
        Links = links;
        Input = input;
        ProcessId = processId;
        ContinuationParams = continuationParams;
      }


        /// <summary>
        /// The transacts of the chain are unlinked into the block of the process reference; then the
        /// outer process goes on with Input.
        /// </summary>
        public override Microsoft.FSharp.Core.Unit Invoke(global::QualetoInterop.ProcessRef model, global::Simulation.Qualeto.Point p) {
          // r is read only while p3 stays null, so its null start value is never invoked.
          global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>> r = null;
          global::System.Exception p3 = null;
          try {
            // The unlink action is only built here. It runs later, when EventiveUnitClosure
            // invokes it at the point, so its own exceptions go through that closure's catch.
            global::Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> unlink = global::Simulation.Qualeto.Blocks.LinkChainModule.Unlink(global::QualetoInterop.ArrayOps.GetScalar(model.Value), Links);
            // The unlink process runs first, and TransactProcClosure then discards its unit result
            // and resumes with Input. TransactProcClosure's Invoke does the cancellation check for
            // this step when r runs.
            r = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<T0>>(new TransactProcClosure<T0>(Input, new global::Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit>(new EventiveUnitClosure(unlink))));
          }
          catch (global::System.Exception ex) {
            p3 = (ex is RuntimeWrappedException) ? (global::System.Exception)((RuntimeWrappedException)(object)ex).WrappedException : ex;
          }
          if (p3 == null) {
            // The stored id and parameters are used with the point at which the model's result
            // arrived.
            return r.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>(ProcessId, ContinuationParams, p));
          }
          // A failure to build the unlink process goes to the outer process's error continuation
          // at this point.
          return FSharpFunc<System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(ContinuationParams.Aux.ECont, p3, p);
        }
    }

    /// <summary>
    /// Process that runs the captured ProcessRef process and continues with ContinuationClosure.
    /// That continuation unlinks and then yields Input to the original caller.
    /// </summary>
    [Serializable]
    internal sealed class ProcLinkClosure<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      public global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> Links;

      public global::Simulation.Qualeto.Blocks.Transact<T0> Input;

      /// <summary>
      /// Process producing a ProcessRef. In LinkTransactProcClosure it wraps RunSimulationClosure
      /// over the model.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<global::QualetoInterop.ProcessRef> Process;

      [DebuggerNonUserCode]
      internal ProcLinkClosure(global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> links, global::Simulation.Qualeto.Blocks.Transact<T0> input, global::Simulation.Qualeto.Proc<global::QualetoInterop.ProcessRef> process) {
        Links = links;
        Input = input;
        Process = process;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId p = args.Item1;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> resumptionAux = args.Item2;
        global::Simulation.Qualeto.Point p2 = args.Item3;
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p2);
        }
        // The continuation is created here, at run time, because the id and continuation
        // parameters it captures are only known when this process is invoked.
        global::Microsoft.FSharp.Core.FSharpFunc<global::QualetoInterop.ProcessRef, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> cont = new ContinuationClosure<T0>(Links, Input, p, resumptionAux);
        // Keeping resumptionAux.Aux means the inner process shares the outer id, cancellation
        // state, and error and cancellation continuations. Only Cont is replaced, so the
        // ProcessRef goes to ContinuationClosure rather than to the caller.
        global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef> resumptionAux2 = new global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>(cont, resumptionAux.Aux);
        global::Simulation.Qualeto.Proc<global::QualetoInterop.ProcessRef> arg_97_0 = Process;
        // The same id and point are used, so the model runs within the calling process at the
        // current point.
        return arg_97_0.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>, global::Simulation.Qualeto.Point>(p, resumptionAux2, p2));
      }
    }

    /// <summary>
    /// Adapts an Eventive&lt;Unit&gt; into a Proc&lt;Unit&gt;. The action runs immediately at the
    /// current point, and its unit result goes to Cont at that same point.
    /// </summary>
    [Serializable]
    internal sealed class EventiveUnitClosure : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> Action;

      [DebuggerNonUserCode]
      internal EventiveUnitClosure(global::Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> action) {
        Action = action;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> resumptionAux = args.Item2;
        global::Simulation.Qualeto.Point p = args.Item3;
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p);
        }
        // Unit is null in F#, so this start value matches the value a successful action returns.
        Microsoft.FSharp.Core.Unit unit = null;
        global::System.Exception p2 = default(global::System.Exception), ex;
        try {
          // Exceptions thrown by the action itself are caught here, so a failing unlink reaches
          // ECont rather than escaping.
          unit = Action.Invoke.Invoke(p);
        }
        catch (global::System.Exception ex2) {
          object obj = (ex2 is RuntimeWrappedException) ? ((RuntimeWrappedException)(object)ex2).WrappedException : ex2;
          ex = (global::System.Exception)obj;
          p2 = ex;
        }
        ex = p2;
        if (ex == null) {
          // On success, the action's unit result and the unchanged point go to the normal
          // continuation.
          return FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Cont, unit, p);
        }
        // On failure, the unwrapped exception goes to the shared error continuation at the same
        // point.
        return FSharpFunc<System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.ECont, ex, p);
      }
    }

    /// <summary>
    /// Process that does no work. After the cancellation check it hands the captured Input straight
    /// to Cont at the same point.
    /// </summary>
    [Serializable]
    internal sealed class TransactContinuationClosure<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      public global::Simulation.Qualeto.Blocks.Transact<T0> Input;

      [DebuggerNonUserCode]
      internal TransactContinuationClosure(global::Simulation.Qualeto.Blocks.Transact<T0> input) {
        Input = input;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> resumptionAux = args.Item2;
        global::Simulation.Qualeto.Point p = args.Item3;
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p);
        }
        // The process id is not read; only the transact and the point are passed on.
        return FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Cont, Input, p);
      }
    }

    /// <summary>
    /// Unit continuation that ignores the unit it receives and resumes ContinuationParams.Cont with
    /// Input at the given point. This turns a finished unit process into one that yields the
    /// transact.
    /// </summary>
    [Serializable]
    internal sealed class TransactPointClosure<T0> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
      public global::Simulation.Qualeto.Blocks.Transact<T0> Input;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcessId;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> ContinuationParams;

      [DebuggerNonUserCode]
      internal TransactPointClosure(global::Simulation.Qualeto.Blocks.Transact<T0> input, global::Simulation.Qualeto.ProcId processId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> continuationParams) {
        Input = input;
        ProcessId = processId;
        ContinuationParams = continuationParams;
      }

        public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit, global::Simulation.Qualeto.Point p) {
          // The received unit is dropped, and the point is whatever point the unit process
          // finished at.
          return FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<T0>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(ContinuationParams.Cont, Input, p);
        }
    }

    /// <summary>
    /// Process that runs UnitProcess and then yields Input. For example, when UnitProcess wraps an
    /// unlink action, the caller's Cont receives the same transact once unlinking has finished.
    /// </summary>
    [Serializable]
    internal sealed class TransactProcClosure<T0> : FSharpFunc<Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      public global::Simulation.Qualeto.Blocks.Transact<T0> Input;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> UnitProcess;

      [DebuggerNonUserCode]
      internal TransactProcClosure(global::Simulation.Qualeto.Blocks.Transact<T0> input, global::Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> unitProcess) {
        Input = input;
        UnitProcess = unitProcess;
      }

      public override Microsoft.FSharp.Core.Unit Invoke(Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>>, global::Simulation.Qualeto.Point> args) {
        global::Simulation.Qualeto.ProcId p = args.Item1;
        global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<T0>> resumptionAux = args.Item2;
        global::Simulation.Qualeto.Point p2 = args.Item3;
        if (resumptionAux.Aux.Id.CancellationActivated) {
          resumptionAux.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(resumptionAux.Aux.CCont, null, p2);
        }
        // Built on each invocation so that it captures this call's id and continuation parameters.
        global::Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> cont = new TransactPointClosure<T0>(Input, p, resumptionAux);
        // The caller's Aux is kept, so cancellation and errors inside UnitProcess reach the outer
        // process's continuations; only Cont is swapped.
        global::Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> resumptionAux2 = new global::Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>(cont, resumptionAux.Aux);
        global::Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> arg_97_0 = UnitProcess;
        // UnitProcess runs first, and Input reaches the caller only after it calls its
        // continuation.
        return arg_97_0.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>(p, resumptionAux2, p2));
      }
    }

    [Serializable]
    internal sealed partial class TransactFilterClosure : FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// Simulation that yields a ProcessRef when evaluated against a run, captured at
      /// construction.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> Model;

      /// <summary>
      /// The filter takes a pair of map-payload transacts and returns an Eventive&lt;bool&gt;, so
      /// its answer is only computed when that action runs at a point, not when the filter is
      /// called.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Eventive<bool>> Filter;

      /// <summary>
      /// Link chain over map-payload transacts, captured at construction together with the model
      /// and the filter.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> LinkChain;

      [DebuggerNonUserCode]
      internal TransactFilterClosure(global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> model, global::Microsoft.FSharp.Core.FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object?>>>, global::Simulation.Qualeto.Eventive<bool>> filter, global::Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object?>> linkChain) {
        Model = model;
        Filter = filter;
        LinkChain = linkChain;
      }
    }
  }
}
