/*
 * Describes the types of the model language as immutable sets of bit flags, each with a display
 * name and an optional process kind, and offers the predefined shapes as static fields, many of
 * them aliases of the same instance. The static Is tests check that every bit of a trait mask is
 * present, and they answer false for null, so callers can pass a shape they do not have. Equality
 * and hashing look only at the bits and the kind, never at the name. New shapes come from Nothing,
 * ToDynamic, Replace and Combine, which build fresh instances and never change an existing one.
 */
using System;

namespace ExpressionSemantics
{
	/// <summary>
	/// The shape of a value of the model language: a scalar, a statistics, a resource, a stream,
	/// a block and so on. A shape is a set of traits; the static tests ask for one trait.
	/// </summary>
	public class ActionShape
	{
		/// <summary>
		/// The enum is long because Valid sits at bit 32, past the range of an int.
		/// </summary>
		[Flags]
		private enum Trait : long
		{
			None = 0,
			Scalar = 1L << 0,
			Integer = 1L << 1,
			Real = 1L << 2,
			Boolean = 1L << 3,
			Unit = 1L << 4,
			Text = 1L << 5,
			Time = 1L << 6,
			Dynamic = 1L << 7,
			Static = 1L << 8,
			SamplingStats = 1L << 9,
			TimingStats = 1L << 10,
			Storage = 1L << 11,
			Queue = 1L << 12,
			Facility = 1L << 13,
			Counter = 1L << 14,
			LinkChain = 1L << 15,
			MatchChain = 1L << 16,
			Stream = 1L << 17,
			Signal = 1L << 18,
			Process = 1L << 19,
			Block = 1L << 20,
			Generator = 1L << 21,
			Reference = 1L << 22,
			Table = 1L << 23,
			Vector = 1L << 24,
			Matrix = 1L << 25,
			Function = 1L << 26,
			Computation = 1L << 27,
			Action = 1L << 28,
			Attribute = 1L << 29,
			Query = 1L << 30,
			Entity = 1L << 31,
			/// <summary>
			/// Valid is never set by the field definitions; the constructor adds it to every shape
			/// that has a name, and Nothing has no name, so IsValid is false for it.
			/// </summary>
			Valid = 1L << 32
		}

		private readonly string name;
		private readonly Trait traits;
		private readonly ProcessKind kind;

		private ActionShape (string name, Trait traits, ProcessKind kind)
		{
			this.name = name;
			// A null name marks the ill-typed shape; every named shape gets Valid, so Int holds
			// Scalar, Integer and Valid.
			this.traits = traits | (name == null ? Trait.None : Trait.Valid);
			this.kind = kind;
		}

		private ActionShape (string name, Trait traits)
			: this (name, traits, null)
		{
		}

		/// <summary>
		/// Scalar and Double have the same bits, so Equals treats them as one shape even though
		/// they are separate instances with different names.
		/// </summary>
		public static readonly ActionShape Scalar = new ActionShape ("scalar", Trait.Scalar | Trait.Real);
		public static readonly ActionShape Double = new ActionShape ("double", Trait.Scalar | Trait.Real);
		/// <summary>
		/// Float and Real are the same instance as Double, so a reference comparison also holds for
		/// them.
		/// </summary>
		public static readonly ActionShape Float = Double;
		public static readonly ActionShape Real = Double;
		public static readonly ActionShape Int = new ActionShape ("int", Trait.Scalar | Trait.Integer);
		public static readonly ActionShape Integer = Int;
		public static readonly ActionShape IntShape = Int;
		public static readonly ActionShape Boolean = new ActionShape ("bool", Trait.Scalar | Trait.Boolean);
		public static readonly ActionShape DynamicBoolean = new ActionShape ("Dynamics<bool>", Trait.Scalar | Trait.Boolean | Trait.Dynamic);
		public static readonly ActionShape DynamicInteger = new ActionShape ("Dynamics<int>", Trait.Scalar | Trait.Integer | Trait.Dynamic);
		public static readonly ActionShape IntDynamics = DynamicInteger;
		public static readonly ActionShape Unit = new ActionShape ("unit", Trait.Unit);
		public static readonly ActionShape VOID = Unit;
		public static readonly ActionShape Text = new ActionShape ("string", Trait.Text);
		/// <summary>
		/// Time keeps Real, so the real-number tests and Combine treat it as a real scalar.
		/// </summary>
		public static readonly ActionShape Time = new ActionShape ("time", Trait.Scalar | Trait.Real | Trait.Time);

