/*
 * Closed family of type symbols for the modeled language. A base class with a private constructor
 * has nested subclasses, one per scalar, statistics, dynamics, string or resource type. Three
 * composite types also hold an inner type. Each leaf type's ToString returns its surface name, so
 * printing a symbol gives text such as int or Dynamics<SamplingStats<float>>. Leaf types carry no
 * state, while the composite types add an inner symbol and a size or a dimension list.
 */
namespace Core
{
    /// <summary>
    /// Represents a type in the language.
    /// </summary>
    public class TypeSymbol
    {
        /// <summary>
        /// Private, so only the nested classes below can derive from this base, and no bare base
        /// instance can be created outside it; a new type symbol must be added as another nested
        /// class.
        /// </summary>
        private TypeSymbol()
        {
        }

        /// <summary>
        /// The unit type.
        /// </summary>
        public class Unit2 : TypeSymbol
        {
            public Unit2()
            {
            }

            /// <summary>
            /// Every leaf type returns a fixed literal, so its text never depends on instance
            /// state.
            /// </summary>
            public override string ToString()
            {
                return "unit";
            }
        }

        /// <summary>
        /// The integer type.
        /// </summary>
        public class IntType : TypeSymbol
        {
            public IntType()
            {
            }

            /// <summary>
            /// Int and float are the two element types that the statistics and dynamics subclasses
            /// below combine with.
            /// </summary>
            public override string ToString()
            {
                return "int";
            }
        }

        /// <summary>
        /// The float type.
        /// </summary>
        public class FloatType : TypeSymbol
        {
            public FloatType()
            {
            }

            public override string ToString()
            {
                return "float";
            }
        }

        /// <summary>
        /// The four statistics types pair SamplingStats or TimingStats with int or float. Each
        /// combination is its own subclass rather than a parameterized one, so a new element type
        /// needs new subclasses both here and in the Dynamics family.
        /// </summary>
        public class SamplingStatsInt : TypeSymbol
        {
            public SamplingStatsInt()
            {
            }

            public override string ToString()
            {
                return "SamplingStats<int>";
            }
        }

        public class SamplingStatsFloat : TypeSymbol
        {
            public SamplingStatsFloat()
            {
            }

            public override string ToString()
            {
                return "SamplingStats<float>";
            }
        }

        public class TimingStatsInt : TypeSymbol
        {
            public TimingStatsInt()
            {
            }

            public override string ToString()
            {
                return "TimingStats<int>";
            }
        }

        public class TimingStatsFloat : TypeSymbol
        {
            public TimingStatsFloat()
            {
            }

            public override string ToString()
            {
                return "TimingStats<float>";
            }
        }

        /// <summary>
        /// Dynamics types also fix their payload in the subclass. The printed name nests the
        /// payload, as in Dynamics&lt;TimingStats&lt;int&gt;&gt;, but no inner symbol is stored, so
        /// the payload can only be told from the subclass itself.
        /// </summary>
        public class DynamicsInt : TypeSymbol
        {
            public DynamicsInt()
            {
            }

            public override string ToString()
            {
                return "Dynamics<int>";
            }
        }

        public class DynamicsFloat : TypeSymbol
        {
            public DynamicsFloat()
            {
            }

            public override string ToString()
            {
                return "Dynamics<float>";
            }
        }

        public class DynamicsSamplingStatsInt : TypeSymbol
        {
            public DynamicsSamplingStatsInt()
            {
            }

            public override string ToString()
            {
                return "Dynamics<SamplingStats<int>>";
            }
        }

        public class DynamicsSamplingStatsFloat : TypeSymbol
        {
            public DynamicsSamplingStatsFloat()
            {
            }

            public override string ToString()
            {
                return "Dynamics<SamplingStats<float>>";
            }
        }

        public class DynamicsTimingStatsInt : TypeSymbol
        {
            public DynamicsTimingStatsInt()
            {
            }

