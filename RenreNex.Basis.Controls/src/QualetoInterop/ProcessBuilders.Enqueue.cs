/*
 * Turns interop handles (integer, boolean and double cells, tagged BlockHandle variants and signal
 * wrappers) into BlockNode values. Each node holds simulation blocks over transacts whose payload
 * is a string-keyed map. Most builders get a boxed source from ClosureFactory or from a handle's
 * Item, pass it with a factory function to ArrayOps.MapArray, and wrap the result with
 * BlockNode.Create. The nested closure classes are block bodies. CancelableBlockPair and
 * QueueProcessClosure take a (transact, process id, continuation parameters, point) tuple and
 * first check whether cancellation is active on the process; if so they clear it and resume
 * through the cancellation continuation, and otherwise they run their work and pass the result on
 * through a continuation.
 */
namespace QualetoInterop
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Blocks;
    
    
    public static partial class ProcessBuilders
    {
        
        /// <summary>
        /// ClosureFactory.ToBlock turns the integer cell into a boxed Block&lt;Transact, int&gt;,
        /// as the MapArray type arguments show, and CountToTransactBlock.Instance turns that into a
        /// transact-to-transact block.
        /// </summary>
        public static global::QualetoInterop.BlockNode IntSourceBlock(global::QualetoInterop.Cell<int> bh)
        {
            return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.ArrayOps.MapArray<Block<Transact<FSharpMap<string, object>>, int>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(global::QualetoInterop.ProcessBuilders.CountToTransactBlock.Instance, global::QualetoInterop.ClosureFactory.ToBlock(bh)));
        }
        
        /// <summary>
        /// Uses the same integer-block source as IntSourceBlock and differs only in the factory
        /// (BlockWrapperFactory.Instance), so any change to how ToBlock converts the cell affects
        /// both builders.
        /// </summary>
        public static global::QualetoInterop.BlockNode AwaitIntBlock(global::QualetoInterop.Cell<int> bh)
        {
            return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.ArrayOps.MapArray<Block<Transact<FSharpMap<string, object>>, int>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(global::QualetoInterop.ProcessBuilders.BlockWrapperFactory.Instance, global::QualetoInterop.ClosureFactory.ToBlock(bh)));
        }
        
        /// <summary>
        /// Tag 3 marks the MatchChainState variant. Any other variant throws NumericException
        /// instead of yielding an empty node, so callers must pass the match chain handle itself.
        /// </summary>
        public static global::QualetoInterop.BlockNode MatchChainBlock(global::QualetoInterop.BlockHandle bh)
        {
            if ((bh.Tag == 3))
            {
                // The cast is valid only because the tag was checked first; without that check a
                // wrong variant would fail here with InvalidCastException rather than the
                // descriptive NumericException.
                global::QualetoInterop.BlockHandle.MatchChainState bi = ((global::QualetoInterop.BlockHandle.MatchChainState)(bh));
                global::QualetoInterop.Boxed<MatchChain> bj = bi.Item;
                // MatchChainBlockFactory.Instance is one shared factory object, so every call
                // reuses it to turn the boxed MatchChain into a block.
                return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.ArrayOps.MapArray<MatchChain, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(global::QualetoInterop.ProcessBuilders.MatchChainBlockFactory.Instance, bj));
            }
            else
            {
                global::QualetoInterop.NumericException bk = new global::QualetoInterop.NumericException("Expected the match chain entity.");
                throw bk;
            }
        }
        
        /// <summary>
        /// GetScalar pulls the single signal out of its box because AwaitMap takes one signal, not
        /// a boxed one. Boxed.Create then gives the resulting block the same boxed shape as the
        /// MapArray-based builders, so BlockNode.Create accepts it.
        /// </summary>
        public static global::QualetoInterop.BlockNode AwaitSignalBlock(global::QualetoInterop.AwaitSignal bh)
        {
            global::QualetoInterop.Boxed<global::Simulation.Qualeto.Signal<global::Simulation.Qualeto.Arrival<FSharpMap<string, object>>>> bi = bh.Signal;
            return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>.Create(BlockExtraModule.AwaitMap(global::QualetoInterop.ArrayOps.GetScalar(bi))));
        }
        
        /// <summary>
        /// Works like AwaitSignalBlock but also hands the string bh to AwaitMapAssign together with
        /// the signal. The string is forwarded as given, with no check here.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {
                1,
                1})]
        public static global::QualetoInterop.BlockNode AwaitAssignSignalBlock(string bh, global::QualetoInterop.AwaitSignal bi)
        {
            global::QualetoInterop.Boxed<global::Simulation.Qualeto.Signal<global::Simulation.Qualeto.Arrival<FSharpMap<string, object>>>> bj = bi.Signal;
            return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>.Create(BlockExtraModule.AwaitMapAssign(bh, global::QualetoInterop.ArrayOps.GetScalar(bj))));
        }
        
        /// <summary>
        /// Tag 4 marks the LinkChainEntity variant. CreateLinkBlock binds the simulation bi into
        /// the factory before mapping, so every block produced from the boxed LinkChain refers to
        /// that same simulation.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {
                1,
        1})]
        public static global::QualetoInterop.BlockNode LinkChainBlock(global::QualetoInterop.BlockHandle bh, global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> bi)
        {
            if ((bh.Tag == 4))
            {
                global::QualetoInterop.BlockHandle.LinkChainEntity bj = ((global::QualetoInterop.BlockHandle.LinkChainEntity)(bh));
                global::QualetoInterop.Boxed<LinkChain<FSharpMap<string, object>>> bk = bj.Item;
                return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.ArrayOps.MapArray<LinkChain<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(CreateLinkBlock<FSharpMap<string, object>>(bi), bk));
            }
            else
            {
                global::QualetoInterop.NumericException bl = new global::QualetoInterop.NumericException("Expected the LinkChain entity to be the first argument.");
                throw bl;
            }
        }
        
        /// <summary>
        /// The Cell&lt;bool&gt; overload turns the condition into a function from a pair of
        /// transacts to Eventive&lt;bool&gt;. That function, together with the simulation, is
        /// stored in a LinkChainBlockFactory.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {
                1,
                1,
        1})]
        public static global::QualetoInterop.BlockNode LinkChainConditionBlock(global::QualetoInterop.BlockHandle bh, global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> bi, global::QualetoInterop.Cell<bool> bj)
        {
            if ((bh.Tag == 4))
            {
                global::QualetoInterop.BlockHandle.LinkChainEntity bk = ((global::QualetoInterop.BlockHandle.LinkChainEntity)(bh));
                global::QualetoInterop.Boxed<LinkChain<FSharpMap<string, object>>> bl = bk.Item;
                // GetScalar extracts the one condition function from its box, because the factory
                // constructor takes a plain function rather than a boxed value.
                FSharpFunc<global::System.Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> bm = global::QualetoInterop.ArrayOps.GetScalar(global::QualetoInterop.ClosureFactory.ToExpressionPair(bj));
                FSharpFunc<LinkChain<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> bn = new global::QualetoInterop.ProcessBuilders.LinkChainBlockFactory(bi, bm);
                return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.ArrayOps.MapArray<LinkChain<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(bn, bl));
            }
            else
            {
                global::QualetoInterop.NumericException bo = new global::QualetoInterop.NumericException("Expected the LinkChain entity to be the first argument.");
                throw bo;
            }
        }
        
        /// <summary>
        /// The overload is chosen by the cell's element type. A Cell&lt;int&gt; becomes a function
        /// from a single transact to Eventive&lt;int&gt; and goes to BlockFactory instead of
        /// LinkChainBlockFactory. The same tag-4 rule and error apply.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {
                1,
                1,
        1})]
        public static global::QualetoInterop.BlockNode LinkChainConditionBlock(global::QualetoInterop.BlockHandle bh, global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> bi, global::QualetoInterop.Cell<int> bj)
        {
            if ((bh.Tag == 4))
            {
                global::QualetoInterop.BlockHandle.LinkChainEntity bk = ((global::QualetoInterop.BlockHandle.LinkChainEntity)(bh));
                global::QualetoInterop.Boxed<LinkChain<FSharpMap<string, object>>> bl = bk.Item;
                FSharpFunc<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<int>> bm = global::QualetoInterop.ArrayOps.GetScalar(global::QualetoInterop.ClosureFactory.ToExpression(bj));
                FSharpFunc<LinkChain<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> bn = new global::QualetoInterop.ProcessBuilders.BlockFactory(bi, bm);
                return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.ArrayOps.MapArray<LinkChain<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(bn, bl));
            }
            else
            {
                global::QualetoInterop.NumericException bo = new global::QualetoInterop.NumericException("Expected the LinkChain entity to be the first argument.");
                throw bo;
            }
        }
        
        /// <summary>
        /// Tag 5 marks the TransactCounterState variant, and any other variant throws
        /// NumericException.
        /// </summary>
        public static global::QualetoInterop.BlockNode TransactCounterBlock(global::QualetoInterop.BlockHandle bh)
        {
            if ((bh.Tag == 5))
            {
                global::QualetoInterop.BlockHandle.TransactCounterState bi = ((global::QualetoInterop.BlockHandle.TransactCounterState)(bh));
                global::QualetoInterop.Boxed<TransactCounter> bj = bi.Item;
                // CreateCounterBlock is instantiated with the map payload type, so the factory it
                // returns matches the Block<Transact<FSharpMap<string, object>>, …> element type
                // that MapArray expects.
                return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.ArrayOps.MapArray<TransactCounter, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(global::QualetoInterop.ProcessBuilders.CreateCounterBlock<FSharpMap<string, object>>(), bj));
            }
            else
            {
                global::QualetoInterop.NumericException bk = new global::QualetoInterop.NumericException("Expected the TransactCounter entity.");
                throw bk;
            }
        }
        
        /// <summary>
        /// Builds a single block directly instead of mapping over a box. The double cell becomes a
        /// function from a transact to Eventive&lt;double&gt;, and ParallelProcessStarter holds it
        /// together with the node bi and the simulation bj as the block's body.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {
                1,
                1,
        1})]
        public static global::QualetoInterop.BlockNode WaitDoubleBlock(global::QualetoInterop.Cell<double> bh, global::QualetoInterop.BlockNode bi, global::Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> bj)
        {
            FSharpFunc<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Eventive<double>> bk = global::QualetoInterop.ArrayOps.GetScalar(global::QualetoInterop.ClosureFactory.ToExpression(bh));
            return global::QualetoInterop.BlockNode.Create(global::QualetoInterop.Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>.Create(new Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(new global::QualetoInterop.ProcessBuilders.ParallelProcessStarter(bi, bj, bk))));
        }
        
        /// <summary>
        /// Walks a path of indices through nested node values, starting at position bi. Each step
        /// replaces bj with element bh[bi] of its current Value. For example, with bh = {2, 0} and
        /// bi = 0 it returns element 0 of element 2 of the original value; with bi equal to
        /// bh.Length the node comes back unchanged.
        /// </summary>
        internal static global::QualetoInterop.BlockNode ChainBlockList(int[] bh, int bi, global::QualetoInterop.BlockNode bj)
        {
            // The loop stops exactly when bi reaches bh.Length, so bi must start between 0 and
            // bh.Length. A start above the length or below zero makes bh[bi] throw
            // IndexOutOfRangeException.
            while ((bi != bh.Length))
            {
                bj = global::QualetoInterop.BlockNode.Create(global::QualetoInterop.ArrayOps.GetElement(bj.Value, bh[bi]));
                bi = (bi + 1);
            }
            return bj;
        }
        
        /// <summary>
        /// Returns CounterBlockFactory&lt;T&gt;.Instance instead of constructing a factory, so
        /// repeated calls hand back the same object for a given T.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpFunc<TransactCounter, Block<Transact<T>, Transact<T>>> CreateCounterBlock<T>()
        {
            return global::QualetoInterop.ProcessBuilders.CounterBlockFactory<T>.Instance;
        }
        
        /// <summary>
        /// Serves as the success continuation that CancelableBlockPair gives to its first block.
        /// When that block produces a transact at a point, this closure runs Step on it with the
        /// captured process id and continuation parameters. The two-argument optimized base lets
        /// callers invoke it with both arguments at once.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class BlockInvokeClosure : OptimizedClosures.FSharpFunc<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Point, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Step;
            
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ProcId ProcId;
            
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> Params;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockInvokeClosure(global::Simulation.Qualeto.Blocks.Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> bh, global::Simulation.Qualeto.ProcId bi, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>> bj)
            {
                this.Step = bh;
                this.ProcId = bi;
                this.Params = bj;
            }
            
            public override Unit Invoke(Transact<FSharpMap<string, object>> bh, global::Simulation.Qualeto.Point bi)
            {
                // Packs the arguments into the four-item tuple that Block.Invoke takes, keeping
                // the order transact, process id, parameters, point.
                return this.Step.Invoke.Invoke(new global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(bh, this.ProcId, this.Params, bi));
            }
        }
        
        /// <summary>
        /// Runs First and then Second in sequence on the same process. For First = A and Second =
        /// B, a transact t goes into A; A's output t' goes to BlockInvokeClosure, which runs B(t',
        /// pid, outer parameters); B's output then goes to the outer continuation.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class CancelableBlockPair : FSharpFunc<global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> First;
            
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CancelableBlockPair(Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> bh, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> bi)
            {
                this.First = bh;
                this.Second = bi;
            }
            
            public override Unit Invoke(global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> bh)
            {
                Transact<FSharpMap<string, object>> bi = bh.Item1;
                ProcId bj = bh.Item2;
                ContParams<Transact<FSharpMap<string, object>>> bk = bh.Item3;
                global::Simulation.Qualeto.Point bl = bh.Item4;
                // Cancellation is checked before First runs. When it is active, the flag is
                // cleared so that later steps do not see it again, and control resumes through the
                // process's cancellation continuation without running either block.
                if (bk.Aux.Id.CancellationActivated)
                {
                    bk.Aux.Id.DeactivateCancellation();
                    // F# represents Unit as null, so null is the unit argument passed to CCont
                    // along with the current point.
                    return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(bk.Aux.CCont, null, bl);
                }
                FSharpFunc<Transact<FSharpMap<string, object>>, FSharpFunc<global::Simulation.Qualeto.Point, Unit>> bm = new global::QualetoInterop.ProcessBuilders.BlockInvokeClosure(this.Second, bj, bk);
                // Only the success continuation is replaced. Aux is carried over unchanged, so
                // First still sees the same process cancellation state and cancellation
                // continuation.
                ContParams<Transact<FSharpMap<string, object>>> bn = new ContParams<Transact<FSharpMap<string, object>>>(bm, bk.Aux);
                return this.First.Invoke.Invoke(new global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(bi, bj, bn, bl));
            }
        }
        
        /// <summary>
        /// Stateless, so one shared Instance is used. Given two blocks it returns a block that runs
        /// them in order; composing that result with a third block c runs all three as a, b, c.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class BlockComposer : OptimizedClosures.FSharpFunc<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>
        {
            internal static readonly global::QualetoInterop.ProcessBuilders.BlockComposer Instance = new BlockComposer();
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockComposer()
            {
            }
            
            public override Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Invoke(Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> bh, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> bi)
            {
                FSharpFunc<global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit> bj = new global::QualetoInterop.ProcessBuilders.CancelableBlockPair(bh, bi);
                return new Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(bj);
            }
        }
        
        /// <summary>
        /// Stateless and shared through Instance. It pairs a queue with an integer-producing block
        /// and returns a transact-to-transact block whose body is a QueueProcessClosure.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class EnqueueFunc : OptimizedClosures.FSharpFunc<Queue, Block<Transact<FSharpMap<string, object>>, int>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>
        {
            internal static readonly global::QualetoInterop.ProcessBuilders.EnqueueFunc Instance = new EnqueueFunc();
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal EnqueueFunc()
            {
            }
            
            public override Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Invoke(global::Simulation.Qualeto.Blocks.Queue bh, Block<Transact<FSharpMap<string, object>>, int> bi)
            {
                FSharpFunc<global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit> bj = new global::QualetoInterop.ProcessBuilders.QueueProcessClosure(bh, bi);
                return new Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(bj);
            }
        }
        
        [global::System.Serializable()]
        internal sealed class QueueProcessClosure : FSharpFunc<global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            
            /// <summary>
            /// Is the queue that each transact passing through this block is entered into by
            /// EnterQueue.
            /// </summary>
            public Queue Target;
            
            /// <summary>
            /// The block yielding an int per transact, passed on to EnterQueue along with the
            /// queue.
            /// </summary>
            public Block<Transact<FSharpMap<string, object>>, int> Counter;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal QueueProcessClosure(global::Simulation.Qualeto.Blocks.Queue bh, Block<Transact<FSharpMap<string, object>>, int> bi)
            {
                this.Target = bh;
                this.Counter = bi;
            }
            
            public override Unit Invoke(global::System.Tuple<Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point> bh)
            {
                Transact<FSharpMap<string, object>> bi = bh.Item1;
                ProcId bj = bh.Item2;
                ContParams<Transact<FSharpMap<string, object>>> bk = bh.Item3;
                global::Simulation.Qualeto.Point bl = bh.Item4;
                // Performs the same cancellation check as CancelableBlockPair: it clears the flag
                // and resumes through CCont instead of touching the queue.
                if (bk.Aux.Id.CancellationActivated)
                {
                    bk.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, global::Simulation.Qualeto.Point>.InvokeFast<Unit>(bk.Aux.CCont, null, bl);
                }
                // EnterQueue builds a process for this particular transact. That process is then
                // invoked with the caller's own process id, parameters and point, so its result
                // goes straight to the caller's continuation with no extra wrapper.
                Proc<Transact<FSharpMap<string, object>>> bm = global::QualetoInterop.ProcessBuilders.EnterQueue(this.Target, this.Counter, bi);
                return bm.Invoke.Invoke(new global::System.Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>(bj, bk, bl));
            }
        }
        
        [global::System.Serializable()]
        internal sealed partial class QueueEntryProcess : FSharpFunc<global::System.Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Point>, Unit>
        {
            
            /// <summary>
            /// The enclosing class is a process body taking a (process id, continuation parameters,
            /// point) tuple. It carries the queue, the integer-producing block and the transact in
            /// these fields.
            /// </summary>
            public Queue SourceQueue;
            
            public Block<Transact<FSharpMap<string, object>>, int> Counter;
            
            public Transact<FSharpMap<string, object>> Entity;
            
            /// <summary>
            /// Stores the three arguments as given, with no null or consistency check.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal QueueEntryProcess(Queue bh, Block<Transact<FSharpMap<string, object>>, int> bi, Transact<FSharpMap<string, object>> bj)
            {
                this.SourceQueue = bh;
                this.Counter = bi;
                this.Entity = bj;
            }
        }
    }
}
