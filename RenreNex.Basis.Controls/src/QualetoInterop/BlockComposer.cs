using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using RecordMap = Microsoft.FSharp.Collections.FSharpMap<string, object>;
using EntityTransact = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using EntityChain = Simulation.Qualeto.Blocks.LinkChain<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using EntityBlock = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>;
using EntityPipe = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;
using DelayFunction = Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<double>>;

namespace QualetoInterop
{
	[RequireQualifiedAccess]
	public static partial class BlockComposer
	{
		/// <summary>
		/// Returns the boxed block array the handle holds; the other helpers read x.Value the same
		/// way.
		/// </summary>
		public static Boxed<EntityBlock> GetBlock(ProcessRef x)
		{
			return x.Value;
		}

		/// <summary>
		/// Combines the boxed arrays of all handles through ArrayOps.CombineAll and passes count
		/// through unchanged; an empty array is rejected before any work, so CombineAll always gets
		/// at least one item.
		/// </summary>
		public static ProcessRef ChainAll(int count, ProcessRef[] blocks)
		{
			if (blocks.Length == 0)
			{
				throw new NumericException("The array has zero length.");
			}
			// Copies the handles' values into a parallel array in the same order, because
			// CombineAll takes the boxed values, not the handles.
			Boxed<EntityBlock>[] items = new Boxed<EntityBlock>[blocks.Length];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = blocks[i].Value;
			}
			return ProcessRef.Create(ArrayOps.CombineAll<EntityBlock>(count, items));
		}

		/// <summary>
		/// Returns a handle to the element at index of the boxed array; the index is passed to
		/// ArrayOps.GetElement without a range check.
		/// </summary>
		public static ProcessRef Repeat(ProcessRef x, int index)
		{
			Boxed<EntityBlock> block = x.Value;
			return ProcessRef.Create(ArrayOps.GetElement<EntityBlock>(block, index));
		}

		/// <summary>
		/// Measure, MeasureDelay and Summarize share one pattern: the overload without a dimension
		/// wraps the start, end or lower-bound indices for all dimensions in a Cell, and the
		/// overload with a dimension wraps only that dimension's value.
		/// </summary>
		public static Cell<int> Measure(ProcessRef x)
		{
			Boxed<EntityBlock> block = x.Value;
			return Cell<int>.Create(ArrayOps.GetStartIndices<EntityBlock>(block));
		}

		public static Cell<int> Measure(ProcessRef x, int dimension)
		{
			Boxed<EntityBlock> block = x.Value;
			return Cell<int>.Create(ArrayOps.GetStartIndexAt<EntityBlock>(block, dimension));
		}

		public static Cell<int> MeasureDelay(ProcessRef x)
		{
			Boxed<EntityBlock> block = x.Value;
			return Cell<int>.Create(ArrayOps.GetEndIndices<EntityBlock>(block));
		}

		public static Cell<int> MeasureDelay(ProcessRef x, int dimension)
		{
			Boxed<EntityBlock> block = x.Value;
			return Cell<int>.Create(ArrayOps.GetEndIndexAt<EntityBlock>(block, dimension));
		}

		public static Cell<int> Summarize(ProcessRef x)
		{
			Boxed<EntityBlock> block = x.Value;
			return Cell<int>.Create(ArrayOps.GetLowerBounds<EntityBlock>(block));
		}

		public static Cell<int> Summarize(ProcessRef x, int dimension)
		{
			Boxed<EntityBlock> block = x.Value;
			return Cell<int>.Create(ArrayOps.GetLowerBoundAt<EntityBlock>(block, dimension));
		}

		/// <summary>
		/// Gives the element count of the boxed array as a plain int rather than a Cell.
		/// </summary>
		public static int Size(ProcessRef x)
		{
			return ArrayOps.GetCount<EntityBlock>(x.Value);
		}

		/// <summary>
		/// Wraps a single Terminate block in a Boxed value, which gives a handle that Attach can
		/// place after a pipe.
		/// </summary>
		public static ProcessRef CreateTerminal()
		{
			return ProcessRef.Create(Boxed<EntityBlock>.Create(BlockModule.Terminate<EntityTransact>()));
		}