            public override string ToString()
            {
                return "Dynamics<TimingStats<int>>";
            }
        }

        public class DynamicsTimingStatsFloat : TypeSymbol
        {
            public DynamicsTimingStatsFloat()
            {
            }

            public override string ToString()
            {
                return "Dynamics<TimingStats<float>>";
            }
        }

        /// <summary>
        /// String and Dynamics&lt;string&gt; come as a pair like int and float, but without
        /// statistics variants.
        /// </summary>
        public class StringType : TypeSymbol
        {
            public StringType()
            {
            }

            public override string ToString()
            {
                return "string";
            }
        }

        public class DynamicsString : TypeSymbol
        {
            public DynamicsString()
            {
            }

            public override string ToString()
            {
                return "Dynamics<string>";
            }
        }

        /// <summary>
        /// Block, Stream, Signal, Queue, Facility, Storage, MatchChain and LinkChain are plain
        /// markers printed by their bare names, with no type argument.
        /// </summary>
        public class BlockType : TypeSymbol
        {
            public BlockType()
            {
            }

            public override string ToString()
            {
                return "Block";
            }
        }

        public class StreamType : TypeSymbol
        {
            public StreamType()
            {
            }

            public override string ToString()
            {
                return "Stream";
            }
        }

        public class SignalType : TypeSymbol
        {
            public SignalType()
            {
            }

            public override string ToString()
            {
                return "Signal";
            }
        }

        public class QueueType : TypeSymbol
        {
            public QueueType()
            {
            }

            public override string ToString()
            {
                return "Queue";
            }
        }

        public class FacilityType : TypeSymbol
        {
            public FacilityType()
            {
            }

            public override string ToString()
            {
                return "Facility";
            }
        }

        public class StorageType : TypeSymbol
        {
            public StorageType()
            {
            }

            public override string ToString()
            {
                return "Storage";
            }
        }

        public class MatchChainType : TypeSymbol
        {
            public MatchChainType()
            {
            }

            public override string ToString()
            {
                return "MatchChain";
            }
        }

        public class LinkChainType : TypeSymbol
        {
            public LinkChainType()
            {
            }

            public override string ToString()
            {
                return "LinkChain";
            }
        }

        /// <summary>
        /// A type that wraps another type.
        /// </summary>
        public class WrappedType : TypeSymbol
        {
            /// <summary>
            /// The composite types do not override ToString, so they print as their runtime type
            /// name rather than surface syntax; the inner symbol is stored as given.
            /// </summary>
            public WrappedType(TypeSymbol inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// The wrapped type.
            /// </summary>
            public TypeSymbol Inner { get; }
        }

        /// <summary>
        /// A type with the specified size.
        /// </summary>
        public class SizedType : TypeSymbol
        {
            /// <summary>
            /// The size is stored without a range check, so zero or negative values are kept as
            /// passed.
            /// </summary>
            public SizedType(TypeSymbol inner, int size)
            {
                Inner = inner;
                Size = size;
            }

            /// <summary>
            /// The item type.
            /// </summary>
            public TypeSymbol Inner { get; }

            /// <summary>
            /// The size.
            /// </summary>
            public int Size { get; }
        }

        /// <summary>
        /// An array type with the specified dimensions.
        /// </summary>
        public class ArrayType : TypeSymbol
        {
            /// <summary>
            /// The caller's dimension array is stored by reference, so later changes to it show
            /// through. For example, new ArrayType(new FloatType(), new[] {3, 4}) keeps that
            /// FloatType as Inner and {3, 4} as Dimensions.
            /// </summary>
            public ArrayType(TypeSymbol inner, int[] dimensions)
            {
                Inner = inner;
                Dimensions = dimensions;
            }

            /// <summary>
            /// The item type.
            /// </summary>
            public TypeSymbol Inner { get; }

            /// <summary>
            /// The dimensions.
            /// </summary>
            public int[] Dimensions { get; }
        }
    }
}