		/// <summary>
		/// The statistics shapes carry Integer or Real without Scalar, so IsInt and IsDouble are
		/// false for them; the statistics tests check the number bit together with the statistics
		/// bit instead.
		/// </summary>
		public static readonly ActionShape IntSamplingStats = new ActionShape ("SamplingStats<int>", Trait.SamplingStats | Trait.Integer);
		public static readonly ActionShape IntegerSamplingStats = IntSamplingStats;
		public static readonly ActionShape SamplingStatsInt = IntSamplingStats;
		public static readonly ActionShape DoubleSamplingStats = new ActionShape ("SamplingStats<double>", Trait.SamplingStats | Trait.Real);
		public static readonly ActionShape FloatSamplingStats = DoubleSamplingStats;
		public static readonly ActionShape SamplingStatsDouble = DoubleSamplingStats;
		public static readonly ActionShape SamplingStats = DoubleSamplingStats;
		public static readonly ActionShape StatsShape = DoubleSamplingStats;
		public static readonly ActionShape WaitStatistics = DoubleSamplingStats;
		public static readonly ActionShape IntTimingStats = new ActionShape ("TimingStats<int>", Trait.TimingStats | Trait.Integer);
		public static readonly ActionShape IntegerTimingStats = IntTimingStats;
		public static readonly ActionShape TimingStatsInt = IntTimingStats;
		public static readonly ActionShape DoubleTimingStats = new ActionShape ("TimingStats<double>", Trait.TimingStats | Trait.Real);
		public static readonly ActionShape FloatTimingStats = DoubleTimingStats;
		public static readonly ActionShape TimingStatsDouble = DoubleTimingStats;
		public static readonly ActionShape IntTimingStatsDynamics = new ActionShape ("Dynamics<TimingStats<int>>", Trait.TimingStats | Trait.Integer | Trait.Dynamic);

