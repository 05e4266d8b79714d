/*
 * Wraps one boxed simulation entity in one of twelve sealed cases of an abstract handle. The
 * handle records which case it is in an integer tag. Callers build handles only through the Create
 * overloads, and the C# compiler picks the overload from the static type of the boxed argument.
 * Each case keeps its value in Item and fixes its tag in its constructor. Some cases also expose
 * Item under other property names.
 */
using System;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    /// <summary>
    /// An entity of the model: a queue, facility, storage, match chain, link chain, transact
    /// counter or reference, one entity or an array of them. Tag gives the kind, 0 to 11, in the
    /// order of the cases below.
    /// </summary>
    [Serializable]
    public abstract class BlockHandle
    {
        /// <summary>
        /// Internal, so only types in this assembly can derive; each case passes its own fixed tag.
        /// </summary>
        internal BlockHandle(int tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// Set once in the constructor. For example, a storage handle has tag 2 and a handle for
        /// double timing statistics has tag 11.
        /// </summary>
        public int Tag { get; }

        /// <summary>
        /// Returns the same value as Tag.
        /// </summary>
        public int A => Tag;
        /// <summary>
        /// Overload resolution happens at compile time, so a boxed value whose static type is, for
        /// example, Boxed&lt;Ref&lt;int&gt;&gt; always becomes an IntRefCell with tag 6.
        /// </summary>
        public static BlockHandle Create(Boxed<Queue> x) => new QueueResource(x);
        public static BlockHandle Create(Boxed<Facility<FSharpMap<string, object>>> x) => new FacilityResource(x);
        public static BlockHandle Create(Boxed<Storage> x) => new StorageResource(x);
        public static BlockHandle Create(Boxed<MatchChain> x) => new MatchChainState(x);
        public static BlockHandle Create(Boxed<LinkChain<FSharpMap<string, object>>> x) => new LinkChainEntity(x);
        public static BlockHandle Create(Boxed<TransactCounter> x) => new TransactCounterState(x);
        public static BlockHandle Create(Boxed<Ref<int>> x) => new IntRefCell(x);
        public static BlockHandle Create(Boxed<Ref<double>> x) => new DoubleRefCell(x);
        public static BlockHandle Create(Boxed<Ref<SamplingStats<int>>> x) => new IntSamplingStatsRefComputation(x);
        public static BlockHandle Create(Boxed<Ref<SamplingStats<double>>> x) => new DoubleSamplingStatsRefComputation(x);
        public static BlockHandle Create(Boxed<Ref<TimingStats<int>>> x) => new IntTimingStatsRefComputation(x);
        public static BlockHandle Create(Boxed<Ref<TimingStats<double>>> x) => new DoubleTimingStatsRefComputation(x);

        /// <summary>
        /// Every case below follows one pattern: an internal constructor that passes the tag and
        /// stores the boxed value, plus a read-only Item that returns it.
        /// </summary>
        [Serializable]
        public sealed class QueueResource : BlockHandle
        {
            internal QueueResource(Boxed<Queue> x) : base(0)
            {
                Item = x;
            }

            public Boxed<Queue> Item { get; }

            /// <summary>
            /// Returns the stored Item under the name of the wrapped kind.
            /// </summary>
            public Boxed<Queue> Queue => Item;
        }

        [Serializable]
        public sealed class FacilityResource : BlockHandle
        {
            internal FacilityResource(Boxed<Facility<FSharpMap<string, object>>> x) : base(1)
            {
                Item = x;
            }

            public Boxed<Facility<FSharpMap<string, object>>> Item { get; }

            public Boxed<Facility<FSharpMap<string, object>>> Facility => Item;
        }

        [Serializable]
        public sealed class StorageResource : BlockHandle
        {
            internal StorageResource(Boxed<Storage> x) : base(2)
            {
                Item = x;
            }

            public Boxed<Storage> Item { get; }

            public Boxed<Storage> Storage => Item;
        }

        /// <summary>
        /// Unlike the queue, facility and storage cases, this case exposes the value only through
        /// Item.
        /// </summary>
        [Serializable]
        public sealed class MatchChainState : BlockHandle
        {
            internal MatchChainState(Boxed<MatchChain> x) : base(3)
            {
                Item = x;
            }

            public Boxed<MatchChain> Item { get; }
        }

        [Serializable]
        public sealed class LinkChainEntity : BlockHandle
        {
            internal LinkChainEntity(Boxed<LinkChain<FSharpMap<string, object>>> x) : base(4)
            {
                Item = x;
            }

            public Boxed<LinkChain<FSharpMap<string, object>>> Item { get; }
        }

        [Serializable]
        public sealed class TransactCounterState : BlockHandle
        {
            internal TransactCounterState(Boxed<TransactCounter> x) : base(5)
            {
                Item = x;
            }

            public Boxed<TransactCounter> Item { get; }
        }

        [Serializable]
        public sealed class IntRefCell : BlockHandle
        {
            internal IntRefCell(Boxed<Ref<int>> x) : base(6)
            {
                Item = x;
            }

            public Boxed<Ref<int>> Item { get; }

            /// <summary>
            /// Reference and zf both return the same stored Item.
            /// </summary>
            public Boxed<Ref<int>> Reference => Item;

            internal Boxed<Ref<int>> zf => Item;
        }

        [Serializable]
        public sealed class DoubleRefCell : BlockHandle
        {
            internal DoubleRefCell(Boxed<Ref<double>> x) : base(7)
            {
                Item = x;
            }

            public Boxed<Ref<double>> Item { get; }

            public Boxed<Ref<double>> Reference => Item;

            internal Boxed<Ref<double>> zg => Item;
        }

        /// <summary>
        /// Both properties below return the stored Item, as in the other reference cases.
        /// </summary>
        [Serializable]
        public sealed class IntSamplingStatsRefComputation : BlockHandle
        {
            internal IntSamplingStatsRefComputation(Boxed<Ref<SamplingStats<int>>> x) : base(8)
            {
                Item = x;
            }

            public Boxed<Ref<SamplingStats<int>>> Item { get; }

            public Boxed<Ref<SamplingStats<int>>> Reference => Item;

            internal Boxed<Ref<SamplingStats<int>>> zh => Item;
        }

        [Serializable]
        public sealed class DoubleSamplingStatsRefComputation : BlockHandle
        {
            internal DoubleSamplingStatsRefComputation(Boxed<Ref<SamplingStats<double>>> x) : base(9)
            {
                Item = x;
            }

            public Boxed<Ref<SamplingStats<double>>> Item { get; }

            public Boxed<Ref<SamplingStats<double>>> Reference => Item;

            internal Boxed<Ref<SamplingStats<double>>> zi => Item;
        }

        [Serializable]
        public sealed class IntTimingStatsRefComputation : BlockHandle
        {
            internal IntTimingStatsRefComputation(Boxed<Ref<TimingStats<int>>> x) : base(10)
            {
                Item = x;
            }

            public Boxed<Ref<TimingStats<int>>> Item { get; }

            public Boxed<Ref<TimingStats<int>>> Reference => Item;

            internal Boxed<Ref<TimingStats<int>>> zj => Item;
        }

        [Serializable]
        public sealed class DoubleTimingStatsRefComputation : BlockHandle
        {
            internal DoubleTimingStatsRefComputation(Boxed<Ref<TimingStats<double>>> x) : base(11)
            {
                Item = x;
            }

            public Boxed<Ref<TimingStats<double>>> Item { get; }

            public Boxed<Ref<TimingStats<double>>> Reference => Item;

            internal Boxed<Ref<TimingStats<double>>> zk => Item;
        }
    }
}
