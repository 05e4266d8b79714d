/*
 * Builds simulation block nodes for a process definition by passing unwrapped inputs to ArrayOps,
 * ClosureFactory, SimulationModule and several singleton factories. Each result is wrapped again
 * with BlockNode.Create or Cell<int>.Create. Every node holds a Boxed block that maps a Transact
 * over a string-to-object map to the same Transact type. Methods that take a resource first test
 * the BlockHandle's runtime subtype and throw DefinitionError if it is the wrong kind. None of
 * these methods reads or writes a field; each builds a new node from its arguments alone.
 */
using System.Collections.Generic;
using System.Linq;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace QualetoInterop
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    [global::Microsoft.FSharp.Core.CompilationRepresentation(global::Microsoft.FSharp.Core.CompilationRepresentationFlags.ModuleSuffix)]
    [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
    public static partial class ProcessBuilders
    {
        /// <summary>
        /// Returns the boxed block inside a node unchanged, for callers that need the raw library
        /// value rather than the BlockNode wrapper.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> ToBlock(BlockNode node)
        {
            return node.Value;
        }

        /// <summary>
        /// Projects every node to its Value in array order and passes that array, together with
        /// count, to ArrayOps.CombineAll. For example, nodes {a, b} become {a.Value, b.Value}. A
        /// null array throws NullReferenceException at the Length check.
        /// </summary>
        public static BlockNode Sequence(int count, BlockNode[] nodes)
        {
            // An empty array is rejected here with a DefinitionError before CombineAll ever
            // receives it.
            if (nodes.Length == 0)
            {
                throw new DefinitionError("The array has zero length.");
            }
        
            // The LINQ Select keeps the element order, so the position of each node in the
            // combined result matches its position in nodes.
            return BlockNode.Create(ArrayOps.CombineAll<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(count, nodes.Select(x => x.Value).ToArray()));
        }

        /// <summary>
        /// Passes the node's boxed block and index to ArrayOps.GetElement and wraps the returned
        /// block as a new node. Any range check on index is left to GetElement.
        /// </summary>
        public static BlockNode Replicate(BlockNode node, int index)
        {
            return BlockNode.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(node.Value, index));
        }

        /// <summary>
        /// Wraps the result of ArrayOps.GetStartIndices for the whole node in a Cell&lt;int&gt;.
        /// The overload below does the same for one index through GetStartIndexAt.
        /// </summary>
        public static Cell<int> CountItems(BlockNode node)
        {
            return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(node.Value));
        }

        /// <summary>
        /// Same as the single-argument overload, but asks GetStartIndexAt for the value at index
        /// instead of the whole-node value.
        /// </summary>
        public static Cell<int> CountItems(BlockNode node, int index)
        {
            return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(node.Value, index));
        }

        /// <summary>
        /// Wraps ArrayOps.GetEndIndices for the node in a Cell&lt;int&gt;. The indexed overload
        /// below uses GetEndIndexAt instead.
        /// </summary>
        public static Cell<int> MeasureItems(BlockNode node)
        {
            return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(node.Value));
        }

        public static Cell<int> MeasureItems(BlockNode node, int index)
        {
            return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(node.Value, index));
        }

        /// <summary>
        /// Wraps ArrayOps.GetLowerBounds for the node in a Cell&lt;int&gt;. The indexed overload
        /// below uses GetLowerBoundAt instead.
        /// </summary>
        public static Cell<int> CountEvents(BlockNode node)
        {
            return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(node.Value));
        }

        public static Cell<int> CountEvents(BlockNode node, int index)
        {
            return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(node.Value, index));
        }

        /// <summary>
        /// Unlike the Cell-returning queries above, this returns a plain int straight from
        /// ArrayOps.GetCount.
        /// </summary>
        public static int Size(BlockNode node)
        {
            return ArrayOps.GetCount<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(node.Value);
        }

        /// <summary>
        /// Boxes BlockModule.Identity for the transact type, giving a node whose block maps the
        /// transact type to itself.
        /// </summary>
        public static BlockNode Empty()
        {
            return BlockNode.Create(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>.Create(BlockModule.Identity<Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>()));
        }

        /// <summary>
        /// Pairs first.Value with second.Value through Map2Array, using BlockComposer.Instance as
        /// the pairing function. The argument order is passed through unchanged, so swapping first
        /// and second changes which block BlockComposer receives in each position.
        /// </summary>
        public static BlockNode Compose(BlockNode first, BlockNode second)
        {
            return BlockNode.Create(ArrayOps.Map2Array<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(BlockComposer.Instance, first.Value, second.Value));
        }

        /// <summary>
        /// Turns count into an int-valued block with ClosureFactory.ToBlock and pairs it with the
        /// queue through Map2Array and EnqueueFunc.Instance.
        /// </summary>
        public static BlockNode Enqueue(BlockHandle handle, Cell<int> count)
        {
            // A null handle also fails this type pattern, so it ends in the DefinitionError below
            // rather than a NullReferenceException.
            if (handle is BlockHandle.QueueResource queue)
            {
                return BlockNode.Create(ArrayOps.Map2Array<Queue, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(EnqueueFunc.Instance, queue.Queue, ClosureFactory.ToBlock<int>(count)));
            }
            else
            {
                throw new DefinitionError("Expected the queue entity.");
            }
        }

        /// <summary>
        /// Built the same way as Enqueue, except that the queue and count block are paired through
        /// DequeueFunc.Instance.
        /// </summary>
        public static BlockNode Dequeue(BlockHandle handle, Cell<int> count)
        {
            if (handle is BlockHandle.QueueResource queue)
            {
                return BlockNode.Create(ArrayOps.Map2Array<Queue, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(DequeueFunc.Instance, queue.Queue, ClosureFactory.ToBlock<int>(count)));
            }
            else
            {
                throw new DefinitionError("Expected the queue entity.");
            }
        }

        /// <summary>
        /// Maps FacilityBlockFactory.Instance over the facility held by the handle. Any handle that
        /// is not a FacilityResource, including null, throws DefinitionError.
        /// </summary>
        public static BlockNode Seize(BlockHandle handle)
        {
            if (handle is BlockHandle.FacilityResource facility)
            {
                return BlockNode.Create(ArrayOps.MapArray<Facility<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(FacilityBlockFactory.Instance, facility.Facility));
            }
            else
            {
                throw new DefinitionError("Expected the facility entity.");
            }
        }

        /// <summary>
        /// Unlike Seize, this builds one block directly instead of mapping over an array. It
        /// reduces the facility, both condition blocks and the handler's block to scalars with
        /// ArrayOps.GetScalar. It then passes them, with label first, to a FacilityBlockRunner.
        /// </summary>
        public static BlockNode SeizeWithHandler(BlockHandle handle, Cell<bool> firstCondition, Cell<bool> secondCondition, ProcessRef handler, string label)
        {
            if (handle is BlockHandle.FacilityResource facility)
            {
                // Each GetScalar call runs before the FacilityBlockRunner is constructed, so a
                // failure while extracting any scalar stops construction of the node.
                return BlockNode.Create(Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>.Create(new Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(new FacilityBlockRunner(label, ArrayOps.GetScalar<Facility<FSharpMap<string, object>>>(facility.Facility), ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, bool>>(ClosureFactory.ToBlock<bool>(firstCondition)), ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, bool>>(ClosureFactory.ToBlock<bool>(secondCondition)), ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, Unit>>(handler.Block)))));
            }
            else
            {
                throw new DefinitionError("Expected the facility entity.");
            }
        }

        /// <summary>
        /// Works like SeizeWithHandler, but without a handler or label. The scalar facility and the
        /// two condition blocks go to a FacilityBlockProcessor.
        /// </summary>
        public static BlockNode SeizeIf(BlockHandle handle, Cell<bool> firstCondition, Cell<bool> secondCondition)
        {
            if (handle is BlockHandle.FacilityResource facility)
            {
                return BlockNode.Create(Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>.Create(new Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>(new FacilityBlockProcessor(ArrayOps.GetScalar<Facility<FSharpMap<string, object>>>(facility.Facility), ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, bool>>(ClosureFactory.ToBlock<bool>(firstCondition)), ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, bool>>(ClosureFactory.ToBlock<bool>(secondCondition))))));
            }
            else
            {
                throw new DefinitionError("Expected the facility entity.");
            }
        }

        /// <summary>
        /// Maps FacilitySeizeBlockFactory.Instance over the handle's facility. Handles of any other
        /// kind throw DefinitionError.
        /// </summary>
        public static BlockNode Release(BlockHandle handle)
        {
            if (handle is BlockHandle.FacilityResource facility)
            {
                return BlockNode.Create(ArrayOps.MapArray<Facility<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(FacilitySeizeBlockFactory.Instance, facility.Facility));
            }
            else
            {
                throw new DefinitionError("Expected the facility entity.");
            }
        }

        /// <summary>
        /// Maps FacilityReleaseBlockFactory.Instance over the handle's facility. Handles of any
        /// other kind throw DefinitionError.
        /// </summary>
        public static BlockNode Preempt(BlockHandle handle)
        {
            if (handle is BlockHandle.FacilityResource facility)
            {
                return BlockNode.Create(ArrayOps.MapArray<Facility<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(FacilityReleaseBlockFactory.Instance, facility.Facility));
            }
            else
            {
                throw new DefinitionError("Expected the facility entity.");
            }
        }

        /// <summary>
        /// Pairs the handle's storage with the int block made from count, using
        /// StorageBlockFactory.Instance through Map2Array.
        /// </summary>
        public static BlockNode Store(BlockHandle handle, Cell<int> count)
        {
            if (handle is BlockHandle.StorageResource storage)
            {
                return BlockNode.Create(ArrayOps.Map2Array<Storage, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(StorageBlockFactory.Instance, storage.Storage, ClosureFactory.ToBlock<int>(count)));
            }
            else
            {
                throw new DefinitionError("Expected the storage entity.");
            }
        }

        /// <summary>
        /// Same shape as Store, but the storage and count block are paired through
        /// RetrieveFunc.Instance.
        /// </summary>
        public static BlockNode Retrieve(BlockHandle handle, Cell<int> count)
        {
            if (handle is BlockHandle.StorageResource storage)
            {
                return BlockNode.Create(ArrayOps.Map2Array<Storage, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, int>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(RetrieveFunc.Instance, storage.Storage, ClosureFactory.ToBlock<int>(count)));
            }
            else
            {
                throw new DefinitionError("Expected the storage entity.");
            }
        }

        /// <summary>
        /// Turns a simulation of process references into a simulation of plain blocks. It then maps
        /// a BlockMapper holding that simulation over the int block built from count.
        /// </summary>
        public static BlockNode Fork(Cell<int> count, Simulation.Qualeto.Simulation<ProcessRef> process)
        {
            // The inner Map runs first: BlockSlotSelector picks a boxed block from each
            // ProcessRef, and the outer Map's BlockUnwrapper then removes the Boxed wrapper.
            Simulation.Qualeto.Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> blocks = SimulationModule.Map<Boxed<Block<Transact<FSharpMap<string, object>>, Unit>>, Block<Transact<FSharpMap<string, object>>, Unit>>(BlockUnwrapper.Instance, SimulationModule.Map<ProcessRef, Boxed<Block<Transact<FSharpMap<string, object>>, Unit>>>(BlockSlotSelector.Instance, process));
            // The BlockMapper is created once per call and captures the blocks simulation, so each
            // Fork node carries its own mapper.
            return BlockNode.Create(ArrayOps.MapArray<Block<Transact<FSharpMap<string, object>>, int>, Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>>(new BlockMapper(blocks), ClosureFactory.ToBlock<int>(count)));
        }
    }
}