		/// <summary>
		/// Entity marks these shapes as model entities, and it also makes them fail IsPure.
		/// </summary>
		public static readonly ActionShape Counter = new ActionShape ("TransactCounter", Trait.Counter | Trait.Entity);
		public static readonly ActionShape MatchChain = new ActionShape ("MatchChain", Trait.MatchChain | Trait.Entity);
		/// <summary>
		/// Table also carries Function, so IsFunction is true for it just as for ScalarFunction.
		/// </summary>
		public static readonly ActionShape Table = new ActionShape ("table", Trait.Table | Trait.Function);
		public static readonly ActionShape Vector = new ActionShape ("vector", Trait.Vector);
		public static readonly ActionShape Matrix = new ActionShape ("matrix", Trait.Matrix);
		public static readonly ActionShape ScalarFunction = new ActionShape ("function", Trait.Function);
		public static readonly ActionShape Attribute = new ActionShape ("attribute", Trait.Attribute);
		public static readonly ActionShape Comprehension = new ActionShape ("comprehension", Trait.Query);
		public static readonly ActionShape IntegerComputation = new ActionShape ("Computation<int>", Trait.Computation | Trait.Integer);
		/// <summary>
		/// The accumulators carry Dynamic, so unlike IntegerComputation they are not pure.
		/// </summary>
		public static readonly ActionShape IntegerAccumulator = new ActionShape ("Accumulator<int>", Trait.Computation | Trait.Integer | Trait.Dynamic);
		public static readonly ActionShape DoubleAccumulator = new ActionShape ("Accumulator<double>", Trait.Computation | Trait.Real | Trait.Dynamic);
		public static readonly ActionShape Action = new ActionShape ("action", Trait.Action);
		public static readonly ActionShape ActionType = Action;
		public static readonly ActionShape Process = new ActionShape ("Proc<unit>", Trait.Process);
		public static readonly ActionShape Signal = new ActionShape ("Signal<unit>", Trait.Signal);
		/// <summary>
		/// StaticSignal has the same name as Signal but differs by the Static bit, so the two are
		/// not equal.
		/// </summary>
		public static readonly ActionShape StaticSignal = new ActionShape ("Signal<unit>", Trait.Signal | Trait.Static);
		public static readonly ActionShape StaticStream = new ActionShape ("Stream<unit>", Trait.Stream | Trait.Static);
		public static readonly ActionShape IntStream = new ActionShape ("Stream<int>", Trait.Stream | Trait.Integer);
		public static readonly ActionShape SamplingStatsStream = new ActionShape ("Stream<SamplingStats<double>>", Trait.Stream | Trait.SamplingStats | Trait.Real);
		public static readonly ActionShape IntTimingStatsStream = new ActionShape ("Stream<TimingStats<int>>", Trait.Stream | Trait.TimingStats | Trait.Integer);
		/// <summary>
		/// EmptyStreamType, IntStream and StaticStream all pass IsStream; they differ only in their
		/// number bit and their Static bit.
		/// </summary>
		public static readonly ActionShape EmptyStreamType = new ActionShape ("Stream<unit>", Trait.Stream);
		public static readonly ActionShape Block = new ActionShape ("Block", Trait.Block);
		public static readonly ActionShape BlockShape = Block;
		/// <summary>
		/// QueueBlockShape passes IsBlock but not IsQueue, because IsQueue also asks for Entity.
		/// </summary>
		public static readonly ActionShape QueueBlockShape = new ActionShape ("Block<Queue>", Trait.Block | Trait.Queue);
		public static readonly ActionShape EnterType = new ActionShape ("Block<Storage>", Trait.Block | Trait.Storage);
		public static readonly ActionShape LeakFlow = new ActionShape ("leak", Trait.Scalar | Trait.Real | Trait.Dynamic);
		/// <summary>
		/// The three generators are the only predefined shapes with a kind; ArrivalBlockGenerator
		/// is the same instance as ArrivalGenerator.
		/// </summary>
		public static readonly ActionShape TransactGenerator = new ActionShape ("GeneratorBlock<Transact>", Trait.Generator | Trait.Block, ProcessKind.Transact);
		public static readonly ActionShape ArrivalGenerator = new ActionShape ("GeneratorBlock<Arrival>", Trait.Generator | Trait.Block, ProcessKind.Arrival);
		public static readonly ActionShape ArrivalBlockGenerator = ArrivalGenerator;
		public static readonly ActionShape PreemptibleBlockGenerator = new ActionShape ("GeneratorBlock<PreemptibleArrival>", Trait.Generator | Trait.Block, ProcessKind.PreemptibleArrival);
		/// <summary>
		/// These facility members carry Facility without Entity, so IsFacilityType matches them and
		/// IsFacility does not.
		/// </summary>
		public static readonly ActionShape FacilityInterrupted = new ActionShape ("Facility.interrupted", Trait.Scalar | Trait.Integer | Trait.Facility);
		public static readonly ActionShape FacilityQueueLength = new ActionShape ("Facility.queueLength", Trait.Scalar | Trait.Integer | Trait.Facility);
		public static readonly ActionShape FacilityQueueLengthStats = new ActionShape ("Facility.queueLengthStats", Trait.TimingStats | Trait.Integer | Trait.Facility);
		public static readonly ActionShape FacilityTotalHoldingTime = new ActionShape ("Facility.totalHoldingTime", Trait.Scalar | Trait.Real | Trait.Facility);

		/// <summary>
		/// A shape that matches nothing: the shape of an ill-typed expression.
		/// </summary>
		public static ActionShape Nothing ()
		{
			// Each call builds a new instance, and it prints as "nothing"; all of them are equal
			// to one another, since they share the None bits and a null kind.
			return new ActionShape (null, Trait.None);
		}

		private bool Has (Trait t)
		{
			// Every bit of the mask must be set, not just one: for Scalar and Integer, Int passes,
			// Double fails for lack of Integer, and IntSamplingStats fails for lack of Scalar.
			return (this.traits & t) == t;
		}

		private static bool Has (ActionShape s, Trait t)
		{
			// A null shape fails every test instead of throwing.
			return s != null && s.Has (t);
		}

