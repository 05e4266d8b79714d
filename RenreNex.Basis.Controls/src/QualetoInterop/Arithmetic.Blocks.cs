namespace QualetoInterop;

[Microsoft.FSharp.Core.RequireQualifiedAccess(), Microsoft.FSharp.Core.CompilationRepresentation(Microsoft.FSharp.Core.CompilationRepresentationFlags.ModuleSuffix)]
public static partial class Arithmetic
{
    /// <summary>
    /// Builds a conditional block around GuardedBlockProcess from a condition value and two branch
    /// simulations. The block is built once, during this call, and returned inside a simulation
    /// rather than as a plain NumericValue, so the result has the same shape as the branch
    /// arguments and can be nested as a branch of another SelectBlock.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> SelectBlock(global::QualetoInterop.NumericValue condition, Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> trueBlock, Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> falseBlock)
    {
        // The condition must be a kind that ToBoolCell accepts. ClosureFactory.ToBlock turns the
        // bool cell into a container of blocks, and GetScalar takes its single element, giving a
        // block that yields a bool per transact.
        Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> conditionBlock = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool>>(global::QualetoInterop.ClosureFactory.ToBlock<bool>(global::QualetoInterop.Arithmetic.ToBoolCell(condition)));
        // Read the nested Map calls from the inside out. WrapperToDescriptor turns the branch's
        // NumericValue into a ProcessRef, DescriptorBlockSelector pulls the boxed block out of
        // that ProcessRef, and BlockFromHolder unboxes it. When trueBranch runs, it therefore
        // yields a plain Block over Transact and Unit.
        Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>> trueBranch = Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>(global::QualetoInterop.Arithmetic.BlockFromHolder.Instance, Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.ProcessRef, global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>>(global::QualetoInterop.Arithmetic.DescriptorBlockSelector.Instance, Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.NumericValue, global::QualetoInterop.ProcessRef>(global::QualetoInterop.Arithmetic.WrapperToDescriptor.Instance, trueBlock)));
        // The false branch has the same three-stage shape but uses its own singletons:
        // GenericToDescriptor, DescriptorHolderSelector and HolderToBlock. The explicit type
        // arguments on each Map must stay in step with these mappers: NumericValue to ProcessRef,
        // then to Boxed of Block, then to Block.
        Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>> falseBranch = Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>(global::QualetoInterop.Arithmetic.HolderToBlock.Instance, Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.ProcessRef, global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>>(global::QualetoInterop.Arithmetic.DescriptorHolderSelector.Instance, Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.NumericValue, global::QualetoInterop.ProcessRef>(global::QualetoInterop.Arithmetic.GenericToDescriptor.Instance, falseBlock)));
        // Both branches reach GuardedBlockProcess as simulations, not as evaluated blocks,
        // together with the already built condition block.
        Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit> block = new Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>(new Arithmetic.GuardedBlockProcess(conditionBlock, trueBranch, falseBranch));
        // Nesting order is Block, then Boxed, then ProcessRef, then NumericValue. This is the
        // inverse of the ProcessRef-to-Boxed-to-Block unpacking applied to each branch above, so a
        // SelectBlock result has the shape its own branch mappers expect.
        global::QualetoInterop.NumericValue result = global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessRef.Create(global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>>.Create(block)));
        // ConstantRunFunc is given the finished result. No new block is constructed when the
        // returned simulation runs, because construction already happened in the lines above.
        return new Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue>(new Arithmetic.ConstantRunFunc(result));
    }
    /// <summary>
    /// Coerces the queue to a block handle and the increment to an int cell, then wraps whatever
    /// ProcessBuilders.Enqueue returns. An argument of the wrong kind is left for the converters to
    /// deal with; this method adds no check of its own.
    /// </summary>
    public static global::QualetoInterop.NumericValue QueueBlock(global::QualetoInterop.NumericValue queue, global::QualetoInterop.NumericValue increment)
    {
        global::QualetoInterop.BlockHandle queueHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(queue);
        global::QualetoInterop.Cell<int> incrementCell = global::QualetoInterop.Arithmetic.ToIntCell(increment);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.Enqueue(queueHandle, incrementCell));
    }
    /// <summary>
    /// Same coercions as QueueBlock, with the decrement cell passed to ProcessBuilders.Dequeue
    /// instead.
    /// </summary>
    public static global::QualetoInterop.NumericValue DepartBlock(global::QualetoInterop.NumericValue queue, global::QualetoInterop.NumericValue decrement)
    {
        global::QualetoInterop.BlockHandle queueHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(queue);
        global::QualetoInterop.Cell<int> decrementCell = global::QualetoInterop.Arithmetic.ToIntCell(decrement);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.Dequeue(queueHandle, decrementCell));
    }
    /// <summary>
    /// Takes only the facility handle and passes it to ProcessBuilders.Seize.
    /// </summary>
    public static global::QualetoInterop.NumericValue SeizeBlock(global::QualetoInterop.NumericValue facility)
    {
        global::QualetoInterop.BlockHandle facilityHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(facility);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.Seize(facilityHandle));
    }
    /// <summary>
    /// The two flags are read as bool cells and the transfer target as a ProcessRef. transferName
    /// is passed unchanged to ProcessBuilders.SeizeWithHandler, alongside the facility handle.
    /// </summary>
    public static global::QualetoInterop.NumericValue PreemptBlockViaTransfer(global::QualetoInterop.NumericValue facility, global::QualetoInterop.NumericValue usePriority, global::QualetoInterop.NumericValue removeTransact, global::QualetoInterop.NumericValue transferBlock, string transferName)
    {
        global::QualetoInterop.BlockHandle facilityHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(facility);
        global::QualetoInterop.Cell<bool> priorityCell = global::QualetoInterop.Arithmetic.ToBoolCell(usePriority);
        global::QualetoInterop.Cell<bool> removeCell = global::QualetoInterop.Arithmetic.ToBoolCell(removeTransact);
        // The transfer target is the one argument here coerced to a ProcessRef instead of a handle
        // or cell, so it must carry a process reference.
        global::QualetoInterop.ProcessRef transferRef = global::QualetoInterop.Arithmetic.ToProcessRef(transferBlock);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.SeizeWithHandler(facilityHandle, priorityCell, removeCell, transferRef, transferName));
    }
    /// <summary>
    /// Takes the same facility handle and two bool flags as PreemptBlockViaTransfer but no transfer
    /// target, and calls ProcessBuilders.SeizeIf.
    /// </summary>
    public static global::QualetoInterop.NumericValue PreemptBlock(global::QualetoInterop.NumericValue facility, global::QualetoInterop.NumericValue usePriority, global::QualetoInterop.NumericValue removeTransact)
    {
        global::QualetoInterop.BlockHandle facilityHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(facility);
        global::QualetoInterop.Cell<bool> priorityCell = global::QualetoInterop.Arithmetic.ToBoolCell(usePriority);
        global::QualetoInterop.Cell<bool> removeCell = global::QualetoInterop.Arithmetic.ToBoolCell(removeTransact);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.SeizeIf(facilityHandle, priorityCell, removeCell));
    }
    /// <summary>
    /// Takes a single facility handle and passes it to ProcessBuilders.Release.
    /// </summary>
    public static global::QualetoInterop.NumericValue ReleaseBlock(global::QualetoInterop.NumericValue facility)
    {
        global::QualetoInterop.BlockHandle facilityHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(facility);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.Release(facilityHandle));
    }
    /// <summary>
    /// Takes a single facility handle and passes it to ProcessBuilders.Preempt.
    /// </summary>
    public static global::QualetoInterop.NumericValue ReturnBlock(global::QualetoInterop.NumericValue facility)
    {
        global::QualetoInterop.BlockHandle facilityHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(facility);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.Preempt(facilityHandle));
    }
    /// <summary>
    /// The storage must resolve to a block handle and the count to an int cell; both go to
    /// ProcessBuilders.Store.
    /// </summary>
    public static global::QualetoInterop.NumericValue EnterBlock(global::QualetoInterop.NumericValue storage, global::QualetoInterop.NumericValue count)
    {
        global::QualetoInterop.BlockHandle storageHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(storage);
        global::QualetoInterop.Cell<int> countCell = global::QualetoInterop.Arithmetic.ToIntCell(count);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.Store(storageHandle, countCell));
    }
    /// <summary>
    /// Same coercions as EnterBlock, passed to ProcessBuilders.Retrieve.
    /// </summary>
    public static global::QualetoInterop.NumericValue LeaveBlock(global::QualetoInterop.NumericValue storage, global::QualetoInterop.NumericValue count)
    {
        global::QualetoInterop.BlockHandle storageHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(storage);
        global::QualetoInterop.Cell<int> countCell = global::QualetoInterop.Arithmetic.ToIntCell(count);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.Retrieve(storageHandle, countCell));
    }
    /// <summary>
    /// Passes a count cell and a simulation of target blocks to ProcessBuilders.Fork.
    /// </summary>
    public static global::QualetoInterop.NumericValue SplitBlock(global::QualetoInterop.NumericValue count, Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> blocks)
    {
        global::QualetoInterop.Cell<int> countCell = global::QualetoInterop.Arithmetic.ToIntCell(count);
        // RunResultMapper converts each NumericValue the simulation yields into a ProcessRef. The
        // simulation itself is only composed here, not run.
        Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> blockRefs = Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.NumericValue, global::QualetoInterop.ProcessRef>(global::QualetoInterop.Arithmetic.RunResultMapper.Instance, blocks);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.Fork(countCell, blockRefs));
    }
    /// <summary>
    /// Takes only a count, read as an int cell, and passes it to ProcessBuilders.IntSourceBlock.
    /// </summary>
    public static global::QualetoInterop.NumericValue AssembleBlock(global::QualetoInterop.NumericValue count)
    {
        global::QualetoInterop.Cell<int> countCell = global::QualetoInterop.Arithmetic.ToIntCell(count);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.IntSourceBlock(countCell));
    }
    /// <summary>
    /// Same single int-cell coercion as AssembleBlock, but the cell goes to
    /// ProcessBuilders.AwaitIntBlock.
    /// </summary>
    public static global::QualetoInterop.NumericValue GatherBlock(global::QualetoInterop.NumericValue count)
    {
        global::QualetoInterop.Cell<int> countCell = global::QualetoInterop.Arithmetic.ToIntCell(count);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.AwaitIntBlock(countCell));
    }
    /// <summary>
    /// The chain argument is resolved to a block handle and passed to
    /// ProcessBuilders.MatchChainBlock.
    /// </summary>
    public static global::QualetoInterop.NumericValue MatchChainBlock(global::QualetoInterop.NumericValue matchChain)
    {
        global::QualetoInterop.BlockHandle chainHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(matchChain);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.MatchChainBlock(chainHandle));
    }
    /// <summary>
    /// The signal goes through ToAwaitSignal rather than a cell converter, so it must be a
    /// NumericValue case that converter accepts.
    /// </summary>
    public static global::QualetoInterop.NumericValue AwaitBlock(global::QualetoInterop.NumericValue signal)
    {
        global::QualetoInterop.AwaitSignal signalValue = global::QualetoInterop.Arithmetic.ToAwaitSignal(signal);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.AwaitSignalBlock(signalValue));
    }
    /// <summary>
    /// attributeName is passed through as given to ProcessBuilders.AwaitAssignSignalBlock, along
    /// with the converted signal.
    /// </summary>
    public static global::QualetoInterop.NumericValue AwaitAssignBlock(string attributeName, global::QualetoInterop.NumericValue signal)
    {
        global::QualetoInterop.AwaitSignal signalValue = global::QualetoInterop.Arithmetic.ToAwaitSignal(signal);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.AwaitAssignSignalBlock(attributeName, signalValue));
    }
    /// <summary>
    /// Uses BlockComposer.FromLinkChain rather than ProcessBuilders, with the chain resolved to a
    /// block handle.
    /// </summary>
    public static global::QualetoInterop.NumericValue LinkBlock(global::QualetoInterop.NumericValue linkChain)
    {
        global::QualetoInterop.BlockHandle chainHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(linkChain);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.BlockComposer.FromLinkChain(chainHandle));
    }
    public static global::QualetoInterop.NumericValue LinkBlockByPriority(global::QualetoInterop.NumericValue linkChain, global::QualetoInterop.NumericValue priority)
    {
        global::QualetoInterop.BlockHandle chainHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(linkChain);
        global::QualetoInterop.Cell<double> priorityCell = global::QualetoInterop.Arithmetic.ToDoubleCell(priority);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.BlockComposer.LinkWithDelay(chainHandle, priorityCell));
    }
    /// <summary>
    /// The target simulation is mapped through RunResultMapperAlt into a simulation of ProcessRef,
    /// then handed with the chain handle to ProcessBuilders.LinkChainBlock.
    /// </summary>
    public static global::QualetoInterop.NumericValue UnlinkBlock(global::QualetoInterop.NumericValue linkChain, Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> target)
    {
        global::QualetoInterop.BlockHandle chainHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(linkChain);
        Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> targetRef = Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.NumericValue, global::QualetoInterop.ProcessRef>(global::QualetoInterop.Arithmetic.RunResultMapperAlt.Instance, target);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.LinkChainBlock(chainHandle, targetRef));
    }
    /// <summary>
    /// Passes the chain handle, a target simulation mapped by RunResultMapperSecond, and a bool
    /// predicate cell to ProcessBuilders.LinkChainConditionBlock.
    /// </summary>
    public static global::QualetoInterop.NumericValue UnlinkBlockByPredicate(global::QualetoInterop.NumericValue linkChain, Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> target, global::QualetoInterop.NumericValue predicate)
    {
        global::QualetoInterop.BlockHandle chainHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(linkChain);
        Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> targetRef = Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.NumericValue, global::QualetoInterop.ProcessRef>(global::QualetoInterop.Arithmetic.RunResultMapperSecond.Instance, target);
        global::QualetoInterop.Cell<bool> predicateCell = global::QualetoInterop.Arithmetic.ToBoolCell(predicate);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.LinkChainConditionBlock(chainHandle, targetRef, predicateCell));
    }
    /// <summary>
    /// Calls the same LinkChainConditionBlock name as UnlinkBlockByPredicate, with a Cell of int in
    /// the third position. The binding depends on that static cell type, so swapping ToIntCell for
    /// another converter changes which method is called or stops the call compiling.
    /// </summary>
    public static global::QualetoInterop.NumericValue UnlinkBlockN(global::QualetoInterop.NumericValue linkChain, Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> target, global::QualetoInterop.NumericValue count)
    {
        global::QualetoInterop.BlockHandle chainHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(linkChain);
        // The target simulation is mapped through the GToDConverter singleton into a simulation of
        // ProcessRef.
        Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> targetRef = Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.NumericValue, global::QualetoInterop.ProcessRef>(global::QualetoInterop.Arithmetic.GToDConverter.Instance, target);
        global::QualetoInterop.Cell<int> countCell = global::QualetoInterop.Arithmetic.ToIntCell(count);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.LinkChainConditionBlock(chainHandle, targetRef, countCell));
    }
    /// <summary>
    /// The counter is resolved to a block handle and passed to
    /// ProcessBuilders.TransactCounterBlock.
    /// </summary>
    public static global::QualetoInterop.NumericValue CountBlock(global::QualetoInterop.NumericValue counter)
    {
        global::QualetoInterop.BlockHandle counterHandle = global::QualetoInterop.Arithmetic.ToBlockHandle(counter);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.TransactCounterBlock(counterHandle));
    }
    /// <summary>
    /// Each argument is coerced differently. The timeout is read as a double cell, the guarded
    /// block as a BlockNode, and the timeout branch as a simulation mapped to ProcessRef. All three
    /// go to ProcessBuilders.WaitDoubleBlock.
    /// </summary>
    public static global::QualetoInterop.NumericValue TimeoutBlock(global::QualetoInterop.NumericValue timeout, global::QualetoInterop.NumericValue block, Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> timeoutBlock)
    {
        global::QualetoInterop.Cell<double> timeoutCell = global::QualetoInterop.Arithmetic.ToDoubleCell(timeout);
        // ToBlockNode is used only here, so the block argument must be a NumericValue case that
        // this converter accepts rather than a ProcessRef.
        global::QualetoInterop.BlockNode blockNode = global::QualetoInterop.Arithmetic.ToBlockNode(block);
        Simulation.Qualeto.Simulation<global::QualetoInterop.ProcessRef> timeoutRef = Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.NumericValue, global::QualetoInterop.ProcessRef>(global::QualetoInterop.Arithmetic.GToDForwarder.Instance, timeoutBlock);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.ProcessBuilders.WaitDoubleBlock(timeoutCell, blockNode, timeoutRef));
    }
    /// <summary>
    /// Each Create method takes a ModelFactory simulation yielding a BlockHandle and maps it to
    /// NumericValue through its own numbered GToGMapper singleton. Nothing is run at this call; the
    /// handle is produced when the returned simulation runs.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateQueue()
    {
        return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper1.Instance, global::QualetoInterop.ModelFactory.QueueSimulation());
    }
    /// <summary>
    /// Lifts ModelFactory.FacilitySimulation through GToGMapper2.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateFacility()
    {
        return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper2.Instance, global::QualetoInterop.ModelFactory.FacilitySimulation());
    }
    /// <summary>
    /// Lifts ModelFactory.MatchChainSimulation through GToGMapper3.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateLinkChainFIFO()
    {
        return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper3.Instance, global::QualetoInterop.ModelFactory.MatchChainSimulation());
    }
    /// <summary>
    /// Lifts ModelFactory.TransactCounterSimulation through GToGMapper4.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateLinkChainLIFO()
    {
        return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper4.Instance, global::QualetoInterop.ModelFactory.TransactCounterSimulation());
    }
    /// <summary>
    /// Lifts ModelFactory.LinkChainSimulation through GToGMapper5.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateLinkChainSIRO()
    {
        return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper5.Instance, global::QualetoInterop.ModelFactory.LinkChainSimulation());
    }
    /// <summary>
    /// Lifts ModelFactory.RefIntSimulation through GToGMapper6.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateLinkChainByPriorities()
    {
        return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper6.Instance, global::QualetoInterop.ModelFactory.RefIntSimulation());
    }
    /// <summary>
    /// Lifts ModelFactory.StorageSimulation through GToGMapper7.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateMatchChain()
    {
        return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper7.Instance, global::QualetoInterop.ModelFactory.StorageSimulation());
    }
    /// <summary>
    /// Lifts ModelFactory.RefDoubleSimulation through GToGMapper8.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateTransactCounter()
    {
        return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper8.Instance, global::QualetoInterop.ModelFactory.RefDoubleSimulation());
    }
    /// <summary>
    /// Creates a reference seeded from the initial value, dispatching on its runtime NumericValue
    /// case. Each case reads its cell into a plain value now, through ClosureFactory.ToConstant
    /// followed by GetScalar. It then asks ModelFactory for a reference holding that value and
    /// lifts the resulting handle simulation with a mapper specific to that case.
    /// </summary>
    public static Simulation.Qualeto.Simulation<global::QualetoInterop.NumericValue> CreateReferenceComputation(global::QualetoInterop.NumericValue initialValue)
    {
        switch (initialValue)
        {
            case global::QualetoInterop.NumericValue.IntValue intValue:
            {
                // An IntValue goes to the dedicated ModelFactory.CreateIntRef. Every other
                // accepted case uses the generic CreateRef with its own element type.
                global::QualetoInterop.Cell<int> intCell = intValue.Item;
                return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper9.Instance, global::QualetoInterop.ModelFactory.CreateIntRef(global::QualetoInterop.ArrayOps.GetScalar<int>(global::QualetoInterop.ClosureFactory.ToConstant<int>(intCell))));
            }
            case global::QualetoInterop.NumericValue.DoubleValue doubleValue:
            {
                global::QualetoInterop.Cell<double> doubleCell = doubleValue.Item;
                // A DoubleValue cell is read into a plain double and passed to the generic
                // CreateRef; GToGMapper10 lifts the handle.
                return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper10.Instance, global::QualetoInterop.ModelFactory.CreateRef(global::QualetoInterop.ArrayOps.GetScalar<double>(global::QualetoInterop.ClosureFactory.ToConstant<double>(doubleCell))));
            }
            case global::QualetoInterop.NumericValue.SamplingStatsIntValue samplingIntValue:
            {
                global::QualetoInterop.Cell<Simulation.Qualeto.SamplingStats<int>> samplingIntCell = samplingIntValue.Item;
                // For SamplingStats of int, the whole statistics value read from the cell becomes
                // the reference's initial content.
                return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper11.Instance, global::QualetoInterop.ModelFactory.CreateRef(global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.SamplingStats<int>>(global::QualetoInterop.ClosureFactory.ToConstant<Simulation.Qualeto.SamplingStats<int>>(samplingIntCell))));
            }
            case global::QualetoInterop.NumericValue.SamplingStatsDoubleValue samplingDoubleValue:
            {
                global::QualetoInterop.Cell<Simulation.Qualeto.SamplingStats<double>> samplingDoubleCell = samplingDoubleValue.Item;
                // Same as the int statistics case, but with SamplingStats of double and
                // GToGMapper12.
                return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper12.Instance, global::QualetoInterop.ModelFactory.CreateRef(global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.SamplingStats<double>>(global::QualetoInterop.ClosureFactory.ToConstant<Simulation.Qualeto.SamplingStats<double>>(samplingDoubleCell))));
            }
            case global::QualetoInterop.NumericValue.TimingStatsIntValue timingIntValue:
            {
                global::QualetoInterop.Cell<Simulation.Qualeto.TimingStats<int>> timingIntCell = timingIntValue.Item;
                // TimingStats of int follows the same read, create and lift steps, with
                // GToGMapper13.
                return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper13.Instance, global::QualetoInterop.ModelFactory.CreateRef(global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.TimingStats<int>>(global::QualetoInterop.ClosureFactory.ToConstant<Simulation.Qualeto.TimingStats<int>>(timingIntCell))));
            }
            case global::QualetoInterop.NumericValue.TimingStatsDoubleValue timingDoubleValue:
            {
                global::QualetoInterop.Cell<Simulation.Qualeto.TimingStats<double>> timingDoubleCell = timingDoubleValue.Item;
                // TimingStats of double uses GToGMapper14; this is the last accepted case.
                return Simulation.Qualeto.SimulationModule.Map<global::QualetoInterop.BlockHandle, global::QualetoInterop.NumericValue>(global::QualetoInterop.Arithmetic.GToGMapper14.Instance, global::QualetoInterop.ModelFactory.CreateRef(global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.TimingStats<double>>(global::QualetoInterop.ClosureFactory.ToConstant<Simulation.Qualeto.TimingStats<double>>(timingDoubleCell))));
            }
            // Any other NumericValue case ends here, for example a handle or a process reference.
            // A null argument also lands here, because C# type patterns never match null.
            default:
            {
                // The message lists the six accepted kinds, naming the double-based variants as
                // float.
                global::QualetoInterop.NumericException error = new global::QualetoInterop.NumericException("Expected a value of one of the following types: int, float, SamplingStats<int>, SamplingStats<float>, TimingStats<int> or TimingStats<float>");
                throw error;
            }
        }
    }
    /// <summary>
    /// Resolves the facility handle to its definition, then gets from GetFacilityInterrupted a
    /// function from a transact to an Eventive of bool. That function is boxed and wrapped as a
    /// Cell of bool, so the value is computed for each transact when the expression is evaluated,
    /// not at this call. The other facility expressions below follow the same steps and differ only
    /// in the getter and the cell type.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityInterruptedBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<bool>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<bool>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityInterrupted<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The getter yields an int per transact, so the result is an int-cell NumericValue.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityCountBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<int>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<int>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityCount<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The getter yields TimingStats of int, giving a NumericValue of the TimingStatsInt kind, not
    /// a plain int.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityCountStatsBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<Simulation.Qualeto.TimingStats<int>>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityCountStats<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The getter is GetFacilityCaptureCount, and the result is an int cell.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityCaptureCountBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<int>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<int>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityCaptureCount<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The getter is GetFacilityUtilisationCount, and the result is an int cell.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityUtilisationCountBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<int>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<int>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityUtilisationCount<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The statistics counterpart of the utilisation count, wrapped as a Cell of TimingStats of
    /// int.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityUtilisationCountStatsBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<Simulation.Qualeto.TimingStats<int>>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityUtilisationCountStats<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The length is read through GetFacilityQueueCount, and the result is an int cell.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityQueueLengthBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<int>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<int>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityQueueCount<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The statistics counterpart of the queue length, wrapped as a Cell of TimingStats of int.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityQueueLengthStatsBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<Simulation.Qualeto.TimingStats<int>>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityQueueCountStats<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The total wait time is a double, so this returns a double cell, unlike the int-valued counts
    /// above.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityTotalWaitTimeBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<double>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<double>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityTotalWaitTime<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The wait time comes back as SamplingStats of double rather than TimingStats, which gives a
    /// different NumericValue case from the count statistics.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityWaitTimeBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<Simulation.Qualeto.SamplingStats<double>>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityWaitTime<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// The total holding time is a double-valued per-transact function, like the total wait time.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityTotalHoldingTimeBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<double>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<double>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityTotalHoldingTime<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// Holding time uses SamplingStats of double, mirroring the wait-time expression.
    /// </summary>
    public static global::QualetoInterop.NumericValue FacilityHoldingTimeBlockExpression(global::QualetoInterop.NumericValue facility)
    {
        Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>> facilityValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(global::QualetoInterop.ModelFactory.GetFacilityDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(facility)));
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<Simulation.Qualeto.SamplingStats<double>>.Create(global::QualetoInterop.Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>>>>.Create(global::QualetoInterop.Arithmetic.GetFacilityHoldingTime<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(facilityValue))));
    }
    /// <summary>
    /// Unlike the facility expressions, this reads the storage capacity once, at this call, and
    /// stores it as a boxed constant.
    /// </summary>
    public static global::QualetoInterop.NumericValue StorageCapacityExpression(global::QualetoInterop.NumericValue storage)
    {
        Simulation.Qualeto.Blocks.Storage storageValue = global::QualetoInterop.ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Storage>(global::QualetoInterop.ModelFactory.GetStorageDefinition(global::QualetoInterop.Arithmetic.ToBlockHandle(storage)));
        // StorageModule.Capacity is applied to the resolved definition immediately, so the
        // returned cell holds this int rather than a per-transact function.
        int capacity = Simulation.Qualeto.Blocks.StorageModule.Capacity(storageValue);
        return global::QualetoInterop.NumericValue.Wrap(global::QualetoInterop.Cell<int>.Create(global::QualetoInterop.Boxed<int>.Create(capacity)));
    }
}
