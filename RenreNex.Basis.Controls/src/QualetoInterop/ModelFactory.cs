/*
 * Converts between BlockHandle, whose Tag 0 to 11 selects one of twelve kinds of boxed model
 * value, and the typed Boxed values and helper results built from them. Typed getters check the
 * tag and unwrap, throwing DefinitionError on a mismatch. The slot, index, bound and count helpers
 * switch on the tag only to pass the right type argument to ArrayOps, and ResultSourceFor also
 * switches on the Boxed shape. CombineArray folds CombineStates over its items so all share one
 * kind before merging them. The nested function classes wrap each kind as a
 * Simulation<BlockHandle>, returning a fixed handle, binding a source simulation, or rebuilding
 * state through the Create*State methods on every run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace QualetoInterop
{
    [RequireQualifiedAccess]
    public static partial class ModelFactory
    {
        /// <summary>
        /// Tag 0 is the queue kind, the same pairing every switch in this class uses. Any other tag
        /// raises DefinitionError instead of letting the cast fail, so callers such as CombineArray
        /// see one error type for a wrong kind. Example: a handle made from a Storage carries tag 2
        /// and throws "Expected the queue definition." rather than an InvalidCastException.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Blocks.Queue> GetQueueDefinition(BlockHandle source)
        {
            if (source.Tag != 0)
            {
                DefinitionError error = new DefinitionError("Expected the queue definition.");
                throw error;
            }
            // The cast depends on tag 0 belonging to BlockHandle.QueueResource, which is what the
            // check above relies on.
            return ((BlockHandle.QueueResource)source).Item;
        }

        /// <summary>
        /// Tag 1 is the facility kind, whose facility is parameterised by an FSharpMap&lt;string,
        /// object&gt;. A handle of any other kind throws DefinitionError before the cast is tried.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> GetFacilityDefinition(BlockHandle source)
        {
            if (source.Tag != 1)
            {
                DefinitionError error = new DefinitionError("Expected the facility definition.");
                throw error;
            }
            return ((BlockHandle.FacilityResource)source).Item;
        }

        /// <summary>
        /// Tag 2 is the storage kind. The check mirrors the queue getter, so a caller can pass any
        /// handle and get either the boxed storage or a DefinitionError naming the expected kind.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Blocks.Storage> GetStorageDefinition(BlockHandle source)
        {
            if (source.Tag != 2)
            {
                DefinitionError error = new DefinitionError("Expected the storage definition.");
                throw error;
            }
            return ((BlockHandle.StorageResource)source).Item;
        }

        /// <summary>
        /// Tag 3 is the match chain kind. ResultSourceFor treats this kind specially and never
        /// unwraps it, but CombineArray and the index helpers still use it through this getter or
        /// the matching switch case.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Blocks.MatchChain> GetMatchChainDefinition(BlockHandle source)
        {
            if (source.Tag != 3)
            {
                DefinitionError error = new DefinitionError("Expected the match chain definition.");
                throw error;
            }
            return ((BlockHandle.MatchChainState)source).Item;
        }

        /// <summary>
        /// Tag 5 belongs to the transact counter and tag 4 to the link chain, so these two getters
        /// do not run in tag order. Any new kind or renumbering must keep these numbers in step
        /// with every switch below, or the casts there will fail.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Blocks.TransactCounter> GetTransactCounterDefinition(BlockHandle source)
        {
            if (source.Tag != 5)
            {
                DefinitionError error = new DefinitionError("Expected the transact counter definition.");
                throw error;
            }
            return ((BlockHandle.TransactCounterState)source).Item;
        }

        /// <summary>
        /// Tag 4 is the link chain kind, parameterised by the same map type as the facility. A
        /// mismatch throws DefinitionError with the link-chain message.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> GetLinkChainDefinition(BlockHandle source)
        {
            if (source.Tag != 4)
            {
                DefinitionError error = new DefinitionError("Expected the link chain definition.");
                throw error;
            }
            return ((BlockHandle.LinkChainEntity)source).Item;
        }

        /// <summary>
        /// Tags 6 to 11 are the Ref cell kinds. This getter accepts only tag 6, the Ref&lt;int&gt;
        /// cell, and an error for a Ref&lt;double&gt; handle (tag 7) names Ref&lt;int&gt;.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Ref<int>> GetRefIntDefinition(BlockHandle source)
        {
            if (source.Tag != 6)
            {
                DefinitionError error = new DefinitionError("Expected the Ref<int> definition.");
                throw error;
            }
            return ((BlockHandle.IntRefCell)source).Item;
        }

        /// <summary>
        /// Tag 7 is the Ref&lt;double&gt; cell. Its error message says float, the F# name for
        /// double, so the message and the C# type differ only in spelling.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Ref<double>> GetRefDoubleDefinition(BlockHandle source)
        {
            if (source.Tag != 7)
            {
                DefinitionError error = new DefinitionError("Expected the Ref<float> definition.");
                throw error;
            }
            return ((BlockHandle.DoubleRefCell)source).Item;
        }

        /// <summary>
        /// Tag 8 holds a Ref of int sampling statistics. As with the other Ref getters, the Boxed
        /// wrapper may hold a single cell or an array of cells, and this method returns whichever
        /// it is without checking the shape.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> GetRefSamplingIntDefinition(BlockHandle source)
        {
            if (source.Tag != 8)
            {
                DefinitionError error = new DefinitionError("Expected the Ref<SamplingStats<int>> definition.");
                throw error;
            }
            return ((BlockHandle.IntSamplingStatsRefComputation)source).Item;
        }

        /// <summary>
        /// Tag 9 holds a Ref of double sampling statistics. The message again uses float for
        /// double.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> GetRefSamplingDoubleDefinition(BlockHandle source)
        {
            if (source.Tag != 9)
            {
                DefinitionError error = new DefinitionError("Expected the Ref<SamplingStats<float>> definition.");
                throw error;
            }
            return ((BlockHandle.DoubleSamplingStatsRefComputation)source).Item;
        }

        /// <summary>
        /// Tag 10 holds a Ref of int timing statistics. It is used by CombineArray when the folded
        /// kind is tag 10.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> GetRefTimingIntDefinition(BlockHandle source)
        {
            if (source.Tag != 10)
            {
                DefinitionError error = new DefinitionError("Expected the Ref<TimingStats<int>> definition.");
                throw error;
            }
            return ((BlockHandle.IntTimingStatsRefComputation)source).Item;
        }

        /// <summary>
        /// Tag 11 is the last kind, a Ref of double timing statistics. No tag above 11 is accepted
        /// by any getter.
        /// </summary>
        public static Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> GetRefTimingDoubleDefinition(BlockHandle source)
        {
            if (source.Tag != 11)
            {
                DefinitionError error = new DefinitionError("Expected the Ref<TimingStats<float>> definition.");
                throw error;
            }
            return ((BlockHandle.DoubleTimingStatsRefComputation)source).Item;
        }

        /// <summary>
        /// This is a kind check, not a merge. When both handles carry the same tag the first is
        /// returned unchanged and the second is dropped; otherwise DefinitionError is thrown.
        /// Example: two queue handles give back the first queue; a Ref&lt;int&gt; (tag 6) with a
        /// Ref&lt;double&gt; (tag 7) throws. CompilationArgumentCounts marks the two parameters as
        /// separate curried groups for F# callers.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static BlockHandle CombineStates(BlockHandle first, BlockHandle second)
        {
            // Each case breaks to the shared throw when the tags differ. Case 11 is written with
            // the test reversed but has the same effect: return on a match, break otherwise.
            switch (first.Tag)
            {
                case 0:
                    if (second.Tag != 0) break;
                    return first;
                case 1:
                    if (second.Tag != 1) break;
                    return first;
                case 2:
                    if (second.Tag != 2) break;
                    return first;
                case 3:
                    if (second.Tag != 3) break;
                    return first;
                case 4:
                    if (second.Tag != 4) break;
                    return first;
                case 5:
                    if (second.Tag != 5) break;
                    return first;
                case 6:
                    if (second.Tag != 6) break;
                    return first;
                case 7:
                    if (second.Tag != 7) break;
                    return first;
                case 8:
                    if (second.Tag != 8) break;
                    return first;
                case 9:
                    if (second.Tag != 9) break;
                    return first;
                case 10:
                    if (second.Tag != 10) break;
                    return first;
                case 11:
                    if (second.Tag == 11) return first;
                    break;
                // A first handle whose tag is outside 0 to 11 never matches any case, so it always
                // reaches the throw even if the second handle has the same tag.
                default:
                    break;
            }
            // Reached for every mismatch, which makes the fold in CombineArray stop at the first
            // item whose kind differs from the first item.
            DefinitionError error = new DefinitionError("Cannot combine values of different types.");
            throw error;
        }

        /// <summary>
        /// Selects one element from an array-shaped definition. The handle's boxed value goes with
        /// index to ArrayOps.GetElement, and the result is rewrapped by the BlockHandle.Create
        /// overload for the same element type, so the handle keeps its kind. The index is not
        /// checked here and is handed to ArrayOps as given. FoldStates calls this once per index to
        /// walk through nested levels.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static BlockHandle WithSlotIndex(BlockHandle source, int index)
        {
            switch (source.Tag)
            {
                // The default label shares the queue branch, so a tag outside 0 to 11 lands here.
                // The cast then throws InvalidCastException unless the object really is a
                // QueueResource.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Queue> definition = state.Item;
                    // The element type argument must match the case's Boxed type, because it also
                    // selects the BlockHandle.Create overload that sets the result's kind.
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.Queue>(definition, index));
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(definition, index));
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Storage> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.Storage>(definition, index));
                }
                case 3:
                {
                    BlockHandle.MatchChainState state = (BlockHandle.MatchChainState)source;
                    Boxed<Simulation.Qualeto.Blocks.MatchChain> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.MatchChain>(definition, index));
                }
                case 4:
                {
                    // Tag 4 is the link chain here, matching GetLinkChainDefinition, while tag 5
                    // below is the transact counter.
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(definition, index));
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.TransactCounter>(definition, index));
                }
                // Cases 6 to 11 hold Ref cells. The steps match the block kinds above, and only
                // the type argument passed to GetElement changes.
                case 6:
                {
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<int>> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Ref<int>>(definition, index));
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<double>> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Ref<double>>(definition, index));
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(definition, index));
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(definition, index));
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(definition, index));
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> definition = state.Item;
                    return BlockHandle.Create(ArrayOps.GetElement<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(definition, index));
                }
            }
        }

        /// <summary>
        /// Reads ArrayOps.GetStartIndices for the handle's boxed value and wraps the result with
        /// Cell&lt;int&gt;.Create. The switch only supplies the generic type argument, and every
        /// branch takes the same two steps, so the result does not depend on the kind except
        /// through ArrayOps.
        /// </summary>
        public static Cell<int> ToIntCombinator(BlockHandle source)
        {
            switch (source.Tag)
            {
                // An unknown tag takes the queue branch with tag 0, and the cast there throws
                // InvalidCastException for any handle that is not a QueueResource.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Queue> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.Queue>(definition));
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(definition));
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Storage> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.Storage>(definition));
                }
                case 3:
                {
                    BlockHandle.MatchChainState state = (BlockHandle.MatchChainState)source;
                    Boxed<Simulation.Qualeto.Blocks.MatchChain> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.MatchChain>(definition));
                }
                case 4:
                {
                    // The link-chain branch keeps the FSharpMap type argument so ArrayOps sees the
                    // exact element type stored in the Boxed value.
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(definition));
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.TransactCounter>(definition));
                }
                case 6:
                {
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<int>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Ref<int>>(definition));
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<double>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Ref<double>>(definition));
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(definition));
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(definition));
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(definition));
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(definition));
                }
            }
        }

        /// <summary>
        /// Same dispatch as ToIntCombinator, but dimension is forwarded to ArrayOps.GetStartIndexAt
        /// so one dimension's start index is read. The dimension is not range-checked here, and
        /// what happens for a negative value or one past the rank is decided by ArrayOps.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> ToIntCombinatorAt(BlockHandle source, int dimension)
        {
            switch (source.Tag)
            {
                // As in the other dispatchers, tags outside 0 to 11 fall into this queue branch
                // and its cast.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Queue> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Blocks.Queue>(definition, dimension));
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(definition, dimension));
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Storage> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Blocks.Storage>(definition, dimension));
                }
                case 3:
                {
                    BlockHandle.MatchChainState state = (BlockHandle.MatchChainState)source;
                    Boxed<Simulation.Qualeto.Blocks.MatchChain> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Blocks.MatchChain>(definition, dimension));
                }
                case 4:
                {
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(definition, dimension));
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Blocks.TransactCounter>(definition, dimension));
                }
                case 6:
                {
                    // From tag 6 on, the boxed values are Ref cells. The call is the same one used
                    // for the blocks, with the Ref type as the argument.
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<int>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Ref<int>>(definition, dimension));
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<double>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Ref<double>>(definition, dimension));
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(definition, dimension));
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(definition, dimension));
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(definition, dimension));
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(definition, dimension));
                }
            }
        }

        /// <summary>
        /// Calls ArrayOps.GetEndIndices, the end-side counterpart of the start indices that
        /// ToIntCombinator reads, and wraps the result with Cell&lt;int&gt;.Create. The method
        /// takes no dimension, so it covers the whole definition.
        /// </summary>
        public static Cell<int> ToIntCombinatorSingle(BlockHandle source)
        {
            switch (source.Tag)
            {
                // Tag 0 and any unknown tag share this branch, the same fallback as the
                // start-index readers.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Queue> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Blocks.Queue>(definition));
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(definition));
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Storage> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Blocks.Storage>(definition));
                }
                case 3:
                {
                    BlockHandle.MatchChainState state = (BlockHandle.MatchChainState)source;
                    Boxed<Simulation.Qualeto.Blocks.MatchChain> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Blocks.MatchChain>(definition));
                }
                case 4:
                {
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(definition));
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Blocks.TransactCounter>(definition));
                }
                case 6:
                {
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<int>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Ref<int>>(definition));
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<double>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Ref<double>>(definition));
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(definition));
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(definition));
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(definition));
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(definition));
                }
            }
        }

        /// <summary>
        /// End-side counterpart of ToIntCombinatorAt: dimension goes unchanged to
        /// ArrayOps.GetEndIndexAt. Pairing it with ToIntCombinatorAt for the same dimension gives
        /// both ends of that dimension as two separate cells.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> ToIntCombinatorIndexed(BlockHandle source, int dimension)
        {
            switch (source.Tag)
            {
                // Unknown tags reach the queue cast here as in every other dispatcher in this
                // class.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Queue> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Blocks.Queue>(definition, dimension));
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(definition, dimension));
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Storage> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Blocks.Storage>(definition, dimension));
                }
                case 3:
                {
                    BlockHandle.MatchChainState state = (BlockHandle.MatchChainState)source;
                    Boxed<Simulation.Qualeto.Blocks.MatchChain> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Blocks.MatchChain>(definition, dimension));
                }
                case 4:
                {
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(definition, dimension));
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Blocks.TransactCounter>(definition, dimension));
                }
                case 6:
                {
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<int>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Ref<int>>(definition, dimension));
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<double>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Ref<double>>(definition, dimension));
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(definition, dimension));
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(definition, dimension));
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(definition, dimension));
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(definition, dimension));
                }
            }
        }

        /// <summary>
        /// Reads ArrayOps.GetLowerBounds for the boxed value of whichever kind the tag names,
        /// wrapping the result with Cell&lt;int&gt;.Create. The dispatch is the same twelve-way
        /// switch used for start and end indices.
        /// </summary>
        public static Cell<int> ToIntCombinatorRef(BlockHandle source)
        {
            switch (source.Tag)
            {
                // Tag 0 shares its branch with default, so any unknown tag is treated as a queue
                // and cast accordingly.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Queue> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Blocks.Queue>(definition));
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(definition));
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Storage> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Blocks.Storage>(definition));
                }
                case 3:
                {
                    BlockHandle.MatchChainState state = (BlockHandle.MatchChainState)source;
                    Boxed<Simulation.Qualeto.Blocks.MatchChain> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Blocks.MatchChain>(definition));
                }
                case 4:
                {
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(definition));
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Blocks.TransactCounter>(definition));
                }
                case 6:
                {
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<int>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Ref<int>>(definition));
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<double>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Ref<double>>(definition));
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(definition));
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(definition));
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(definition));
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(definition));
                }
            }
        }

        /// <summary>
        /// Like ToIntCombinatorRef but for one dimension: dimension goes unchanged to
        /// ArrayOps.GetLowerBoundAt. Checking the dimension against the rank is left to ArrayOps.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> ToIntCombinatorRefAt(BlockHandle source, int dimension)
        {
            switch (source.Tag)
            {
                // The queue branch is also the fallback for tags outside 0 to 11.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Queue> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Blocks.Queue>(definition, dimension));
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(definition, dimension));
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Storage> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Blocks.Storage>(definition, dimension));
                }
                case 3:
                {
                    BlockHandle.MatchChainState state = (BlockHandle.MatchChainState)source;
                    Boxed<Simulation.Qualeto.Blocks.MatchChain> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Blocks.MatchChain>(definition, dimension));
                }
                case 4:
                {
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(definition, dimension));
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Blocks.TransactCounter>(definition, dimension));
                }
                case 6:
                {
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<int>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Ref<int>>(definition, dimension));
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<double>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Ref<double>>(definition, dimension));
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(definition, dimension));
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(definition, dimension));
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(definition, dimension));
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> definition = state.Item;
                    return Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(definition, dimension));
                }
            }
        }

        /// <summary>
        /// Returns ArrayOps.GetCount for the boxed value as a plain int, not a Cell, so the count
        /// is read at call time. The branches skip the separate definition local used elsewhere and
        /// pass state.Item directly, which does not change the result.
        /// </summary>
        public static int StateCount(BlockHandle source)
        {
            switch (source.Tag)
            {
                // An unknown tag goes to the queue cast, as in the other dispatchers.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Blocks.Queue>(state.Item);
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(state.Item);
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Blocks.Storage>(state.Item);
                }
                case 3:
                {
                    BlockHandle.MatchChainState state = (BlockHandle.MatchChainState)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Blocks.MatchChain>(state.Item);
                }
                case 4:
                {
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(state.Item);
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Blocks.TransactCounter>(state.Item);
                }
                case 6:
                {
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Ref<int>>(state.Item);
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Ref<double>>(state.Item);
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(state.Item);
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(state.Item);
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(state.Item);
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    return ArrayOps.GetCount<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(state.Item);
                }
            }
        }

        /// <summary>
        /// The returned simulation uses the shared QueueSimulationFunc singleton. Nothing is built
        /// here; each time the simulation is invoked for a run, that function calls
        /// CreateQueueState(null) again and returns its handle.
        /// </summary>
        public static Simulation.Qualeto.Simulation<BlockHandle> QueueSimulation()
        {
            return new Simulation.Qualeto.Simulation<BlockHandle>(QueueSimulationFunc.Instance);
        }

        /// <summary>
        /// Lazily builds a facility state. Each invocation of the returned simulation goes through
        /// FacilitySimulationFunc to CreateFacilityState(null).
        /// </summary>
        public static Simulation.Qualeto.Simulation<BlockHandle> FacilitySimulation()
        {
            return new Simulation.Qualeto.Simulation<BlockHandle>(FacilitySimulationFunc.Instance);
        }

        /// <summary>
        /// Storage counterpart of QueueSimulation. StorageSimulationFunc calls
        /// CreateStorageState(null) for every run the simulation is invoked with.
        /// </summary>
        public static Simulation.Qualeto.Simulation<BlockHandle> StorageSimulation()
        {
            return new Simulation.Qualeto.Simulation<BlockHandle>(StorageSimulationFunc.Instance);
        }

        /// <summary>
        /// Defers work to MatchChainSimulationFunc, which builds through
        /// CreateMatchChainState(null) on each invocation.
        /// </summary>
        public static Simulation.Qualeto.Simulation<BlockHandle> MatchChainSimulation()
        {
            return new Simulation.Qualeto.Simulation<BlockHandle>(MatchChainSimulationFunc.Instance);
        }

        /// <summary>
        /// Uses TransactCounterSimulationFunc, which calls CreateTransactCounterState(null) per
        /// run.
        /// </summary>
        public static Simulation.Qualeto.Simulation<BlockHandle> TransactCounterSimulation()
        {
            return new Simulation.Qualeto.Simulation<BlockHandle>(TransactCounterSimulationFunc.Instance);
        }

        /// <summary>
        /// Uses LinkChainSimulationFunc, which calls CreateLinkChainState(null) per run.
        /// </summary>
        public static Simulation.Qualeto.Simulation<BlockHandle> LinkChainSimulation()
        {
            return new Simulation.Qualeto.Simulation<BlockHandle>(LinkChainSimulationFunc.Instance);
        }

        /// <summary>
        /// Ref&lt;int&gt; counterpart: RefIntSimulationFunc calls CreateRefIntState(null) each time
        /// the simulation runs.
        /// </summary>
        public static Simulation.Qualeto.Simulation<BlockHandle> RefIntSimulation()
        {
            return new Simulation.Qualeto.Simulation<BlockHandle>(RefIntSimulationFunc.Instance);
        }

        /// <summary>
        /// Ref&lt;double&gt; counterpart: RefDoubleSimulationFunc calls CreateRefDoubleState(null)
        /// each time. The sampling and timing kinds have no parameterless entry point of this
        /// shape, and are reached through the Stats-holding function classes below.
        /// </summary>
        public static Simulation.Qualeto.Simulation<BlockHandle> RefDoubleSimulation()
        {
            return new Simulation.Qualeto.Simulation<BlockHandle>(RefDoubleSimulationFunc.Instance);
        }

        /// <summary>
        /// Builds the result source for a named value with id. The outer switch picks the element
        /// kind, and the inner switch on the Boxed tag picks the shape: 0 for a single value, 1 to
        /// 5 for Array1 to Array5. Each pair goes to the matching overload of
        /// ResultSourceExtensions.__n752b98d93435d9d359ea7689. Match chains (tag 3) skip all of
        /// this and get ResultSourceModule.Empty(name, id).
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static Simulation.Qualeto.Results.ResultSource ResultSourceFor(string name, BlockHandle source, Simulation.Qualeto.Results.ResultId id)
        {
            switch (source.Tag)
            {
                // An unknown outer tag lands in the queue branch and its cast, like the other
                // dispatchers.
                case 0:
                default:
                {
                    BlockHandle.QueueResource state = (BlockHandle.QueueResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Queue> definition = state.Item;
                    // The inner tag separates a single value from arrays of rank 1 to 5. A tag
                    // outside 0 to 5 falls to the single-value branch and its cast, in the same
                    // way the outer switch falls back to queues.
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            // Each shape case casts to its own nested Boxed case class, so the
                            // static type of value, and with it the chosen overload, follows the
                            // shape. Example: inner tag 2 gives an Array2<Queue>, which selects
                            // the two-dimensional overload.
                            Boxed<Simulation.Qualeto.Blocks.Queue>.ScalarCase item = (Boxed<Simulation.Qualeto.Blocks.Queue>.ScalarCase)definition;
                            Simulation.Qualeto.Blocks.Queue value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Queue>.Array1Case item = (Boxed<Simulation.Qualeto.Blocks.Queue>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Blocks.Queue> value = item.Item;
                            // From this case on, value is an Array1 to Array5 wrapper rather than
                            // a bare queue, and overload resolution picks the array variant of the
                            // same method name.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Queue>.Array2Case item = (Boxed<Simulation.Qualeto.Blocks.Queue>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Blocks.Queue> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Queue>.Array3Case item = (Boxed<Simulation.Qualeto.Blocks.Queue>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Blocks.Queue> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Queue>.Array4Case item = (Boxed<Simulation.Qualeto.Blocks.Queue>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Blocks.Queue> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Queue>.Array5Case item = (Boxed<Simulation.Qualeto.Blocks.Queue>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.Queue> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                    }
                }
                case 1:
                {
                    BlockHandle.FacilityResource state = (BlockHandle.FacilityResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.ScalarCase item = (Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.ScalarCase)definition;
                            Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>> value = item.Item;
                            // The facility branch passes the map type explicitly as a type
                            // argument. The queue, storage and counter branches need none because
                            // their element types are not generic.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array1Case item = (Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array2Case item = (Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array3Case item = (Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array4Case item = (Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array5Case item = (Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                    }
                }
                case 2:
                {
                    BlockHandle.StorageResource state = (BlockHandle.StorageResource)source;
                    Boxed<Simulation.Qualeto.Blocks.Storage> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Storage>.ScalarCase item = (Boxed<Simulation.Qualeto.Blocks.Storage>.ScalarCase)definition;
                            Simulation.Qualeto.Blocks.Storage value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Storage>.Array1Case item = (Boxed<Simulation.Qualeto.Blocks.Storage>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Blocks.Storage> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Storage>.Array2Case item = (Boxed<Simulation.Qualeto.Blocks.Storage>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Blocks.Storage> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Storage>.Array3Case item = (Boxed<Simulation.Qualeto.Blocks.Storage>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Blocks.Storage> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Storage>.Array4Case item = (Boxed<Simulation.Qualeto.Blocks.Storage>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Blocks.Storage> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Blocks.Storage>.Array5Case item = (Boxed<Simulation.Qualeto.Blocks.Storage>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.Storage> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                    }
                }
                case 3:
                {
                    // Match chains produce no data here. Only name and id are kept, and the boxed
                    // definition is never read, so its shape has no effect.
                    return Simulation.Qualeto.Results.ResultSourceModule.Empty(name, id);
                }
                case 4:
                {
                    BlockHandle.LinkChainEntity state = (BlockHandle.LinkChainEntity)source;
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.ScalarCase item = (Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.ScalarCase)definition;
                            Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> value = item.Item;
                            // Link chains use the same explicit map type argument as facilities,
                            // and the six shape cases follow the same pattern.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array1Case item = (Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array2Case item = (Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array3Case item = (Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array4Case item = (Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array5Case item = (Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<FSharpMap<string, object>>(name, value, id);
                        }
                    }
                }
                case 5:
                {
                    BlockHandle.TransactCounterState state = (BlockHandle.TransactCounterState)source;
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Blocks.TransactCounter>.ScalarCase item = (Boxed<Simulation.Qualeto.Blocks.TransactCounter>.ScalarCase)definition;
                            Simulation.Qualeto.Blocks.TransactCounter value = item.Item;
                            // The transact counter branch, like queue and storage, relies on
                            // overload resolution alone with no explicit type argument.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array1Case item = (Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Blocks.TransactCounter> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array2Case item = (Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Blocks.TransactCounter> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array3Case item = (Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Blocks.TransactCounter> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array4Case item = (Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Blocks.TransactCounter> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array5Case item = (Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.TransactCounter> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689(name, value, id);
                        }
                    }
                }
                case 6:
                {
                    BlockHandle.IntRefCell state = (BlockHandle.IntRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<int>> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Ref<int>>.ScalarCase item = (Boxed<Simulation.Qualeto.Ref<int>>.ScalarCase)definition;
                            Simulation.Qualeto.Ref<int> value = item.Item;
                            // For Ref cells the type argument is the cell's content type, int
                            // here, not Ref<int>. The extension then sees the Ref and its content
                            // type separately.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<int>(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Ref<int>>.Array1Case item = (Boxed<Simulation.Qualeto.Ref<int>>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Ref<int>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<int>(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Ref<int>>.Array2Case item = (Boxed<Simulation.Qualeto.Ref<int>>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Ref<int>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<int>(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Ref<int>>.Array3Case item = (Boxed<Simulation.Qualeto.Ref<int>>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Ref<int>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<int>(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Ref<int>>.Array4Case item = (Boxed<Simulation.Qualeto.Ref<int>>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Ref<int>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<int>(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Ref<int>>.Array5Case item = (Boxed<Simulation.Qualeto.Ref<int>>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Ref<int>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<int>(name, value, id);
                        }
                    }
                }
                case 7:
                {
                    BlockHandle.DoubleRefCell state = (BlockHandle.DoubleRefCell)source;
                    Boxed<Simulation.Qualeto.Ref<double>> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Ref<double>>.ScalarCase item = (Boxed<Simulation.Qualeto.Ref<double>>.ScalarCase)definition;
                            Simulation.Qualeto.Ref<double> value = item.Item;
                            // The Ref<double> branch passes double as the content type. The six
                            // shapes are otherwise handled exactly as for Ref<int>.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<double>(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Ref<double>>.Array1Case item = (Boxed<Simulation.Qualeto.Ref<double>>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Ref<double>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<double>(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Ref<double>>.Array2Case item = (Boxed<Simulation.Qualeto.Ref<double>>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Ref<double>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<double>(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Ref<double>>.Array3Case item = (Boxed<Simulation.Qualeto.Ref<double>>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Ref<double>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<double>(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Ref<double>>.Array4Case item = (Boxed<Simulation.Qualeto.Ref<double>>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Ref<double>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<double>(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Ref<double>>.Array5Case item = (Boxed<Simulation.Qualeto.Ref<double>>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Ref<double>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<double>(name, value, id);
                        }
                    }
                }
                case 8:
                {
                    BlockHandle.IntSamplingStatsRefComputation state = (BlockHandle.IntSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.ScalarCase item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.ScalarCase)definition;
                            Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>> value = item.Item;
                            // The content type here is SamplingStats<int>, so the
                            // sampling-statistics overloads are chosen for all six shapes.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<int>>(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array1Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<int>>(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array2Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<int>>(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array3Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<int>>(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array4Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<int>>(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array5Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<int>>(name, value, id);
                        }
                    }
                }
                case 9:
                {
                    BlockHandle.DoubleSamplingStatsRefComputation state = (BlockHandle.DoubleSamplingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.ScalarCase item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.ScalarCase)definition;
                            Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>> value = item.Item;
                            // Double sampling statistics pass SamplingStats<double> as the content
                            // type.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<double>>(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array1Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<double>>(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array2Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<double>>(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array3Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<double>>(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array4Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<double>>(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array5Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.SamplingStats<double>>(name, value, id);
                        }
                    }
                }
                case 10:
                {
                    BlockHandle.IntTimingStatsRefComputation state = (BlockHandle.IntTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.ScalarCase item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.ScalarCase)definition;
                            Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>> value = item.Item;
                            // Timing statistics pass TimingStats<int> as the content type. This
                            // keeps them apart from the sampling branches, even though both are
                            // Ref cells.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<int>>(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array1Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<int>>(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array2Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<int>>(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array3Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<int>>(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array4Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<int>>(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array5Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<int>>(name, value, id);
                        }
                    }
                }
                case 11:
                {
                    BlockHandle.DoubleTimingStatsRefComputation state = (BlockHandle.DoubleTimingStatsRefComputation)source;
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> definition = state.Item;
                    switch (definition.Tag)
                    {
                        case 0:
                        default:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.ScalarCase item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.ScalarCase)definition;
                            Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>> value = item.Item;
                            // The last kind, TimingStats<double>, completes the twelve outer
                            // cases.
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<double>>(name, value, id);
                        }
                        case 1:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array1Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array1Case)definition;
                            Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<double>>(name, value, id);
                        }
                        case 2:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array2Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array2Case)definition;
                            Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<double>>(name, value, id);
                        }
                        case 3:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array3Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array3Case)definition;
                            Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<double>>(name, value, id);
                        }
                        case 4:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array4Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array4Case)definition;
                            Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<double>>(name, value, id);
                        }
                        case 5:
                        {
                            Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array5Case item = (Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Array5Case)definition;
                            Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> value = item.Item;
                            return Simulation.Qualeto.Results.ResultSourceExtensions.__n752b98d93435d9d359ea7689<Simulation.Qualeto.TimingStats<double>>(name, value, id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges a non-empty array of same-kind handles into one handle of rank rank. The order is
        /// fixed: null and empty checks, a left fold of CombineStates that throws DefinitionError
        /// at the first item of a different kind, then unwrapping every item with the kind's getter
        /// and passing the array to ArrayOps.CombineAll. Example: three tag-6 handles fold to the
        /// first, tag 6 selects GetRefIntDefinition, and three Boxed&lt;Ref&lt;int&gt;&gt; values
        /// go to CombineAll with rank.
        /// </summary>
        internal static BlockHandle CombineArray(int rank, BlockHandle[] items, Unit unit = null)
        {
            // Adapt gives a two-argument invoker over CombineStatesFunc, so each fold step passes
            // both handles in one call instead of applying them one at a time.
            OptimizedClosures.FSharpFunc<BlockHandle, BlockHandle, BlockHandle> combine = OptimizedClosures.FSharpFunc<BlockHandle, BlockHandle, BlockHandle>.Adapt(CombineStatesFunc.Instance);
            // A null array is rejected before the fold reads anything.
            if (items == null)
            {
                throw new ArgumentNullException("array");
            }
            // An empty array has no first item to seed the fold, so it is rejected with the F#
            // core's standard empty-input message.
            if (items.Length == 0)
            {
                throw new ArgumentException(global::Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
            }
            // Seeds the fold with the first item. Because CombineStates returns its first argument
            // on a match, combined stays items[0] throughout, and the loop serves only as a kind
            // check. With a single item the loop body never runs.
            BlockHandle combined = items[0];
            for (int i = 1; i < items.Length; i = i + 1)
            {
                combined = combine.Invoke(combined, items[i]);
            }

            // The folded handle is used only for its tag. The values passed on are unwrapped from
            // items, not from combined.
            switch (combined.Tag)
            {
                case 0:
                default:
                {
                    // ConvertAll applies GetQueueDefinition to each item. With two or more items
                    // the fold has already ensured every tag matches. With a single item of an
                    // unknown tag the fold never runs, the default label sends it here, and the
                    // getter is what throws DefinitionError.
                    Boxed<Simulation.Qualeto.Blocks.Queue>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Blocks.Queue>>(items, GetQueueDefinition);
                    // rank is passed through unchanged to CombineAll, and the BlockHandle.Create
                    // overload for Queue sets the kind of the merged handle.
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Blocks.Queue>(rank, definitions));
                }
                case 1:
                {
                    Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>>(items, GetFacilityDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>(rank, definitions));
                }
                case 2:
                {
                    Boxed<Simulation.Qualeto.Blocks.Storage>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Blocks.Storage>>(items, GetStorageDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Blocks.Storage>(rank, definitions));
                }
                case 3:
                {
                    Boxed<Simulation.Qualeto.Blocks.MatchChain>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Blocks.MatchChain>>(items, GetMatchChainDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Blocks.MatchChain>(rank, definitions));
                }
                case 4:
                {
                    Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>>(items, GetLinkChainDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>(rank, definitions));
                }
                case 5:
                {
                    Boxed<Simulation.Qualeto.Blocks.TransactCounter>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Blocks.TransactCounter>>(items, GetTransactCounterDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Blocks.TransactCounter>(rank, definitions));
                }
                case 6:
                {
                    // The Ref branches follow the same two steps, choosing the getter whose tag
                    // equals the folded tag so each conversion succeeds.
                    Boxed<Simulation.Qualeto.Ref<int>>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Ref<int>>>(items, GetRefIntDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Ref<int>>(rank, definitions));
                }
                case 7:
                {
                    Boxed<Simulation.Qualeto.Ref<double>>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Ref<double>>>(items, GetRefDoubleDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Ref<double>>(rank, definitions));
                }
                case 8:
                {
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>>(items, GetRefSamplingIntDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>(rank, definitions));
                }
                case 9:
                {
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>>(items, GetRefSamplingDoubleDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>(rank, definitions));
                }
                case 10:
                {
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>>(items, GetRefTimingIntDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>(rank, definitions));
                }
                case 11:
                {
                    Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>[] definitions = Array.ConvertAll<BlockHandle, Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>>(items, GetRefTimingDoubleDefinition);
                    return BlockHandle.Create(ArrayOps.CombineAll<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>(rank, definitions));
                }
            }
        }

        /// <summary>
        /// Walks indices from position to the end, narrowing state one level per index through
        /// WithSlotIndex, and returns it when position reaches indices.Length. Example: indices [2,
        /// 0] from position 0 gives WithSlotIndex(WithSlotIndex(state, 2), 0); from position 2 the
        /// handle comes back untouched. position must be between 0 and indices.Length, because a
        /// larger value never meets the exit test and the read of indices[position] throws.
        /// </summary>
        internal static BlockHandle FoldStates(int[] indices, int position, BlockHandle state)
        {
            // The loop replaces recursion on position, so long index lists use no extra stack
            // depth.
            while (true)
            {
                if (position == indices.Length)
                {
                    return state;
                }
                // Each later index applies to the element returned by the previous step, so [2, 0]
                // and [0, 2] generally select different elements.
                state = WithSlotIndex(state, indices[position]);
                position = position + 1;
            }
        }

        /// <summary>
        /// The queue is boxed and wrapped into a handle once, when this method is called. The
        /// returned simulation ignores the run and hands back that same handle object on every
        /// invocation.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> QueueToSimulation(Simulation.Qualeto.Blocks.Queue queue)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.Queue>.Create(queue));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new QueueStateValueFunc(state));
        }

        /// <summary>
        /// Facility counterpart: one handle is built now and FacilityStateValueFunc returns it
        /// unchanged for every run.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> FacilityToSimulation(Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>> facility)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>.Create(facility));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new FacilityStateValueFunc(state));
        }

        /// <summary>
        /// Wraps a storage into a fixed handle that StorageStateValueFunc returns for any run.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> StorageToSimulation(Simulation.Qualeto.Blocks.Storage storage)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.Storage>.Create(storage));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new StorageStateValueFunc(state));
        }

        /// <summary>
        /// Wraps a match chain the same way. MatchChainBindFunc uses this to turn a chain produced
        /// by a source simulation into a handle.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> MatchChainToSimulation(Simulation.Qualeto.Blocks.MatchChain chain)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.MatchChain>.Create(chain));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new MatchChainStateValueFunc(state));
        }

        /// <summary>
        /// Wraps a link chain into a fixed handle. LinkChainBindFunc calls this after running its
        /// source.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> LinkChainToSimulation(Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> chain)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Create(chain));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new LinkChainStateValueFunc(state));
        }

        /// <summary>
        /// Built like LinkChainToSimulation but with LinkChainFirstStateFunc, which also returns
        /// the stored handle regardless of run, so both give the same handle for a given chain.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> LinkChainFirstToSimulation(Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> chain)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Create(chain));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new LinkChainFirstStateFunc(state));
        }

        /// <summary>
        /// Same construction with LinkChainSecondStateFunc, again a constant of the link-chain
        /// handle built here.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> LinkChainSecondToSimulation(Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> chain)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Create(chain));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new LinkChainSecondStateFunc(state));
        }

        /// <summary>
        /// RefIntStateValueFunc only stores and returns a BlockHandle, so what comes back is the
        /// link-chain handle built on the line below, tag 4, not a Ref&lt;int&gt; handle.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> LinkChainThirdToSimulation(Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> chain)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>.Create(chain));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new RefIntStateValueFunc(state));
        }

        /// <summary>
        /// Wraps a transact counter into a fixed handle returned for every run;
        /// TransactCounterBindFunc relies on this.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> TransactCounterToSimulation(Simulation.Qualeto.Blocks.TransactCounter counter)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Blocks.TransactCounter>.Create(counter));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new TransactCounterStateValueFunc(state));
        }

        /// <summary>
        /// One of six overloads sharing this name, and C# picks among them by the cell's static
        /// type. This one takes a Ref&lt;int&gt;, boxes it through the Boxed&lt;Ref&lt;int&gt;&gt;
        /// overload, and stores the handle in RefIntConstantFunc.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> RefDoubleToSimulation(Simulation.Qualeto.Ref<int> cell)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Ref<int>>.Create(cell));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new RefIntConstantFunc(state));
        }

        /// <summary>
        /// The Ref&lt;double&gt; overload stores its handle in RefDoubleConstantFunc.
        /// RefDoubleBindFunc reaches it by passing a Ref&lt;double&gt;.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> RefDoubleToSimulation(Simulation.Qualeto.Ref<double> cell)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Ref<double>>.Create(cell));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new RefDoubleConstantFunc(state));
        }

        /// <summary>
        /// The sampling-int overload. SamplingIntBindFunc reaches it because its cell is statically
        /// a Ref&lt;SamplingStats&lt;int&gt;&gt;.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> RefDoubleToSimulation(Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>> cell)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>.Create(cell));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new SamplingIntConstantFunc(state));
        }

        /// <summary>
        /// The sampling-double overload, used by SamplingDoubleBindFunc. The handle it builds is
        /// fixed for every run.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> RefDoubleToSimulation(Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>> cell)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>.Create(cell));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new SamplingDoubleConstantFunc(state));
        }

        /// <summary>
        /// The timing-int overload, used by TimingIntBindFunc, with its handle kept in
        /// TimingIntConstantFunc.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> RefDoubleToSimulation(Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>> cell)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>.Create(cell));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new TimingIntConstantFunc(state));
        }

        /// <summary>
        /// The timing-double overload, used by TimingDoubleBindFunc.
        /// </summary>
        internal static Simulation.Qualeto.Simulation<BlockHandle> RefDoubleToSimulation(Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>> cell)
        {
            BlockHandle state = BlockHandle.Create(Boxed<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>.Create(cell));
            return new Simulation.Qualeto.Simulation<BlockHandle>(new TimingDoubleConstantFunc(state));
        }

        /// <summary>
        /// Presents CombineStates as an F# two-argument function object so CombineArray can adapt
        /// and call it. It has no fields, and Serializable lets it be serialized along with any
        /// object that refers to it.
        /// </summary>
        [Serializable]
        internal sealed class CombineStatesFunc : OptimizedClosures.FSharpFunc<BlockHandle, BlockHandle, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal CombineStatesFunc()
            {
            }

            /// <summary>
            /// Forwards both handles unchanged and adds no checks of its own, so its errors are
            /// those of CombineStates.
            /// </summary>
            public override BlockHandle Invoke(BlockHandle first, BlockHandle second)
            {
                return ModelFactory.CombineStates(first, second);
            }

            /// <summary>
            /// One shared instance suffices because the class holds no state.
            /// </summary>
            internal static readonly CombineStatesFunc Instance = new CombineStatesFunc();
        }

        /// <summary>
        /// Stateless run function behind QueueSimulation. On each Invoke it asks
        /// CreateQueueState(null) for a simulation and runs it, so CreateQueueState is called again
        /// for every run.
        /// </summary>
        [Serializable]
        internal sealed class QueueSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal QueueSimulationFunc()
            {
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateQueueState(null);
                // The same run is passed down, so the inner simulation sees the run that invoked
                // this one.
                return simulation.Invoke.Invoke(run);
            }

            /// <summary>
            /// Shared by every simulation QueueSimulation returns, which is possible because the
            /// class holds no fields.
            /// </summary>
            internal static readonly QueueSimulationFunc Instance = new QueueSimulationFunc();
        }

        /// <summary>
        /// Constant run function: holds one prebuilt handle and returns that exact object for every
        /// run. This is how QueueToSimulation turns a plain queue into a simulation.
        /// </summary>
        [Serializable]
        internal sealed class QueueStateValueFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            /// <summary>
            /// Public and writable, so replacing it changes what every later Invoke returns.
            /// DebuggerBrowsable Never hides it from debugger variable views.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal QueueStateValueFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Chains a queue-producing simulation into a handle-producing one. For each run it runs
        /// Source, wraps the queue through QueueToSimulation, and runs that with the same run,
        /// which yields the wrapped handle.
        /// </summary>
        [Serializable]
        internal sealed class QueueBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Queue> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal QueueBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Queue> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                // Source runs first and once per Invoke, so its effects on the run happen before
                // the handle is made. A new handle is built for every Invoke, not reused.
                Simulation.Qualeto.Blocks.Queue queue = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.QueueToSimulation(queue);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Facility counterpart of QueueSimulationFunc: it calls CreateFacilityState(null) afresh
        /// on each run.
        /// </summary>
        [Serializable]
        internal sealed class FacilitySimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal FacilitySimulationFunc()
            {
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateFacilityState(null);
                return simulation.Invoke.Invoke(run);
            }

            internal static readonly FacilitySimulationFunc Instance = new FacilitySimulationFunc();
        }

        /// <summary>
        /// Returns its stored facility handle for any run, ignoring the run argument.
        /// </summary>
        [Serializable]
        internal sealed class FacilityStateValueFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal FacilityStateValueFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for the facility, then wraps it through FacilityToSimulation and runs that,
        /// so each Invoke yields a new handle around the freshly produced facility.
        /// </summary>
        [Serializable]
        internal sealed class FacilityBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal FacilityBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>> facility = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.FacilityToSimulation(facility);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Keeps a count and, per run, builds a simulation with CreateIntState(Count, null) and
        /// runs it. The value used is whatever Count holds at Invoke time, since the field is
        /// public and writable.
        /// </summary>
        [Serializable]
        internal sealed class IntSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            public int Count;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntSimulationFunc(int count)
            {
                this.Count = count;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateIntState(this.Count, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns its stored storage handle for every run.
        /// </summary>
        [Serializable]
        internal sealed class StorageStateValueFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StorageStateValueFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source to get a storage, then wraps it through StorageToSimulation and runs that
        /// with the same run.
        /// </summary>
        [Serializable]
        internal sealed class StorageBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Storage> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StorageBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.Storage> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Blocks.Storage storage = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.StorageToSimulation(storage);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Stateless: on every run it builds through CreateStorageState(null).
        /// </summary>
        [Serializable]
        internal sealed class StorageSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal StorageSimulationFunc()
            {
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateStorageState(null);
                return simulation.Invoke.Invoke(run);
            }

            internal static readonly StorageSimulationFunc Instance = new StorageSimulationFunc();
        }

        /// <summary>
        /// Constant function for a match chain handle, returned as is for any run.
        /// </summary>
        [Serializable]
        internal sealed class MatchChainStateValueFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchChainStateValueFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a match chain before wrapping it, so the chain comes from this run and
        /// not from an earlier one.
        /// </summary>
        [Serializable]
        internal sealed class MatchChainBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.MatchChain> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchChainBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.MatchChain> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Blocks.MatchChain chain = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.MatchChainToSimulation(chain);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Calls CreateMatchChainState(null) on each run. The singleton is shared by all
        /// simulations from MatchChainSimulation.
        /// </summary>
        [Serializable]
        internal sealed class MatchChainSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchChainSimulationFunc()
            {
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateMatchChainState(null);
                return simulation.Invoke.Invoke(run);
            }

            internal static readonly MatchChainSimulationFunc Instance = new MatchChainSimulationFunc();
        }

        /// <summary>
        /// Returns its stored link-chain handle unchanged for every run.
        /// </summary>
        [Serializable]
        internal sealed class LinkChainStateValueFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal LinkChainStateValueFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a link chain, then goes through LinkChainToSimulation, so the handle
        /// comes from LinkChainStateValueFunc.
        /// </summary>
        [Serializable]
        internal sealed class LinkChainBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal LinkChainBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> chain = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.LinkChainToSimulation(chain);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Calls CreateTransactCounterState(null) per run. Its single shared instance backs
        /// TransactCounterSimulation.
        /// </summary>
        [Serializable]
        internal sealed class TransactCounterSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal TransactCounterSimulationFunc()
            {
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateTransactCounterState(null);
                return simulation.Invoke.Invoke(run);
            }

            internal static readonly TransactCounterSimulationFunc Instance = new TransactCounterSimulationFunc();
        }

        /// <summary>
        /// Stores one link-chain handle and returns it for any run, just like
        /// LinkChainStateValueFunc.
        /// </summary>
        [Serializable]
        internal sealed class LinkChainFirstStateFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal LinkChainFirstStateFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Differs from LinkChainBindFunc only in routing through LinkChainFirstToSimulation. The
        /// resulting handle comes from LinkChainFirstStateFunc, with the same content.
        /// </summary>
        [Serializable]
        internal sealed class LinkChainFirstBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal LinkChainFirstBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> chain = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.LinkChainFirstToSimulation(chain);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Calls CreateLinkChainState(null) on each run and returns that simulation's handle.
        /// </summary>
        [Serializable]
        internal sealed class LinkChainSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal LinkChainSimulationFunc()
            {
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateLinkChainState(null);
                return simulation.Invoke.Invoke(run);
            }

            internal static readonly LinkChainSimulationFunc Instance = new LinkChainSimulationFunc();
        }

        /// <summary>
        /// Holds and returns a link-chain handle regardless of run.
        /// </summary>
        [Serializable]
        internal sealed class LinkChainSecondStateFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal LinkChainSecondStateFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source, then LinkChainSecondToSimulation with the same run, which returns the
        /// handle built there.
        /// </summary>
        [Serializable]
        internal sealed class LinkChainSecondBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal LinkChainSecondBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> chain = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.LinkChainSecondToSimulation(chain);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Calls CreateRefIntState(null) for every run. Its singleton backs RefIntSimulation.
        /// </summary>
        [Serializable]
        internal sealed class RefIntSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal RefIntSimulationFunc()
            {
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateRefIntState(null);
                return simulation.Invoke.Invoke(run);
            }

            internal static readonly RefIntSimulationFunc Instance = new RefIntSimulationFunc();
        }

        /// <summary>
        /// Stores any BlockHandle and returns it for every run. Here it is built by
        /// LinkChainThirdToSimulation with a link-chain handle, so its kind comes from the handle
        /// given, not from the class.
        /// </summary>
        [Serializable]
        internal sealed class RefIntStateValueFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal RefIntStateValueFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a link chain and passes it through LinkChainThirdToSimulation, so the
        /// result is the link-chain handle held by RefIntStateValueFunc.
        /// </summary>
        [Serializable]
        internal sealed class LinkChainThirdBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal LinkChainThirdBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>> chain = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.LinkChainThirdToSimulation(chain);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Calls CreateRefDoubleState(null) on each run. The shared instance serves
        /// RefDoubleSimulation.
        /// </summary>
        [Serializable]
        internal sealed class RefDoubleSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal RefDoubleSimulationFunc()
            {
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateRefDoubleState(null);
                return simulation.Invoke.Invoke(run);
            }

            internal static readonly RefDoubleSimulationFunc Instance = new RefDoubleSimulationFunc();
        }

        /// <summary>
        /// Returns its stored transact counter handle for any run.
        /// </summary>
        [Serializable]
        internal sealed class TransactCounterStateValueFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TransactCounterStateValueFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a counter, then wraps it through TransactCounterToSimulation and runs
        /// that with the same run.
        /// </summary>
        [Serializable]
        internal sealed class TransactCounterBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.TransactCounter> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TransactCounterBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Blocks.TransactCounter> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Blocks.TransactCounter counter = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.TransactCounterToSimulation(counter);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Per run it builds a simulation with CreateCountState(Count, null) and runs it. As with
        /// IntSimulationFunc, the current value of the public Count field is used.
        /// </summary>
        [Serializable]
        internal sealed class CountFacilitySimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            public int Count;

            [System.Diagnostics.DebuggerNonUserCode]
            internal CountFacilitySimulationFunc(int count)
            {
                this.Count = count;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateCountState(this.Count, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Constant function holding the Ref&lt;int&gt; handle made by the Ref&lt;int&gt; overload
        /// of RefDoubleToSimulation.
        /// </summary>
        [Serializable]
        internal sealed class RefIntConstantFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal RefIntConstantFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a Ref&lt;int&gt; cell. Because the cell is statically Ref&lt;int&gt;,
        /// the RefDoubleToSimulation call binds to the Ref&lt;int&gt; overload, and the handle
        /// comes back through RefIntConstantFunc.
        /// </summary>
        [Serializable]
        internal sealed class RefIntBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<int>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal RefIntBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<int>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Ref<int> cell = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.RefDoubleToSimulation(cell);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Holds an amount and, on each run, builds through CreateDoubleState(Amount, null),
        /// reading the field at Invoke time.
        /// </summary>
        [Serializable]
        internal sealed class DoubleSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            public double Amount;

            [System.Diagnostics.DebuggerNonUserCode]
            internal DoubleSimulationFunc(double amount)
            {
                this.Amount = amount;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateDoubleState(this.Amount, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns its stored Ref&lt;double&gt; handle for every run.
        /// </summary>
        [Serializable]
        internal sealed class RefDoubleConstantFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal RefDoubleConstantFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a Ref&lt;double&gt;, which selects the Ref&lt;double&gt; overload of
        /// RefDoubleToSimulation, then runs that simulation with the same run.
        /// </summary>
        [Serializable]
        internal sealed class RefDoubleBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<double>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal RefDoubleBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<double>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Ref<double> cell = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.RefDoubleToSimulation(cell);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Holds int sampling statistics and builds through CreateSamplingState(Stats, null) per
        /// run. The Stats field's static type chooses which CreateSamplingState overload is called.
        /// </summary>
        [Serializable]
        internal sealed class SamplingIntSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            public Simulation.Qualeto.SamplingStats<int> Stats;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SamplingIntSimulationFunc(Simulation.Qualeto.SamplingStats<int> stats)
            {
                this.Stats = stats;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateSamplingState(this.Stats, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Constant function for a sampling-int handle; the run is ignored.
        /// </summary>
        [Serializable]
        internal sealed class SamplingIntConstantFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SamplingIntConstantFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a Ref of int sampling statistics and wraps it with the matching
        /// RefDoubleToSimulation overload, picked by the cell's static type.
        /// </summary>
        [Serializable]
        internal sealed class SamplingIntBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SamplingIntBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>> cell = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.RefDoubleToSimulation(cell);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Double sampling counterpart: the SamplingStats&lt;double&gt; field picks the double
        /// overload of CreateSamplingState on every run.
        /// </summary>
        [Serializable]
        internal sealed class SamplingDoubleSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            public Simulation.Qualeto.SamplingStats<double> Stats;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SamplingDoubleSimulationFunc(Simulation.Qualeto.SamplingStats<double> stats)
            {
                this.Stats = stats;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateSamplingState(this.Stats, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns its stored sampling-double handle for any run.
        /// </summary>
        [Serializable]
        internal sealed class SamplingDoubleConstantFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SamplingDoubleConstantFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a Ref of double sampling statistics, then the matching
        /// RefDoubleToSimulation overload, then that simulation with the same run.
        /// </summary>
        [Serializable]
        internal sealed class SamplingDoubleBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SamplingDoubleBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>> cell = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.RefDoubleToSimulation(cell);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Holds int timing statistics and calls CreateTimingState(Stats, null) per run, with the
        /// overload chosen by the field type.
        /// </summary>
        [Serializable]
        internal sealed class TimingIntSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            public Simulation.Qualeto.TimingStats<int> Stats;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TimingIntSimulationFunc(Simulation.Qualeto.TimingStats<int> stats)
            {
                this.Stats = stats;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateTimingState(this.Stats, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Constant function for a timing-int handle, returned as is for every run.
        /// </summary>
        [Serializable]
        internal sealed class TimingIntConstantFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TimingIntConstantFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a Ref of int timing statistics and routes it through the timing-int
        /// overload of RefDoubleToSimulation.
        /// </summary>
        [Serializable]
        internal sealed class TimingIntBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TimingIntBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>> cell = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.RefDoubleToSimulation(cell);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Double timing counterpart, calling CreateTimingState with the TimingStats&lt;double&gt;
        /// field on every run.
        /// </summary>
        [Serializable]
        internal sealed class TimingDoubleSimulationFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            public Simulation.Qualeto.TimingStats<double> Stats;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TimingDoubleSimulationFunc(Simulation.Qualeto.TimingStats<double> stats)
            {
                this.Stats = stats;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.CreateTimingState(this.Stats, null);
                return simulation.Invoke.Invoke(run);
            }
        }

        /// <summary>
        /// Returns its stored timing-double handle regardless of run.
        /// </summary>
        [Serializable]
        internal sealed class TimingDoubleConstantFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public BlockHandle Value;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TimingDoubleConstantFunc(BlockHandle value)
            {
                this.Value = value;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Runs Source for a Ref of double timing statistics, then the timing-double overload of
        /// RefDoubleToSimulation and its simulation, which hands back the wrapped handle.
        /// </summary>
        [Serializable]
        internal sealed class TimingDoubleBindFunc : FSharpFunc<Simulation.Qualeto.Run, BlockHandle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> Source;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TimingDoubleBindFunc(Simulation.Qualeto.Simulation<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>> source)
            {
                this.Source = source;
            }

            public override BlockHandle Invoke(Simulation.Qualeto.Run run)
            {
                Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>> cell = this.Source.Invoke.Invoke(run);
                Simulation.Qualeto.Simulation<BlockHandle> simulation = ModelFactory.RefDoubleToSimulation(cell);
                return simulation.Invoke.Invoke(run);
            }
        }
    }
}