		/// <summary>
		/// Accepts only the handle case with Tag 4, which is then cast to LinkChainEntity; any
		/// other case throws. Each chain in the boxed array becomes a block that links arriving
		/// transacts into that chain, so the result has the same shape as the chain array.
		/// </summary>
		public static ProcessRef FromLinkChain(BlockHandle x)
		{
			if (x.Tag == 4)
			{
				BlockHandle.LinkChainEntity entity = (BlockHandle.LinkChainEntity)x;
				Boxed<EntityChain> chain = entity.Item;
				return ProcessRef.Create(ArrayOps.MapArray<EntityChain, EntityBlock>(ChainToBlock.Instance, chain));
			}
			throw new NumericException("Expected the LinkChain entity.");
		}

		/// <summary>
		/// Works like FromLinkChain, but first turns the delay cell into an expression and reads it
		/// as one function from transact to Eventive&lt;double&gt;. That same function is shared by
		/// every block made from the chain array, and the number it yields is later rounded and
		/// used as the link priority.
		/// </summary>
		public static ProcessRef LinkWithDelay(BlockHandle x, Cell<double> delay)
		{
			if (x.Tag == 4)
			{
				BlockHandle.LinkChainEntity entity = (BlockHandle.LinkChainEntity)x;
				Boxed<EntityChain> chain = entity.Item;
				DelayFunction delayFunc = ArrayOps.GetScalar<DelayFunction>(ClosureFactory.ToExpression<double>(delay));
				// DelayChainBlock captures delayFunc, so every chain in the array gets a
				// TransactProc block that uses the same function.
				FSharpFunc<EntityChain, EntityBlock> toBlock = new DelayChainBlock(delayFunc);
				return ProcessRef.Create(ArrayOps.MapArray<EntityChain, EntityBlock>(toBlock, chain));
			}
			throw new NumericException("Expected the LinkChain entity.");
		}

		/// <summary>
		/// Pairs each pipe in x with the block in y, element by element, through Map2Array; each
		/// resulting block runs its pipe first and hands the output transact to the paired block.
		/// </summary>
		public static ProcessRef Attach(BlockNode x, ProcessRef y)
		{
			Boxed<EntityBlock> next = y.Value;
			Boxed<EntityPipe> input = x.Value;
			return ProcessRef.Create(ArrayOps.Map2Array<EntityPipe, EntityBlock, EntityBlock>(BlockChainFactory.Instance, input, next));
		}

		/// <summary>
		/// Walks indices from position to the end and replaces block with the nested element at
		/// each index, so indices {2, 0} from position 0 yield element 0 of element 2. When
		/// position equals indices.Length, block comes back unchanged; position must lie between 0
		/// and indices.Length, or reading indices throws.
		/// </summary>
		internal static ProcessRef ApplyBlocks(int[] indices, int position, ProcessRef block)
		{
			while (position != indices.Length)
			{
				int index = indices[position];
				block = ProcessRef.Create(ArrayOps.GetElement<EntityBlock>(block.Value, index));
				position++;
			}
			return block;
		}

		/// <summary>
		/// Last step of the plain link path: resumes the caller with unit, or, if cancellation was
		/// requested meanwhile, clears the flag and runs the cancel continuation CCont instead.
		/// </summary>
		[Serializable]
		internal sealed class ContinueProc : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
		{
			internal ContinueProc()
			{
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
			{
				ContParams<Unit> c = args.Item2;
				Point p = args.Item3;
				// Clearing the flag before calling CCont means this cancellation is handled once,
				// here; the same check opens every closure below that takes the argument tuple.
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Cont, null, p);
			}

			internal static readonly ContinueProc Instance = new ContinueProc();
		}

		/// <summary>
		/// Success continuation given to the wrapped process: once that process finishes, it runs a
		/// ContinueProc step with the id and parameters captured at construction, so the caller's
		/// Cont resumes only after one more cancellation check.
		/// </summary>
		[Serializable]
		internal sealed class CatchingProc : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
		{
			public ProcId Id;

			public ContParams<Unit> Params;

			internal CatchingProc(ProcId id, ContParams<Unit> c)
			{
				this.Id = id;
				this.Params = c;
			}

