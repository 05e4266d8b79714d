/*
 * Builds, from continuation-passing closures, a simulation process that runs a model to get a
 * ProcessRef and then unlinks transacts from a LinkChain using a two-transact predicate.
 * GuardedProcessRunner joins SimulationRunWrapper, which evaluates the model, to
 * ContinuationProcWrapper. Its UnlinkPredicateHandler receives the ProcessRef, builds the unlink
 * computation from the ProcessRef's UnlinkBlock, and runs it through EventiveUnitRunner and
 * CancellableProcessInvoker. Process bodies take a ProcId, a ContParams and a Point; the
 * ContParams carry the success continuation Cont, and their Aux carries the process id, the error
 * continuation ECont and the cancel continuation CCont, which are passed down the chain. Steps
 * that test for cancellation clear it and jump to CCont before doing any work, and exceptions
 * caught in their try blocks go to ECont. LinkChainBlockFactory turns a LinkChain into a Block
 * whose per-transact body, TransactFilterClosure, hands off to LinkTransact.
 */
#nullable disable

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;

namespace QualetoInterop
{
	public static partial class ProcessBuilders
	{
		
		internal sealed partial class TransactFilterClosure : global::Microsoft.FSharp.Core.FSharpFunc<
			global::System.Tuple<
			global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
			global::Simulation.Qualeto.ProcId,
			global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
			global::Simulation.Qualeto.Point
			>,
			global::Microsoft.FSharp.Core.Unit
		>
		{
			/// <summary>
			/// The tuple holds the incoming transact, the ProcId, the ContParams and the current
			/// Point. Only the transact is used to build the process; the other three are passed
			/// unchanged to that process.
			/// </summary>
			public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
				global::Simulation.Qualeto.ProcId,
				global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
				global::Simulation.Qualeto.Point
			> bh)
			{
				// If a cancellation is pending for this process id, it is cleared and control goes
				// to CCont at the current point, so no process is built for this transact.
				if (bh.Item3.Aux.Id.CancellationActivated)
				{
					bh.Item3.Aux.Id.DeactivateCancellation();
					// F# unit is represented by null, so null is the unit argument given to CCont.
					// InvokeFast applies the curried continuation to both arguments at once.
					return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bh.Item3.Aux.CCont, null, bh.Item4);
				}
				// A new LinkTransact process is built on every call, over the closure's Model,
				// Filter and LinkChain, for this one transact. Exceptions from building it are not
				// caught here.
				global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> process =
					global::QualetoInterop.ProcessBuilders.LinkTransact(this.Model, this.Filter, this.LinkChain, bh.Item1);
				// The built process runs under the caller's ProcId and ContParams, so its result,
				// its errors and any cancellation reach the same continuations this closure
				// received.
				return process.Invoke.Invoke(new global::System.Tuple<
					global::Simulation.Qualeto.ProcId,
					global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
					global::Simulation.Qualeto.Point
				>(bh.Item2, bh.Item3, bh.Item4));
			}
		}
		
		/// <summary>
		/// Maps a LinkChain to a Block over transacts whose body is a TransactFilterClosure. Every
		/// chain the factory is applied to gets the same captured Model and LinkPredicate.
		/// </summary>
		[global::System.Serializable]
		internal sealed class LinkChainBlockFactory : global::Microsoft.FSharp.Core.FSharpFunc<
			global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
			global::Simulation.Qualeto.Blocks.Block<
			global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
			global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>
			>
		>
		{
			
			/// <summary>
			/// The simulation that yields a ProcessRef; it is passed into every
			/// TransactFilterClosure this factory creates.
			/// </summary>
			public global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> Model;
			

			/// <summary>
			/// Predicate over a pair of transacts. It returns an Eventive&lt;bool&gt;, so its
			/// answer is computed at a simulation point when that computation runs, not when the
			/// predicate is called.
			/// </summary>
			public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> LinkPredicate;

			/// <summary>
			/// Stores the arguments only; nothing is evaluated until Invoke runs.
			/// </summary>
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal LinkChainBlockFactory(global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> model, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> linkPredicate)
			{
				this.Model = model;
				this.LinkPredicate = linkPredicate;
			}
			/// <summary>
			/// Called once per chain. Each call allocates a new closure, so blocks made for
			/// different chains share only Model and LinkPredicate.
			/// </summary>
			public override global::Simulation.Qualeto.Blocks.Block<
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>
			> Invoke(global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bh)
			{
				return new global::Simulation.Qualeto.Blocks.Block<
					global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
					global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>
				>(new global::QualetoInterop.ProcessBuilders.TransactFilterClosure(this.Model, this.LinkPredicate, bh));
			}
		}
		
		
		/// <summary>
		/// Process body for one Transaction. On each run it joins the model evaluation and the
		/// predicate-driven unlink into a single Transact-typed Proc, then runs that Proc.
		/// </summary>
		[global::System.Serializable]
		internal sealed class GuardedProcessRunner : global::Microsoft.FSharp.Core.FSharpFunc<
			global::System.Tuple<
			global::Simulation.Qualeto.ProcId,
			global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
			global::Simulation.Qualeto.Point
			>,
			global::Microsoft.FSharp.Core.Unit
		>
		{
			/// <summary>
			/// The model evaluated by SimulationRunWrapper to get the ProcessRef that the unlink
			/// stage needs.
			/// </summary>
			public global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> Model;
			
			/// <summary>
			/// The two-transact predicate. It is later curried with Transaction as its first
			/// argument.
			/// </summary>
			public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> LinkPredicate;
			
			/// <summary>
			/// The chain given to UnlinkByPredicateC once the model has produced its ProcessRef.
			/// </summary>
			public global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> LinkChain;
			/// <summary>
			/// This transact is fixed as the first predicate argument and is given to
			/// CancellableProcessInvoker.
			/// </summary>
			public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
			
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal GuardedProcessRunner(
				global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> model,
				global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> linkPredicate,
				global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> linkChain,
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction
			)
			{
				this.Model = model;
				this.LinkPredicate = linkPredicate;
				this.LinkChain = linkChain;
				this.Transaction = transaction;
			}
			/// <summary>
			/// Item1 is the ProcId, Item2 the ContParams whose Cont expects a Transact, and Item3
			/// the current Point.
			/// </summary>
			public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<
				global::Simulation.Qualeto.ProcId,
				global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
				global::Simulation.Qualeto.Point
			> bh)
			{
				// A pending cancellation is cleared and sent to CCont before the model is touched,
				// so neither the model nor the unlink runs.
				if (bh.Item2.Aux.Id.CancellationActivated)
				{
					bh.Item2.Aux.Id.DeactivateCancellation();
					return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bh.Item2.Aux.CCont, null, bh.Item3);
				}
				// Declared outside the try so the composed process can be run after it. Only
				// construction is inside the try; exceptions raised while the process runs are not
				// caught by this handler.
				global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> process;
				try
				{
					// Wraps the model evaluation as a Proc that yields a ProcessRef. Nothing runs
					// here; it runs only when ContinuationProcWrapper invokes it.
					var modelProcess = new global::Simulation.Qualeto.Proc<global::QualetoInterop.ProcessRef>(new global::QualetoInterop.ProcessBuilders.SimulationRunWrapper(this.Model));
					// Chains the model process into the unlink stage: ContinuationProcWrapper runs
					// modelProcess and passes its ProcessRef to an UnlinkPredicateHandler.
					process = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(
						new global::QualetoInterop.ProcessBuilders.ContinuationProcWrapper(this.LinkPredicate, this.LinkChain, this.Transaction, modelProcess));
				}
				catch (global::System.Exception ex)
				{
					// A non-Exception throw arrives wrapped in RuntimeWrappedException. Its
					// WrappedException is taken out so ECont sees the thrown object itself rather
					// than the wrapper.
					var tmp = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
					global::System.Exception bd = (global::System.Exception)tmp;
					global::System.Exception bc = bd;
					// The error goes to ECont at the current point and the method returns without
					// running the process.
					return global::Microsoft.FSharp.Core.FSharpFunc<
						global::System.Exception,
						global::Simulation.Qualeto.Point
					>.InvokeFast(bh.Item2.Aux.ECont, bc, bh.Item3);
				}
				// Runs the composed process with the caller's ProcId, ContParams and Point
				// unchanged, so its Transact result reaches the caller's Cont.
				return process.Invoke.Invoke(new global::System.Tuple<
					global::Simulation.Qualeto.ProcId,
					global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
					global::Simulation.Qualeto.Point
				>(bh.Item1, bh.Item2, bh.Item3));
			}
		}
		
		/// <summary>
		/// Turns the model into a process step: it evaluates the model at the current run and
		/// passes the resulting ProcessRef to Cont.
		/// </summary>
		[global::System.Serializable]
		internal sealed class SimulationRunWrapper : global::Microsoft.FSharp.Core.FSharpFunc<
			global::System.Tuple<
			global::Simulation.Qualeto.ProcId,
			global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>,
			global::Simulation.Qualeto.Point>,
			global::Microsoft.FSharp.Core.Unit
		>
		{
			
			/// <summary>
			/// The model called with the current Run; its return value is the ProcessRef this step
			/// yields.
			/// </summary>
			public global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> Model;
			
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal SimulationRunWrapper(global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> model)
			{
				this.Model = model;
			}
			/// <summary>
			/// Item2's Cont expects a ProcessRef rather than a Transact; ContinuationProcWrapper
			/// supplies a ContParams of this type.
			/// </summary>
			public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<
				global::Simulation.Qualeto.ProcId,
				global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>,
				global::Simulation.Qualeto.Point
			> bh)
			{
				// A pending cancellation is cleared and control goes to CCont, so the model is not
				// evaluated.
				if (bh.Item2.Aux.Id.CancellationActivated)
				{
					bh.Item2.Aux.Id.DeactivateCancellation();
					return global::Microsoft.FSharp.Core.FSharpFunc<
						global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(bh.Item2.Aux.CCont, null, bh.Item3);
				}
				else
				{
					// The model's input is the Run taken from the current Point, not the Point
					// itself.
					var Run = bh.Item3.Run;
					// Set to null only so the variable is definitely assigned after the try. On
					// the only path that reaches Cont it holds the model's result.
					global::QualetoInterop.ProcessRef bf = null;
					try
					{
						// Only the model evaluation is guarded, so an exception from Model goes to
						// ECont instead of propagating.
						bf = this.Model.Invoke.Invoke(Run);
					}
					catch (global::System.Exception ex)
					{
						// Removes the RuntimeWrappedException wrapper so ECont gets the thrown
						// object itself.
						var tmp = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
						global::System.Exception bd = (global::System.Exception)tmp;
						global::System.Exception bc = bd;
						return global::Microsoft.FSharp.Core.FSharpFunc<
							global::System.Exception,
							global::Simulation.Qualeto.Point
						>.InvokeFast(bh.Item2.Aux.ECont, bc, bh.Item3);
					}
					// Cont is called outside the try, so exceptions thrown by later steps in the
					// chain are not sent to ECont by this step.
					return global::Microsoft.FSharp.Core.FSharpFunc<
						global::QualetoInterop.ProcessRef,
						global::Simulation.Qualeto.Point
					>.InvokeFast(bh.Item2.Cont, bf, bh.Item3);
				}
			}
		}
		
		/// <summary>
		/// Two-argument continuation for the model's result. It receives the ProcessRef and the
		/// Point where the model finished, then builds and runs the unlink stage under the ProcId
		/// and ContParams captured from ContinuationProcWrapper.
		/// </summary>
		[global::System.Serializable]
		internal sealed class UnlinkPredicateHandler : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::QualetoInterop.ProcessRef, global::Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>
		{
			
			
			/// <summary>
			/// The two-transact predicate, curried with Transaction before it reaches
			/// UnlinkByPredicateC.
			/// </summary>
			public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> LinkPredicate;
			
			
			/// <summary>
			/// The chain passed to UnlinkByPredicateC.
			/// </summary>
			public global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> LinkChain;
			
			
			/// <summary>
			/// The first predicate argument, also given to CancellableProcessInvoker.
			/// </summary>
			public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
			
			
			/// <summary>
			/// The ProcId from ContinuationProcWrapper's call, so the unlink process runs under the
			/// same process id.
			/// </summary>
			public global::Simulation.Qualeto.ProcId ProcId;

			/// <summary>
			/// The caller's Transact-typed continuations. The unlink process ends by calling them,
			/// and their ECont also receives errors raised while building it.
			/// </summary>
			public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> ContParams;
			
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal UnlinkPredicateHandler(
				global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> linkPredicate,
				global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> linkChain,
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction,
				global::Simulation.Qualeto.ProcId procId,
				global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> contParams
			)
			{
				this.LinkPredicate = linkPredicate;
				this.LinkChain = linkChain;
				this.Transaction = transaction;
				this.ProcId = procId;
				this.ContParams = contParams;
			}
			/// <summary>
			/// bh is the ProcessRef produced by the model; bi is the point at which the model
			/// finished.
			/// </summary>
			public override Microsoft.FSharp.Core.Unit Invoke(global::QualetoInterop.ProcessRef bh, global::Simulation.Qualeto.Point bi)
			{
				global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> process;
				try
				{
					// Builds an Eventive<unit> without running it. Its inputs are the predicate
					// curried by TransactPredicateAdapter, the block that ArrayOps.GetScalar
					// returns for the ProcessRef's UnlinkBlock, and the chain.
					var Unlink = global::Simulation.Qualeto.Blocks.LinkChainModule.UnlinkByPredicateC(
						new global::QualetoInterop.ProcessBuilders.TransactPredicateAdapter(this.LinkPredicate, this.Transaction),
						global::QualetoInterop.ArrayOps.GetScalar<global::Simulation.Qualeto.Blocks.Block<
							global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
							global::Microsoft.FSharp.Core.Unit
						>>(bh.UnlinkBlock),
						this.LinkChain
					);
					// Turns the unlink computation into a process, so it checks cancellation and
					// reports errors to ECont like the other steps.
					var unlinkProcess = new global::Simulation.Qualeto.Proc<global::Microsoft.FSharp.Core.Unit>(new global::QualetoInterop.ProcessBuilders.EventiveUnitRunner(Unlink));
					// The composed process has a Transact result and is given Transaction together
					// with the unlink process.
					process = new global::Simulation.Qualeto.Proc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(
						new global::QualetoInterop.ProcessBuilders.CancellableProcessInvoker(this.Transaction, unlinkProcess));
				}
				catch (global::System.Exception ex)
				{
					// Removes the RuntimeWrappedException wrapper before reporting the error.
					var tmp = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
					global::System.Exception bd = (global::System.Exception)tmp;
					global::System.Exception bc = bd;
					// Errors from GetScalar, UnlinkByPredicateC or process construction go to the
					// captured ECont at bi, the point where the model finished.
					return global::Microsoft.FSharp.Core.FSharpFunc<
						global::System.Exception,
						global::Simulation.Qualeto.Point
					>.InvokeFast<Microsoft.FSharp.Core.Unit>(this.ContParams.Aux.ECont, bc, bi);
				}
				// Runs with the captured ProcId and ContParams, so the Transact result reaches the
				// continuation of the step that created this handler.
				return process.Invoke.Invoke(new global::System.Tuple<
					global::Simulation.Qualeto.ProcId,
					global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
					global::Simulation.Qualeto.Point
				>(this.ProcId, this.ContParams, bi));
			}
		}
		
		/// <summary>
		/// Process step that runs Process and feeds its ProcessRef into an UnlinkPredicateHandler.
		/// It converts the ProcessRef-typed result back into the Transact-typed chain.
		/// </summary>
		[global::System.Serializable]
		internal sealed class ContinuationProcWrapper : global::Microsoft.FSharp.Core.FSharpFunc<
			global::System.Tuple<
			global::Simulation.Qualeto.ProcId,
			global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
			global::Simulation.Qualeto.Point
			>,
			global::Microsoft.FSharp.Core.Unit
		>
		{
			
			public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> LinkPredicate;
			
			
			public global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> LinkChain;
			
			
			public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
			
			
			/// <summary>
			/// The model process, a SimulationRunWrapper when built by GuardedProcessRunner.
			/// </summary>
			public global::Simulation.Qualeto.Proc<global::QualetoInterop.ProcessRef> Process;
			
			
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal ContinuationProcWrapper(
				global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> linkPredicate,
				global::Simulation.Qualeto.Blocks.LinkChain<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> linkChain,
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction,
				global::Simulation.Qualeto.Proc<global::QualetoInterop.ProcessRef> process
			)
			{
				this.LinkPredicate = linkPredicate;
				this.LinkChain = linkChain;
				this.Transaction = transaction;
				this.Process = process;
			}
			/// <summary>
			/// Item1 is the ProcId, Item2 the Transact-typed ContParams, and Item3 the current
			/// Point.
			/// </summary>
			public override Microsoft.FSharp.Core.Unit Invoke(
				global::System.Tuple<
				global::Simulation.Qualeto.ProcId,
				global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
				global::Simulation.Qualeto.Point
			> bh)
			{
				// A pending cancellation is cleared and sent to CCont before the model process
				// starts.
				if (bh.Item2.Aux.Id.CancellationActivated)
				{
					bh.Item2.Aux.Id.DeactivateCancellation();
					return global::Microsoft.FSharp.Core.FSharpFunc<
						global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast((bh.Item2.Aux.CCont), null, bh.Item3);
				}
				else
				{
					// Captures this call's ProcId and ContParams, so the handler can resume the
					// Transact-typed chain once the ProcessRef arrives.
					global::Microsoft.FSharp.Core.FSharpFunc<global::QualetoInterop.ProcessRef, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> bg = new global::QualetoInterop.ProcessBuilders.UnlinkPredicateHandler(this.LinkPredicate, this.LinkChain, this.Transaction, bh.Item1, bh.Item2);
					// Only the success continuation changes; Aux is reused. Process therefore
					// shares this step's process id, ECont and CCont, and an error or cancellation
					// inside it ends the whole chain.
					var bi = new global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>(bg, bh.Item2.Aux);
					// The Transact reaches the caller only through the handler, not through this
					// return value.
					return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.ProcessRef>, global::Simulation.Qualeto.Point>(bh.Item1, bi, bh.Item3));
				}
			}
		}
		
		/// <summary>
		/// Fixes the first argument of the two-transact predicate to Transaction, giving the
		/// one-argument form that UnlinkByPredicateC takes.
		/// </summary>
		[global::System.Serializable]
		internal sealed class TransactPredicateAdapter : global::Microsoft.FSharp.Core.FSharpFunc<
			global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<bool>>
		{
			
			public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> LinkPredicate;
			
			public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;
			
			/// <summary>
			/// Stores the arguments only; the predicate is not called here.
			/// </summary>
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal TransactPredicateAdapter(
				global::Microsoft.FSharp.Core.FSharpFunc<
					global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
					global::Simulation.Qualeto.Eventive<bool>
				> linkPredicate,
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction
			)
			{
				this.LinkPredicate = linkPredicate;
				this.Transaction = transaction;
			}
			public override global::Simulation.Qualeto.Eventive<bool> Invoke(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> bh)
			{
				// For a stored Transaction A and a candidate B, the predicate gets the tuple (A,
				// B), so A always comes first. The Eventive<bool> is returned without being
				// evaluated.
				return this.LinkPredicate.Invoke(new global::System.Tuple<
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>,
				global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>(this.Transaction, bh));
			}
		}
		
		/// <summary>
		/// Runs an Eventive&lt;unit&gt; as a process step at the current point and then calls Cont
		/// with unit.
		/// </summary>
		[global::System.Serializable]
		internal sealed class EventiveUnitRunner : global::Microsoft.FSharp.Core.FSharpFunc<
			global::System.Tuple<
			global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
		{
			
			/// <summary>
			/// The computation to run, here the unlink built by UnlinkPredicateHandler.
			/// </summary>
			public global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> Computation;
			
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal EventiveUnitRunner(global::Simulation.Qualeto.Eventive<global::Microsoft.FSharp.Core.Unit> computation)
			{
				this.Computation = computation;
			}
			/// <summary>
			/// Item2's Cont expects unit.
			/// </summary>
			public override Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<
				global::Simulation.Qualeto.ProcId,
				global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>,
				global::Simulation.Qualeto.Point
			> bh)
			{
				// A pending cancellation is cleared and control goes to CCont, so the computation
				// is not evaluated.
				if (bh.Item2.Aux.Id.CancellationActivated)
				{
					bh.Item2.Aux.Id.DeactivateCancellation();
					return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(bh.Item2.Aux.CCont, null, bh.Item3);
				}
				else
				{
					// Null is the .NET value of F# unit, so this already holds the expected result
					// before the try.
					Microsoft.FSharp.Core.Unit bg = null;
					try
					{
						// Evaluated at the full Point, unlike SimulationRunWrapper, which passes
						// only the Run to the model.
						bg = this.Computation.Invoke.Invoke(bh.Item3);
					}
					catch (global::System.Exception ex)
					{
						// Removes the RuntimeWrappedException wrapper so ECont gets the thrown
						// object itself.
						var tmp = ex is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
						global::System.Exception bd = (global::System.Exception)tmp;
						global::System.Exception bc = bd;
						return global::Microsoft.FSharp.Core.FSharpFunc<
							global::System.Exception,
							global::Simulation.Qualeto.Point
						>.InvokeFast(bh.Item2.Aux.ECont, bc, bh.Item3);
					}
					// Cont runs outside the try, so exceptions from later steps are not routed to
					// ECont here.
					return global::Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast(bh.Item2.Cont, bg, bh.Item3);
				}
			}
		}
		
		/// <summary>
		/// Process step that passes its stored Transaction, unchanged, to Cont unless a
		/// cancellation is pending.
		/// </summary>
		[global::System.Serializable]
		internal sealed class TransactContinuation3 : global::Microsoft.FSharp.Core.FSharpFunc<
			global::System.Tuple<
			global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit>
		{
			
			/// <summary>
			/// The value handed to Cont; it is never modified.
			/// </summary>
			public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transaction;

			[global::System.Diagnostics.DebuggerNonUserCode]
			internal TransactContinuation3(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transaction)
			{
				this.Transaction = transaction;
			}

			/// <summary>
			/// Item2's Cont expects a Transact, and Item3 is the current Point.
			/// </summary>
			public override Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<
				global::Simulation.Qualeto.ProcId,
				global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>,
				global::Simulation.Qualeto.Point
			> bh)
			{
				// A pending cancellation is cleared and sent to CCont instead of producing the
				// transact.
				if (bh.Item2.Aux.Id.CancellationActivated)
				{
					bh.Item2.Aux.Id.DeactivateCancellation();
					return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bh.Item2.Aux.CCont, null, bh.Item3);
				}
				// There is no try block here, so an exception thrown by Cont propagates to the
				// caller instead of reaching ECont.
				return global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(bh.Item2.Cont, this.Transaction, bh.Item3);
			}
		}
		
		[global::System.Serializable]
		internal sealed partial class StartProcessClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>
		{
			
			/// <summary>
			/// A transact held together with a ProcId and a Transact-typed ContParams. The closure
			/// takes unit and a Point as its two arguments.
			/// </summary>
			public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Input;
			
			/// <summary>
			/// The process id stored alongside Input.
			/// </summary>
			public global::Simulation.Qualeto.ProcId ProcId;
			
			/// <summary>
			/// The Transact-typed continuations stored alongside Input and ProcId.
			/// </summary>
			public global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> ContParams;

			/// <summary>
			/// Stores its three arguments only; nothing is evaluated at construction.
			/// </summary>
			[global::System.Diagnostics.DebuggerNonUserCode]
			internal StartProcessClosure(global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> input, global::Simulation.Qualeto.ProcId procId, global::Simulation.Qualeto.ContParams<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> contParams)
			{
				this.Input = input;
				this.ProcId = procId;
				this.ContParams = contParams;
			}
		}
	}
}