		public static bool IsValid (ActionShape s) { return Has (s, Trait.Valid); }
		public static bool IsScalar (ActionShape s) { return Has (s, Trait.Scalar); }
		/// <summary>
		/// IsInt and IsInteger are the same test; DynamicInteger passes too, because extra bits
		/// such as Dynamic are allowed.
		/// </summary>
		public static bool IsInt (ActionShape s) { return Has (s, Trait.Scalar | Trait.Integer); }
		public static bool IsInteger (ActionShape s) { return Has (s, Trait.Scalar | Trait.Integer); }
		public static bool IsDouble (ActionShape s) { return Has (s, Trait.Scalar | Trait.Real); }
		public static bool IsFloat (ActionShape s) { return Has (s, Trait.Scalar | Trait.Real); }
		public static bool IsReal (ActionShape s) { return Has (s, Trait.Scalar | Trait.Real); }
		public static bool IsDynamic (ActionShape s) { return Has (s, Trait.Dynamic); }
		public static bool IsStatic (ActionShape s) { return Has (s, Trait.Static); }
		/// <summary>
		/// This is the only static test that asks for bits to be absent rather than present.
		/// </summary>
		public static bool IsPure (ActionShape s) { return s != null && s.IsPure (); }
		public static bool IsIntSamplingStats (ActionShape s) { return Has (s, Trait.SamplingStats | Trait.Integer); }
		public static bool IsIntegerSamplingStats (ActionShape s) { return IsIntSamplingStats (s); }
		public static bool IsSamplingStatsInt (ActionShape s) { return IsIntSamplingStats (s); }
		public static bool IsDoubleSamplingStats (ActionShape s) { return Has (s, Trait.SamplingStats | Trait.Real); }
		public static bool IsFloatSamplingStats (ActionShape s) { return IsDoubleSamplingStats (s); }
		public static bool IsSamplingStatsDouble (ActionShape s) { return IsDoubleSamplingStats (s); }
		public static bool IsIntTimingStats (ActionShape s) { return Has (s, Trait.TimingStats | Trait.Integer); }
		public static bool IsIntegerTimingStats (ActionShape s) { return IsIntTimingStats (s); }
		public static bool IsTimingStatsInt (ActionShape s) { return IsIntTimingStats (s); }
		public static bool IsDoubleTimingStats (ActionShape s) { return Has (s, Trait.TimingStats | Trait.Real); }
		public static bool IsFloatTimingStats (ActionShape s) { return IsDoubleTimingStats (s); }
		public static bool IsTimingStatsDouble (ActionShape s) { return IsDoubleTimingStats (s); }
		/// <summary>
		/// Both Storage and Entity are required, so EnterType, which has Storage only, does not
		/// pass.
		/// </summary>
		public static bool IsStorage (ActionShape s) { return Has (s, Trait.Storage | Trait.Entity); }
		public static bool IsQueue (ActionShape s) { return Has (s, Trait.Queue | Trait.Entity); }
		public static bool IsAnyQueueStorage (ActionShape s) { return IsQueue (s) || IsStorage (s); }
		public static bool IsFacility (ActionShape s) { return Has (s, Trait.Facility | Trait.Entity); }
		public static bool IsFacilityType (ActionShape s) { return Has (s, Trait.Facility); }
		public static bool IsTransactCounter (ActionShape s) { return Has (s, Trait.Counter | Trait.Entity); }
		public static bool IsCounter (ActionShape s) { return Has (s, Trait.Counter); }
		public static bool IsLinkChain (ActionShape s) { return Has (s, Trait.LinkChain | Trait.Entity); }
		public static bool IsMatchChain (ActionShape s) { return Has (s, Trait.MatchChain | Trait.Entity); }
		public static bool IsBlockChain (ActionShape s) { return IsLinkChain (s) || IsMatchChain (s); }
		public static bool IsEntity (ActionShape s) { return Has (s, Trait.Entity); }
		public static bool IsStream (ActionShape s) { return Has (s, Trait.Stream); }
		public static bool IsSignal (ActionShape s) { return Has (s, Trait.Signal); }
		public static bool IsBlock (ActionShape s) { return Has (s, Trait.Block); }
		public static bool IsGenerator (ActionShape s) { return Has (s, Trait.Generator); }
		public static bool IsReference (ActionShape s) { return Has (s, Trait.Reference); }
		public static bool IsTable (ActionShape s) { return Has (s, Trait.Table); }
		public static bool IsVector (ActionShape s) { return Has (s, Trait.Vector); }
		public static bool IsFunction (ActionShape s) { return Has (s, Trait.Function); }
		public static bool IsAction (ActionShape s) { return Has (s, Trait.Action); }
		public static bool IsQuery (ActionShape s) { return Has (s, Trait.Query); }

