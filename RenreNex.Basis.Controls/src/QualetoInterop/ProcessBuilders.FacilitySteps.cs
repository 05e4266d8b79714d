/*
 * Builds continuation-passing process steps that move a transaction through a facility. Each step
 * checks cancellation, runs a sub-process whose continuation is the next step, and carries the
 * same process id and outer continuation aux along. The facility chain runs in this order:
 * FacilityAcquireBlockStep runs a boolean process, FacilityBlockRunStep runs the block on the
 * transaction, FacilityAcquireStep runs that block process, and FacilityPreemptStep builds the
 * preemption process with FacilityExtraModule.PreemptMap and resumes with the transaction. Smaller
 * steps hand back a stored transaction, run an eventive action, or run a unit process and then
 * return the transaction.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop;

public static partial class ProcessBuilders
{
	internal sealed partial class CancellableProcessStart : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
	{
		/// <summary>
		/// Runs UnitProcess, then continues through ProcContinuation with TransactProcess, so the
		/// outer continuation gets a transaction only after the unit work has finished.
		/// </summary>
		public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
		{
			ProcId pid = args.Item1;
			ContParams<Transact<FSharpMap<string, object>>> cont = args.Item2;
			Point point = args.Item3;
			// A pending cancellation is consumed here: the flag is cleared and the cancel
			// continuation is called instead of starting any work.
			if (cont.Aux.Id.CancellationActivated)
			{
				cont.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
			}
			// The new continuation shares cont.Aux, so cancel and error continuations stay the
			// same across the chain and only the success path changes.
			FSharpFunc<Unit, FSharpFunc<Point, Unit>> next = new ProcContinuation(TransactProcess, pid, cont);
			ContParams<Unit> nextCont = new ContParams<Unit>(next, cont.Aux);
			return UnitProcess.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(pid, nextCont, point));
		}
	}

	/// <summary>
	/// Final step of the facility chain, called with the boolean result of the block process.
	/// </summary>
	[Serializable]
	internal sealed class FacilityPreemptStep : OptimizedClosures.FSharpFunc<bool, Point, Unit>
	{
		public Facility<FSharpMap<string, object>> Facility;

		public Transact<FSharpMap<string, object>> Transaction;

		/// <summary>
		/// Preempt flag captured from the first boolean process and passed unchanged to PreemptMap.
		/// </summary>
		public bool Preempt;

		/// <summary>
		/// Process id and outer continuation captured by FacilityAcquireStep, so the built process
		/// resumes in the same process with the same continuation.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProcId ProcessId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ContParams<Transact<FSharpMap<string, object>>> Continuation;

		[DebuggerNonUserCode]
		internal FacilityPreemptStep(Facility<FSharpMap<string, object>> facility, Transact<FSharpMap<string, object>> transaction, bool preempt, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuation)
			: base()
		{
			Facility = facility;
			Transaction = transaction;
			Preempt = preempt;
			ProcessId = processId;
			Continuation = continuation;
		}

		/// <summary>
		/// Builds a process that runs the preemption work from PreemptMap and then hands back
		/// Transaction, then starts it with the captured id and continuation.
		/// </summary>
		public override Unit Invoke(bool blockResult, Point point)
		{
			Proc<Transact<FSharpMap<string, object>>> item = null;
			Exception failure = default(Exception);
			Exception error;
			try
			{
				// The preemption process depends on both the stored Preempt flag and blockResult,
				// which is why this step runs only after the block process has produced its value.
				Proc<Unit> preemption = FacilityExtraModule.PreemptMap(Transaction, Preempt, blockResult, Facility);
				Proc<Transact<FSharpMap<string, object>>> resume = new Proc<Transact<FSharpMap<string, object>>>(new TransactStartContinuation(Transaction));
				// Building the process can throw, for example inside PreemptMap, so it happens
				// inside the try while running it does not.
				item = new Proc<Transact<FSharpMap<string, object>>>(new CancellableProcessStart(preemption, resume));
			}
			catch (Exception thrown)
			{
				// A RuntimeWrappedException is unwrapped so its wrapped object, not the wrapper,
				// goes to the error continuation.
				object unwrapped = ((thrown is RuntimeWrappedException) ? ((RuntimeWrappedException)(thrown)).WrappedException : thrown);
				error = (Exception)unwrapped;
				failure = error;
			}
			// The invocation sits after the try, so a failure inside the downstream process is not
			// caught here and sent to ECont a second time.
			error = failure;
			if (error == null)
			{
				return item.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(ProcessId, Continuation, point));
			}
			// A construction failure skips the step and reports to the error continuation at the
			// current point.
			return FSharpFunc<Exception, Point>.InvokeFast<Unit>(Continuation.Aux.ECont, error, point);
		}
	}

	/// <summary>
	/// Process step that runs the block process and passes its boolean result to
	/// FacilityPreemptStep.
	/// </summary>
	[Serializable]
	internal sealed class FacilityAcquireStep : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
	{
		public Facility<FSharpMap<string, object>> Facility;

		public Transact<FSharpMap<string, object>> Transaction;

		/// <summary>
		/// Boolean produced by the first process of the chain
		/// (FacilityAcquireBlockStep.BoolProcess), kept for PreemptMap.
		/// </summary>
		public bool PreemptFlag;

		/// <summary>
		/// The process made by BlockModule.Run for this transaction, not the first boolean process.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Proc<bool> BoolProcess;

		[DebuggerNonUserCode]
		internal FacilityAcquireStep(Facility<FSharpMap<string, object>> facility, Transact<FSharpMap<string, object>> transaction, bool preemptFlag, Proc<bool> boolProcess)
			: base()
		{
			Facility = facility;
			Transaction = transaction;
			PreemptFlag = preemptFlag;
			BoolProcess = boolProcess;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
		{
			ProcId pid = args.Item1;
			ContParams<Transact<FSharpMap<string, object>>> cont = args.Item2;
			Point point = args.Item3;
			if (cont.Aux.Id.CancellationActivated)
			{
				cont.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
			}
			// The continuation captures pid and cont, so FacilityPreemptStep can later resume the
			// outer continuation directly.
			FSharpFunc<bool, FSharpFunc<Point, Unit>> next = new FacilityPreemptStep(Facility, Transaction, PreemptFlag, pid, cont);
			ContParams<bool> nextCont = new ContParams<bool>(next, cont.Aux);
			return BoolProcess.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(pid, nextCont, point));
		}
	}

	/// <summary>
	/// Second step of the facility chain. It receives the first boolean result, turns RunBlock into
	/// a process for the transaction, and wraps it in a FacilityAcquireStep.
	/// </summary>
	[Serializable]
	internal sealed class FacilityBlockRunStep : OptimizedClosures.FSharpFunc<bool, Point, Unit>
	{
		public Facility<FSharpMap<string, object>> Facility;

		public Block<Transact<FSharpMap<string, object>>, bool> RunBlock;

		public Transact<FSharpMap<string, object>> Transaction;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProcId ProcessId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ContParams<Transact<FSharpMap<string, object>>> Continuation;

		[DebuggerNonUserCode]
		internal FacilityBlockRunStep(Facility<FSharpMap<string, object>> facility, Block<Transact<FSharpMap<string, object>>, bool> runBlock, Transact<FSharpMap<string, object>> transaction, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuation)
			: base()
		{
			Facility = facility;
			RunBlock = runBlock;
			Transaction = transaction;
			ProcessId = processId;
			Continuation = continuation;
		}

		/// <summary>
		/// The incoming bool is stored as the preempt flag. It does not affect which block runs
		/// here.
		/// </summary>
		public override Unit Invoke(bool preemptFlag, Point point)
		{
			Proc<Transact<FSharpMap<string, object>>> item = null;
			Exception failure = default(Exception);
			Exception error;
			try
			{
				// BlockModule.Run may throw while the process is being built, and that error is
				// routed to ECont below.
				Proc<bool> blockProcess = BlockModule.Run<Transact<FSharpMap<string, object>>, bool>(Transaction, RunBlock);
				item = new Proc<Transact<FSharpMap<string, object>>>(new FacilityAcquireStep(Facility, Transaction, preemptFlag, blockProcess));
			}
			catch (Exception thrown)
			{
				object unwrapped = ((thrown is RuntimeWrappedException) ? ((RuntimeWrappedException)(thrown)).WrappedException : thrown);
				error = (Exception)unwrapped;
				failure = error;
			}
			error = failure;
			if (error == null)
			{
				// Runs the new step with the captured process id and continuation, so its result
				// reaches the same outer continuation.
				return item.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(ProcessId, Continuation, point));
			}
			return FSharpFunc<Exception, Point>.InvokeFast<Unit>(Continuation.Aux.ECont, error, point);
		}
	}

	/// <summary>
	/// Entry of the facility chain. It runs BoolProcess and passes its result to
	/// FacilityBlockRunStep together with the facility, block and transaction.
	/// </summary>
	[Serializable]
	internal sealed class FacilityAcquireBlockStep : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
	{
		public Facility<FSharpMap<string, object>> Facility;

		public Block<Transact<FSharpMap<string, object>>, bool> RunBlock;

		public Transact<FSharpMap<string, object>> Transaction;

		/// <summary>
		/// First process of the chain. Its boolean result becomes the preempt flag used later by
		/// PreemptMap.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Proc<bool> BoolProcess;

		[DebuggerNonUserCode]
		internal FacilityAcquireBlockStep(Facility<FSharpMap<string, object>> facility, Block<Transact<FSharpMap<string, object>>, bool> runBlock, Transact<FSharpMap<string, object>> transaction, Proc<bool> boolProcess)
			: base()
		{
			Facility = facility;
			RunBlock = runBlock;
			Transaction = transaction;
			BoolProcess = boolProcess;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
		{
			ProcId pid = args.Item1;
			ContParams<Transact<FSharpMap<string, object>>> cont = args.Item2;
			Point point = args.Item3;
			if (cont.Aux.Id.CancellationActivated)
			{
				cont.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
			}
			// pid and cont are captured into the next step because the later steps have no other
			// way back to the outer continuation.
			FSharpFunc<bool, FSharpFunc<Point, Unit>> next = new FacilityBlockRunStep(Facility, RunBlock, Transaction, pid, cont);
			ContParams<bool> nextCont = new ContParams<bool>(next, cont.Aux);
			return BoolProcess.Invoke.Invoke(new Tuple<ProcId, ContParams<bool>, Point>(pid, nextCont, point));
		}
	}

	/// <summary>
	/// Process that ignores its process id and returns Transaction to the success continuation
	/// unless cancellation is pending.
	/// </summary>
	[Serializable]
	internal sealed class TransactContinuation8 : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
	{
		public Transact<FSharpMap<string, object>> Transaction;

		[DebuggerNonUserCode]
		internal TransactContinuation8(Transact<FSharpMap<string, object>> transaction)
			: base()
		{
			Transaction = transaction;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
		{
			ContParams<Transact<FSharpMap<string, object>>> cont = args.Item2;
			Point point = args.Item3;
			if (cont.Aux.Id.CancellationActivated)
			{
				cont.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
			}
			// The value passed on is the captured transaction, not anything from the args.
			return FSharpFunc<Transact<FSharpMap<string, object>>, Point>.InvokeFast<Unit>(cont.Cont, Transaction, point);
		}
	}

	/// <summary>
	/// Process step that runs an eventive action at the current point and continues with its unit
	/// result.
	/// </summary>
	[Serializable]
	internal sealed class EventProcessStep : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Eventive<Unit> EventProcess;

		[DebuggerNonUserCode]
		internal EventProcessStep(Eventive<Unit> eventProcess)
			: base()
		{
			EventProcess = eventProcess;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
		{
			ContParams<Unit> cont = args.Item2;
			Point point = args.Item3;
			if (cont.Aux.Id.CancellationActivated)
			{
				cont.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
			}
			Unit result = null;
			Exception failure = default(Exception);
			Exception error;
			try
			{
				// Only the action runs inside the try, so an exception from it goes to ECont. An
				// exception from the success continuation below is not caught here.
				result = EventProcess.Invoke.Invoke(point);
			}
			catch (Exception thrown)
			{
				object unwrapped = ((thrown is RuntimeWrappedException) ? ((RuntimeWrappedException)(thrown)).WrappedException : thrown);
				error = (Exception)unwrapped;
				failure = error;
			}
			error = failure;
			if (error == null)
			{
				// Passes the action's result to the success continuation at the same point, so no
				// simulated time passes between the action and the continuation.
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Cont, result, point);
			}
			return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, error, point);
		}
	}

	/// <summary>
	/// Same behaviour as TransactContinuation8: after the cancellation check, Transaction goes
	/// straight to cont.Cont.
	/// </summary>
	[Serializable]
	internal sealed class TransactResumeStep : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Transact<FSharpMap<string, object>> Transaction;

		[DebuggerNonUserCode]
		internal TransactResumeStep(Transact<FSharpMap<string, object>> transaction)
			: base()
		{
			Transaction = transaction;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
		{
			ContParams<Transact<FSharpMap<string, object>>> cont = args.Item2;
			Point point = args.Item3;
			if (cont.Aux.Id.CancellationActivated)
			{
				cont.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
			}
			return FSharpFunc<Transact<FSharpMap<string, object>>, Point>.InvokeFast<Unit>(cont.Cont, Transaction, point);
		}
	}

	/// <summary>
	/// Continuation run after a unit process finishes. It discards the unit and resumes the
	/// captured continuation with Transaction through a TransactResumeStep.
	/// </summary>
	[Serializable]
	internal sealed class TransactProcessStart : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Transact<FSharpMap<string, object>> Transaction;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProcId ProcessId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ContParams<Transact<FSharpMap<string, object>>> Continuation;

		[DebuggerNonUserCode]
		internal TransactProcessStart(Transact<FSharpMap<string, object>> transaction, ProcId processId, ContParams<Transact<FSharpMap<string, object>>> continuation)
			: base()
		{
			Transaction = transaction;
			ProcessId = processId;
			Continuation = continuation;
		}

		public override Unit Invoke(Unit unit, Point point)
		{
			Proc<Transact<FSharpMap<string, object>>> item = null;
			Exception failure = default(Exception);
			Exception error;
			try
			{
				// Building the resume step is the only work inside the try. Its invocation runs
				// after the handler, like in the other steps.
				item = new Proc<Transact<FSharpMap<string, object>>>(new TransactResumeStep(Transaction));
			}
			catch (Exception thrown)
			{
				object unwrapped = ((thrown is RuntimeWrappedException) ? ((RuntimeWrappedException)(thrown)).WrappedException : thrown);
				error = (Exception)unwrapped;
				failure = error;
			}
			error = failure;
			if (error == null)
			{
				return item.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(ProcessId, Continuation, point));
			}
			return FSharpFunc<Exception, Point>.InvokeFast<Unit>(Continuation.Aux.ECont, error, point);
		}
	}

	/// <summary>
	/// Process that first runs UnitProcess and then yields Transaction, so the transaction is
	/// passed on only after the unit work completes.
	/// </summary>
	[Serializable]
	internal sealed class TransactProcessRun : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Transact<FSharpMap<string, object>> Transaction;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Proc<Unit> UnitProcess;

		[DebuggerNonUserCode]
		internal TransactProcessRun(Transact<FSharpMap<string, object>> transaction, Proc<Unit> unitProcess)
			: base()
		{
			Transaction = transaction;
			UnitProcess = unitProcess;
		}

		public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
		{
			ProcId pid = args.Item1;
			ContParams<Transact<FSharpMap<string, object>>> cont = args.Item2;
			Point point = args.Item3;
			if (cont.Aux.Id.CancellationActivated)
			{
				cont.Aux.Id.DeactivateCancellation();
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
			}
			// TransactProcessStart captures pid and cont, so once UnitProcess ends, the resume
			// step reports to the same outer continuation.
			FSharpFunc<Unit, FSharpFunc<Point, Unit>> next = new TransactProcessStart(Transaction, pid, cont);
			ContParams<Unit> nextCont = new ContParams<Unit>(next, cont.Aux);
			return UnitProcess.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(pid, nextCont, point));
		}
	}

	[Serializable]
	internal sealed partial class FacilityHandler : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
	{
		/// <summary>
		/// Facility whose transactions this handler processes. The same type of facility is passed
		/// to each step of the chain above.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Facility<FSharpMap<string, object>> Facility;
	}
}