			public override Unit Invoke(Unit _, Point p)
			{
				Proc<Unit> process = default;
				Exception error = null;
				// The step is built inside try, so an exception goes to ECont rather than leaving
				// Invoke.
				try
				{
					process = new Proc<Unit>(ContinueProc.Instance);
				}
				catch (Exception ex)
				{
					error = ex;
				}
				if (error == null)
				{
					return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(this.Id, this.Params, p));
				}
				return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Params.Aux.ECont, error, p);
			}
		}

		/// <summary>
		/// Runs the wrapped process with CatchingProc as its success continuation but keeps the
		/// same Aux, so the inner process's cancel and error paths reach the caller's handlers
		/// directly.
		/// </summary>
		[Serializable]
		internal sealed class ProcWrapper : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
		{
			public Proc<Unit> Process;

			internal ProcWrapper(Proc<Unit> process)
			{
				this.Process = process;
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
			{
				ProcId pid = args.Item1;
				ContParams<Unit> c = args.Item2;
				Point p = args.Item3;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				FSharpFunc<Unit, FSharpFunc<Point, Unit>> cont = new CatchingProc(pid, c);
				ContParams<Unit> next = new ContParams<Unit>(cont, c.Aux);
				return this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(pid, next, p));
			}
		}

		/// <summary>
		/// Process behind LinkTransact: on each run it asks LinkChainModule.Link for the process
		/// that links Transact into Chain, wraps that in ProcWrapper, and runs it with the incoming
		/// id and parameters.
		/// </summary>
		[Serializable]
		internal sealed class LinkChainProc : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
		{
			public EntityChain Chain;

			public EntityTransact Transact;

			internal LinkChainProc(EntityChain chain, EntityTransact transact)
			{
				this.Chain = chain;
				this.Transact = transact;
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
			{
				ProcId pid = args.Item1;
				ContParams<Unit> c = args.Item2;
				Point p = args.Item3;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				Proc<Unit> process = default;
				Exception error = null;
				// Exceptions thrown by Link itself, before any process runs, reach ECont here;
				// exceptions inside the linked process are left to that process.
				try
				{
					Proc<Unit> linked = LinkChainModule.Link<RecordMap>(this.Transact, this.Chain);
					process = new Proc<Unit>(new ProcWrapper(linked));
				}
				catch (Exception ex)
				{
					error = ex;
				}
				if (error == null)
				{
					return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(pid, c, p));
				}
				return FSharpFunc<Exception, Point>.InvokeFast<Unit>(c.Aux.ECont, error, p);
			}
		}

		/// <summary>
		/// Block body for one chain: after the cancellation check it builds the LinkTransact
		/// process for the arriving transact and runs it at once.
		/// </summary>
		[Serializable]
		internal sealed class LinkChainBlock : FSharpFunc<Tuple<EntityTransact, ProcId, ContParams<Unit>, Point>, Unit>
		{
			public EntityChain Chain;

			internal LinkChainBlock(EntityChain chain)
			{
				this.Chain = chain;
			}

			public override Unit Invoke(Tuple<EntityTransact, ProcId, ContParams<Unit>, Point> args)
			{
				EntityTransact transact = args.Item1;
				ProcId pid = args.Item2;
				ContParams<Unit> c = args.Item3;
				Point p = args.Item4;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				Proc<Unit> process = LinkTransact(this.Chain, transact);
				return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(pid, c, p));
			}
		}

		/// <summary>
		/// Stateless mapper used by FromLinkChain; one shared instance is enough because each block
		/// captures its own chain.
		/// </summary>
		[Serializable]
		internal sealed class ChainToBlock : FSharpFunc<EntityChain, EntityBlock>
		{
			internal ChainToBlock()
			{
			}

			public override EntityBlock Invoke(EntityChain chain)
			{
				return new EntityBlock(new LinkChainBlock(chain));
			}

			internal static readonly ChainToBlock Instance = new ChainToBlock();
		}

		/// <summary>
		/// Delayed counterpart of LinkChainBlock: for each arriving transact it builds and runs the
		/// LinkTransactWithDelay process.
		/// </summary>
		[Serializable]
		internal sealed class TransactProc : FSharpFunc<Tuple<EntityTransact, ProcId, ContParams<Unit>, Point>, Unit>
		{
			public DelayFunction DelayFunc;

			public EntityChain Chain;

			internal TransactProc(DelayFunction delayFunc, EntityChain chain)
			{
				this.DelayFunc = delayFunc;
				this.Chain = chain;
			}

			public override Unit Invoke(Tuple<EntityTransact, ProcId, ContParams<Unit>, Point> args)
			{
				EntityTransact transact = args.Item1;
				ProcId pid = args.Item2;
				ContParams<Unit> c = args.Item3;
				Point p = args.Item4;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				Proc<Unit> process = LinkTransactWithDelay(this.DelayFunc, this.Chain, transact);
				return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(pid, c, p));
			}
		}

		/// <summary>
		/// Mapper used by LinkWithDelay; it holds the shared delay function and pairs it with each
		/// chain it is given.
		/// </summary>
		[Serializable]
		internal sealed class DelayChainBlock : FSharpFunc<EntityChain, EntityBlock>
		{
			public DelayFunction DelayFunc;

			internal DelayChainBlock(DelayFunction delayFunc)
			{
				this.DelayFunc = delayFunc;
			}

			public override EntityBlock Invoke(EntityChain chain)
			{
				return new EntityBlock(new TransactProc(this.DelayFunc, chain));
			}
		}

		/// <summary>
		/// Applies the delay function to the transact to get an Eventive&lt;double&gt;, turns that
		/// into a process through EventiveProc, and hands it to LinkProc, which links by the
		/// resulting number.
		/// </summary>
		[Serializable]
		internal sealed class DelayedLinkProc : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
		{
			public DelayFunction DelayFunc;

			public EntityChain Chain;

			public EntityTransact Transact;

			internal DelayedLinkProc(DelayFunction delayFunc, EntityChain chain, EntityTransact transact)
			{
				this.DelayFunc = delayFunc;
				this.Chain = chain;
				this.Transact = transact;
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
			{
				ProcId pid = args.Item1;
				ContParams<Unit> c = args.Item2;
				Point p = args.Item3;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				Proc<Unit> process = default;
				Exception error = null;
				try
				{
					// Exceptions thrown while applying DelayFunc go to ECont; the Eventive it
					// returns is evaluated later, when EventiveProc runs at its point.
					Eventive<double> delay = this.DelayFunc.Invoke(this.Transact);
					Proc<double> delayProc = new Proc<double>(new EventiveProc(delay));
					process = new Proc<Unit>(new LinkProc(this.Chain, this.Transact, delayProc));
				}
				catch (Exception ex)
				{
					error = ex;
				}
				if (error == null)
				{
					return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(pid, c, p));
				}
				return FSharpFunc<Exception, Point>.InvokeFast<Unit>(c.Aux.ECont, error, p);
			}
		}

		/// <summary>
		/// Makes an Eventive&lt;double&gt; into a one-step process: evaluates it at the current
		/// point, then passes the number to Cont, or the thrown exception to ECont.
		/// </summary>
		[Serializable]
		internal sealed class EventiveProc : FSharpFunc<Tuple<ProcId, ContParams<double>, Point>, Unit>
		{
			public Eventive<double> Eventive;

			internal EventiveProc(Eventive<double> eventive)
			{
				this.Eventive = eventive;
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<double>, Point> args)
			{
				ContParams<double> c = args.Item2;
				Point p = args.Item3;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				// value starts at 0 only so that it is assigned on the error path; when error is
				// set, it is never passed to Cont.
				double value = 0d;
				Exception error = null;
				try
				{
					value = this.Eventive.Invoke.Invoke(p);
				}
				catch (Exception ex)
				{
					error = ex;
				}
				if (error == null)
				{
					return FSharpFunc<double, Point>.InvokeFast<Unit>(c.Cont, value, p);
				}
				return FSharpFunc<Exception, Point>.InvokeFast<Unit>(c.Aux.ECont, error, p);
			}
		}

		/// <summary>
		/// ContinueUnitProc, SafeProcRunner and ProcContinuation repeat the wrapping done by
		/// ContinueProc, CatchingProc and ProcWrapper, here on the priority-link path.
		/// </summary>
		[Serializable]
		internal sealed class ContinueUnitProc : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
		{
			internal ContinueUnitProc()
			{
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
			{
				ContParams<Unit> c = args.Item2;
				Point p = args.Item3;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Cont, null, p);
			}

			internal static readonly ContinueUnitProc Instance = new ContinueUnitProc();
		}

		/// <summary>
		/// Success continuation of the priority-linked process; it resumes the captured parameters
		/// through a ContinueUnitProc step, so cancellation is checked once more.
		/// </summary>
		[Serializable]
		internal sealed class SafeProcRunner : OptimizedClosures.FSharpFunc<Unit, Point, Unit>
		{
			public ProcId Id;

			public ContParams<Unit> Params;

			internal SafeProcRunner(ProcId id, ContParams<Unit> c)
			{
				this.Id = id;
				this.Params = c;
			}

			public override Unit Invoke(Unit _, Point p)
			{
				Proc<Unit> process = default;
				Exception error = null;
				try
				{
					process = new Proc<Unit>(ContinueUnitProc.Instance);
				}
				catch (Exception ex)
				{
					error = ex;
				}
				if (error == null)
				{
					return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(this.Id, this.Params, p));
				}
				return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Params.Aux.ECont, error, p);
			}
		}

		/// <summary>
		/// Runs the linked process with SafeProcRunner as its success continuation while keeping
		/// the caller's Aux for cancel and error.
		/// </summary>
		[Serializable]
		internal sealed class ProcContinuation : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
		{
			public Proc<Unit> Process;

			internal ProcContinuation(Proc<Unit> process)
			{
				this.Process = process;
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
			{
				ProcId pid = args.Item1;
				ContParams<Unit> c = args.Item2;
				Point p = args.Item3;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				FSharpFunc<Unit, FSharpFunc<Point, Unit>> cont = new SafeProcRunner(pid, c);
				ContParams<Unit> next = new ContParams<Unit>(cont, c.Aux);
				return this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(pid, next, p));
			}
		}

		/// <summary>
		/// Continuation that receives the number computed by EventiveProc and rounds it with
		/// Math.Round's default midpoint-to-even rule, so 2.4 gives 2, 2.5 gives 2 and 3.5 gives 4.
		/// It then links the transact into the chain by that priority.
		/// </summary>
		[Serializable]
		internal sealed class PriorityLinkProc : OptimizedClosures.FSharpFunc<double, Point, Unit>
		{
			public EntityChain Chain;

			public EntityTransact Transact;

			public ProcId Id;

			public ContParams<Unit> Params;

			internal PriorityLinkProc(EntityChain chain, EntityTransact transact, ProcId id, ContParams<Unit> c)
			{
				this.Chain = chain;
				this.Transact = transact;
				this.Id = id;
				this.Params = c;
			}

			public override Unit Invoke(double priority, Point p)
			{
				Proc<Unit> process = default;
				Exception error = null;
				try
				{
					Proc<Unit> linked = LinkChainModule.LinkByPriority<RecordMap>((int)Math.Round(priority), this.Transact, this.Chain);
					process = new Proc<Unit>(new ProcContinuation(linked));
				}
				catch (Exception ex)
				{
					error = ex;
				}
				if (error == null)
				{
					return process.Invoke.Invoke(new Tuple<ProcId, ContParams<Unit>, Point>(this.Id, this.Params, p));
				}
				return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Params.Aux.ECont, error, p);
			}
		}

		/// <summary>
		/// Runs the process that produces the number, with PriorityLinkProc as its continuation, so
		/// linking happens only once the value exists at the current point; the cancel and error
		/// paths keep the caller's Aux.
		/// </summary>
		[Serializable]
		internal sealed class LinkProc : FSharpFunc<Tuple<ProcId, ContParams<Unit>, Point>, Unit>
		{
			public EntityChain Chain;

			public EntityTransact Transact;

			public Proc<double> Process;

			internal LinkProc(EntityChain chain, EntityTransact transact, Proc<double> process)
			{
				this.Chain = chain;
				this.Transact = transact;
				this.Process = process;
			}

			public override Unit Invoke(Tuple<ProcId, ContParams<Unit>, Point> args)
			{
				ProcId pid = args.Item1;
				ContParams<Unit> c = args.Item2;
				Point p = args.Item3;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				FSharpFunc<double, FSharpFunc<Point, Unit>> cont = new PriorityLinkProc(this.Chain, this.Transact, pid, c);
				ContParams<double> next = new ContParams<double>(cont, c.Aux);
				return this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<double>, Point>(pid, next, p));
			}
		}

		/// <summary>
		/// Adapts a block into a continuation that takes a transact: whatever transact the pipe
		/// emits is fed into Block with the id and parameters captured from the original caller.
		/// </summary>
		[Serializable]
		internal sealed class TransactBlockInvoker : OptimizedClosures.FSharpFunc<EntityTransact, Point, Unit>
		{
			public EntityBlock Block;

			public ProcId Id;

			public ContParams<Unit> Params;

			internal TransactBlockInvoker(EntityBlock block, ProcId id, ContParams<Unit> c)
			{
				this.Block = block;
				this.Id = id;
				this.Params = c;
			}

			public override Unit Invoke(EntityTransact transact, Point p)
			{
				return this.Block.Invoke.Invoke(new Tuple<EntityTransact, ProcId, ContParams<Unit>, Point>(transact, this.Id, this.Params, p));
			}
		}

		/// <summary>
		/// Composed block built by Attach: runs InputBlock on the incoming transact, and its
		/// success continuation forwards the output transact to NextBlock, so the caller's Cont is
		/// reached only through NextBlock.
		/// </summary>
		[Serializable]
		internal sealed class BlockChainRunner : FSharpFunc<Tuple<EntityTransact, ProcId, ContParams<Unit>, Point>, Unit>
		{
			public EntityPipe InputBlock;

			public EntityBlock NextBlock;

			internal BlockChainRunner(EntityPipe inputBlock, EntityBlock nextBlock)
			{
				this.InputBlock = inputBlock;
				this.NextBlock = nextBlock;
			}

			public override Unit Invoke(Tuple<EntityTransact, ProcId, ContParams<Unit>, Point> args)
			{
				EntityTransact transact = args.Item1;
				ProcId pid = args.Item2;
				ContParams<Unit> c = args.Item3;
				Point p = args.Item4;
				if (c.Aux.Id.CancellationActivated)
				{
					c.Aux.Id.DeactivateCancellation();
					return FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, p);
				}
				FSharpFunc<EntityTransact, FSharpFunc<Point, Unit>> cont = new TransactBlockInvoker(this.NextBlock, pid, c);
				ContParams<EntityTransact> next = new ContParams<EntityTransact>(cont, c.Aux);
				return this.InputBlock.Invoke.Invoke(new Tuple<EntityTransact, ProcId, ContParams<EntityTransact>, Point>(transact, pid, next, p));
			}
		}

		/// <summary>
		/// Stateless two-argument mapper for Map2Array; the shared instance builds one
		/// BlockChainRunner for each pipe and block pair.
		/// </summary>
		[Serializable]
		internal sealed class BlockChainFactory : OptimizedClosures.FSharpFunc<EntityPipe, EntityBlock, EntityBlock>
		{
			internal BlockChainFactory()
			{
			}

			public override EntityBlock Invoke(EntityPipe inputBlock, EntityBlock nextBlock)
			{
				return new EntityBlock(new BlockChainRunner(inputBlock, nextBlock));
			}

			internal static readonly BlockChainFactory Instance = new BlockChainFactory();
		}

	    		/// <summary>
	    		/// Links the transact into the chain in FIFO order (LinkChainProc).
	    		/// </summary>
	    		internal static Proc<Unit> LinkTransact(EntityChain chain, EntityTransact transact) =>
	    			new Proc<Unit>(new LinkChainProc(chain, transact));

	    		/// <summary>
	    		/// Computes the priority for the transact, then links it into the chain by that priority
	    		/// (DelayedLinkProc).
	    		/// </summary>
	    		internal static Proc<Unit> LinkTransactWithDelay(DelayFunction delayFunc, EntityChain chain, EntityTransact transact) =>
	    			new Proc<Unit>(new DelayedLinkProc(delayFunc, chain, transact));
	}
}