		public bool IsPure ()
		{
			// A shape is pure when none of the listed bits is set: Time is pure, LeakFlow is not
			// because of Dynamic, and QueueBlockShape is not because of Block.
			return (this.traits & (Trait.Dynamic | Trait.Process | Trait.Block | Trait.Signal | Trait.Stream | Trait.Entity)) == 0;
		}

		public bool IsComputation ()
		{
			return Has (Trait.Computation);
		}

		/// <summary>
		/// Same test as the static IsStorage, but without the null check.
		/// </summary>
		public bool IsStorage ()
		{
			return Has (Trait.Storage | Trait.Entity);
		}

		/// <summary>
		/// The kind of items of a stream or of a generator.
		/// </summary>
		public ProcessKind Kind ()
		{
			// Null for every predefined shape except the three generators.
			return this.kind;
		}

		public ProcessKind GetProcessKind ()
		{
			return this.kind;
		}

		/// <summary>
		/// The same shape whose values change over time.
		/// </summary>
		public ActionShape ToDynamic ()
		{
			// Adds Dynamic and wraps the name: Int.ToDynamic() gives "Dynamics<int>" with Scalar,
			// Integer, Dynamic and Valid, which equals DynamicInteger. Calling it a second time
			// wraps the name again but leaves the bits as they are.
			return new ActionShape ("Dynamics<" + this.name + ">", this.traits | Trait.Dynamic, this.kind);
		}

		/// <summary>
		/// The same shape with its scalar part taken from the specified shape: an integer
		/// statistics becomes a real one.
		/// </summary>
		public ActionShape Replace (ActionShape scalar)
		{
			// Only these three number bits are swapped; every other bit of this shape stays.
			const Trait number = Trait.Integer | Trait.Real | Trait.Boolean;
			// Example: IntTimingStats.Replace(Double) clears Integer and takes Real from Double,
			// which gives TimingStats, Real and Valid, the bits of DoubleTimingStats; the kind
			// stays that of this shape.
			return new ActionShape (this.name, (this.traits & ~number) | (scalar.traits & number), this.kind);
		}

		/// <summary>
		/// The shape that both shapes have: equal shapes give themselves; an integer and a real
		/// number give the real number; anything else gives an invalid shape.
		/// </summary>
		public ActionShape Combine (ActionShape other)
		{
			// A null argument leaves this shape as the result.
			if (other == null)
				return this;
			// Equal bits return this shape even when the kinds differ.
			if (this.traits == other.traits)
				return this;
			// Int with Double gives Double, whichever side each is on; Int with Boolean has no
			// Real side and falls through to Nothing. When both sides are real, this shape wins:
			// Double.Combine(Time) gives Double, and Time.Combine(Double) gives Time.
			if (IsScalar (this) && IsScalar (other) && (Has (this, Trait.Real) || Has (other, Trait.Real)))
				return Has (this, Trait.Real) ? this : other;
			return Nothing ();
		}

		/// <summary>
		/// Unify and Maximum are other names for Combine.
		/// </summary>
		public ActionShape Unify (ActionShape other)
		{
			return Combine (other);
		}

		public ActionShape Maximum (ActionShape other)
		{
			return Combine (other);
		}

		public override bool Equals (object obj)
		{
			var other = obj as ActionShape;
			// The name takes no part, so Scalar equals Double; the kind goes through
			// object.Equals, which compares references because ProcessKind does not override it.
			return other != null && other.traits == this.traits && Equals (other.kind, this.kind);
		}

		public override int GetHashCode ()
		{
			// Hashing the bits alone stays consistent with Equals, since equal shapes always have
			// equal bits.
			return this.traits.GetHashCode ();
		}

		public override string ToString ()
		{
			// A shape without a name, such as one made by Nothing, prints as "nothing".
			return this.name ?? "nothing";
		}
	}
}
