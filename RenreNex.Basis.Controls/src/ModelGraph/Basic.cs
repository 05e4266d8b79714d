/*
 * Represents type masks as immutable bit sets with an optional qualifier, and computes
 * intersections and conversions between their nested and plain forms. TypeMask stores a long bit
 * set whose composite values overlap. For example, Pinned contains the bits of Sized and Optional,
 * so every mapping helper tests the widest flags first. Intersect, ToPositive and ToNegative each
 * try MapOptional, then TryMapCommon, then MapScoped, and return a shared static instance, this,
 * or CounterDefaults.a. Qualifier applies the same scheme to a smaller int bit set, and its
 * Combine lets Intersect choose between the Full and Optional variants of a mask. Both classes
 * compare by reference, so results are checked against the static fields.
 */
using System;
using CodeDomAdapters;

namespace ModelGraph
{
	#region TypeMask

	/// <summary>
	/// Represents a set of type flags together with an optional qualifier.
	/// </summary>
	public class TypeMask
	{
		/// <summary>
		/// A composite bit set: one mask can carry several MaskFlags bits, and a named flag such as
		/// Pinned is itself several bits.
		/// </summary>
		protected readonly MaskFlags Flags;
		/// <summary>
		/// Null for every mask built with the one-argument constructor. The Full and Optional
		/// variants (TaggedFull, TaggedOptional and so on) carry Qualifier.Full or
		/// Qualifier.Optional here.
		/// </summary>
		protected readonly Qualifier Qualifier;

		/// <summary>
		/// The constructors are protected, so outside code obtains masks only through the static
		/// fields or the mapping methods, which hand those instances back.
		/// </summary>
		protected TypeMask( MaskFlags flags )
		{
			Flags = flags;
			Qualifier = null;
		}

		protected TypeMask( MaskFlags flags, Qualifier qualifier )
		{
			Flags = flags;
			Qualifier = qualifier;
		}

		/// <summary>
		/// Returns the qualifier of the mask.
		/// </summary>
		public Qualifier GetQualifier()
		{
			return Qualifier;
		}

		/// <summary>
		/// True only when every bit of flag is set, not just any of them. Has(14, 6) is true
		/// because Pinned contains Sized, but Has(6, 14) is false. This containment is why the
		/// mappers test composite flags before their parts.
		/// </summary>
		private static bool Has( MaskFlags flags, MaskFlags flag )
		{
			return ( flags & flag ) == flag;
		}

		/// <summary>
		/// The instance queries inherit the containment rules. HasOptional is true for the Sized
		/// (6), Pinned (14) and Rooted (18) masks, and HasBounded is true for Shared (192).
		/// </summary>
		public bool HasMarked() { return Has( Flags, MaskFlags.Marked ); }
		public bool HasOptional() { return Has( Flags, MaskFlags.Optional ); }
		public bool HasSized() { return Has( Flags, MaskFlags.Sized ); }
		public bool HasPinned() { return Has( Flags, MaskFlags.Pinned ); }
		public bool HasNested() { return Has( Flags, MaskFlags.Nested ); }
		public bool HasBounded() { return Has( Flags, MaskFlags.Bounded ); }
		public bool HasShared() { return Has( Flags, MaskFlags.Shared ); }
		public bool HasCyclic() { return Has( Flags, MaskFlags.Cyclic ); }
		public bool HasRooted() { return Has( Flags, MaskFlags.Rooted ); }
		public bool HasSealed() { return Has( Flags, MaskFlags.Sealed ); }
		public bool HasFrozen() { return Has( Flags, MaskFlags.Frozen ); }
		public bool HasVolatile() { return Has( Flags, MaskFlags.Volatile ); }
		public bool HasPacked() { return Has( Flags, MaskFlags.Packed ); }
		public bool HasTagged() { return Has( Flags, MaskFlags.Tagged ); }
		public bool HasAligned() { return Has( Flags, MaskFlags.Aligned ); }
		public bool HasIndexed() { return Has( Flags, MaskFlags.Typed ); }
		public bool HasTyped() { return Has( Flags, MaskFlags.Indexed ); }
		public bool HasRanged() { return Has( Flags, MaskFlags.Ranged ); }
		public bool HasKeyed() { return Has( Flags, MaskFlags.Keyed ); }
		public bool HasSigned() { return Has( Flags, MaskFlags.Signed ); }
		public bool HasBoxed() { return Has( Flags, MaskFlags.Boxed ); }
		public bool HasLooped() { return Has( Flags, MaskFlags.Looped ); }
		public bool HasNamed() { return Has( Flags, MaskFlags.Named ); }
		public bool HasDynamic() { return Has( Flags, MaskFlags.Dynamic ); }
		public bool HasCached() { return Has( Flags, MaskFlags.Cached ); }
		public bool HasGeneric() { return Has( Flags, MaskFlags.Generic ); }
		public bool HasWeak() { return Has( Flags, MaskFlags.Weak ); }
		public bool HasGlobal() { return Has( Flags, MaskFlags.Global ); }
		public bool HasLazy() { return Has( Flags, MaskFlags.Lazy ); }
		public bool HasStatic() { return Has( Flags, MaskFlags.Static ); }
		public bool HasInline() { return Has( Flags, MaskFlags.Inline ); }
		public bool HasReadonly() { return Has( Flags, MaskFlags.Readonly ); }
		public bool HasPooled() { return Has( Flags, MaskFlags.Pooled ); }
		public bool HasAsync() { return Has( Flags, MaskFlags.Async ); }

		/// <summary>
		/// Null-tolerant counterparts of the Has methods: a null mask gives false instead of
		/// throwing. IsOptional(TypeMask.Sized) is true because 6 includes the Optional bit 2.
		/// </summary>
		public static bool IsMarked( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Marked ); }
		public static bool IsOptional( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Optional ); }
		public static bool IsSized( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Sized ); }
		public static bool IsPinned( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Pinned ); }
		public static bool IsNested( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Nested ); }
		public static bool IsBounded( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Bounded ); }
		public static bool IsShared( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Shared ); }
		public static bool IsCyclic( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Cyclic ); }
		public static bool IsRooted( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Rooted ); }
		public static bool IsSealed( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Sealed ); }
		public static bool IsFrozen( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Frozen ); }
		public static bool IsVolatile( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Volatile ); }
		public static bool IsPacked( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Packed ); }
		public static bool IsTagged( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Tagged ); }
		public static bool IsAligned( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Aligned ); }
		public static bool IsTyped( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Typed ); }
		public static bool IsIndexed( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Indexed ); }
		public static bool IsRanged( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Ranged ); }
		public static bool IsKeyed( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Keyed ); }
		public static bool IsSigned( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Signed ); }
		public static bool IsBoxed( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Boxed ); }
		public static bool IsLooped( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Looped ); }
		public static bool IsNamed( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Named ); }
		public static bool IsDynamic( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Dynamic ); }
		public static bool IsCached( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Cached ); }
		public static bool IsGeneric( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Generic ); }
		public static bool IsWeak( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Weak ); }
		public static bool IsGlobal( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Global ); }
		public static bool IsLazy( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Lazy ); }
		public static bool IsStatic( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Static ); }
		public static bool IsInline( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Inline ); }
		public static bool IsReadonly( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Readonly ); }
		public static bool IsPooled( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Pooled ); }
		public static bool IsAsync( TypeMask mask ) { return mask != null && Has( mask.Flags, MaskFlags.Async ); }

		/// <summary>
		/// Chooses the full or the optional variant depending on the qualifier.
		/// </summary>
		private static TypeMask Select( Qualifier qualifier, TypeMask full, TypeMask optional )
		{
			// Full must be tested before Optional. Qualifier.Full (14) contains the Optional bit
			// (2), so IsOptional is also true for Full, and testing it first would pick the
			// optional variant for a full qualifier.
			if (Qualifier.IsFull( qualifier ))
			{
				return full;
			}
			if (Qualifier.IsOptional( qualifier ))
			{
				return optional;
			}
			// Reached when the qualifier is null or is neither Full nor Optional, for example
			// Qualifier.Sized, which Combine can return.
			return CounterDefaults.a;
		}

		/// <summary>
		/// Chooses the optional variant if the qualifier is optional.
		/// </summary>
		private static TypeMask SelectOptional( Qualifier qualifier, TypeMask optional )
		{
			// Unlike Select, this has no full variant. A Full qualifier still passes IsOptional
			// (14 contains 2), so it also yields the optional mask. A null or Sized qualifier
			// falls through.
			return Qualifier.IsOptional( qualifier ) ? optional : CounterDefaults.a;
		}

		/// <summary>
		/// Maps the optional family of flags to its plain or nested mask.
		/// </summary>
		private static TypeMask MapOptional( MaskFlags flags, bool nested )
		{
			// Pinned (14) contains Sized (6), so Pinned is checked first. Otherwise a Pinned input
			// would be reported as Sized. Rooted (18) shares only the Optional bit with the other
			// two, so its position relative to them does not change the result.
			if (Has( flags, MaskFlags.Pinned ))
			{
				return nested ? PinnedNested : Pinned;
			}
			if (Has( flags, MaskFlags.Sized ))
			{
				return nested ? SizedNested : Sized;
			}
			if (Has( flags, MaskFlags.Rooted ))
			{
				return nested ? RootedNested : Rooted;
			}
			// Any input that reaches here carries the Optional bit, because callers only call this
			// after testing Optional. Intersecting Pinned (14) with Rooted (18) leaves 2, which
			// lands here as Optional.
			return nested ? OptionalNested : Optional;
		}

		/// <summary>
		/// Maps the flags that do not depend on nesting.
		/// </summary>
		private static bool TryMapCommon( MaskFlags flags, Qualifier qualifier, out TypeMask result )
		{
			// Order matters for overlapping values. Shared (192) includes Bounded (64), so Shared
			// is tested first, and Shared intersected with Bounded gives 64, i.e. Bounded.
			// Otherwise the first flag present wins, so a mask carrying several independent flags
			// maps to whichever appears earliest in this chain.
			if (Has( flags, MaskFlags.Shared ))
				result = Shared;
			else if (Has( flags, MaskFlags.Bounded ))
				result = Bounded;
			else if (Has( flags, MaskFlags.Cyclic ))
				result = Cyclic;
			else if (Has( flags, MaskFlags.Marked ))
				result = CounterDefaults.a;
			else if (Has( flags, MaskFlags.Sealed ))
				result = CounterDefaults.a;
			else if (Has( flags, MaskFlags.Volatile ))
				result = Volatile;
			else if (Has( flags, MaskFlags.Packed ))
				result = Packed;
			else if (Has( flags, MaskFlags.Tagged ))
				result = Select( qualifier, TaggedFull, TaggedOptional );
			else if (Has( flags, MaskFlags.Aligned ))
				result = Select( qualifier, AlignedFull, AlignedOptional );
			else if (Has( flags, MaskFlags.Typed ))
				result = Select( qualifier, IndexedFull, IndexedOptional );
			else if (Has( flags, MaskFlags.Indexed ))
				result = Select( qualifier, TypedFull, TypedOptional );
			else if (Has( flags, MaskFlags.Ranged ))
				result = Select( qualifier, RangedFull, RangedOptional );
			else if (Has( flags, MaskFlags.Keyed ))
				result = Keyed;
			else if (Has( flags, MaskFlags.Signed ))
				result = Signed;
			else if (Has( flags, MaskFlags.Boxed ))
				result = Boxed;
			else if (Has( flags, MaskFlags.Looped ))
				result = SelectOptional( qualifier, LoopedOptional );
			else if (Has( flags, MaskFlags.Named ))
				result = Named;
			else if (Has( flags, MaskFlags.Dynamic ))
				result = Dynamic;
			else if (Has( flags, MaskFlags.Cached ))
				result = SelectOptional( qualifier, CachedOptional );
			else if (Has( flags, MaskFlags.Generic ))
				result = Generic;
			else
			{
				// False tells the caller to fall back to MapScoped. Weak, Global, Lazy, Static,
				// Pooled and any unmatched bits end up here.
				result = null;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps the scoped flags to their plain or nested mask.
		/// </summary>
		private static TypeMask MapScoped( MaskFlags flags, bool nested )
		{
			// Like MapOptional, the first matching flag decides the result. These flags do not
			// overlap one another, so their order only matters when several are set at once.
			if (Has( flags, MaskFlags.Weak ))
			{
				return nested ? WeakNested : Weak;
			}
			if (Has( flags, MaskFlags.Global ))
			{
				return nested ? GlobalNested : Global;
			}
			if (Has( flags, MaskFlags.Lazy ))
			{
				return nested ? LazyNested : Lazy;
			}
			if (Has( flags, MaskFlags.Static ))
			{
				return nested ? StaticNested : StaticMask;
			}
			if (Has( flags, MaskFlags.Pooled ))
			{
				return nested ? PooledNested : Pooled;
			}
			// Also the result when the flag set is empty, for example when two masks share no bits
			// at all.
			return CounterDefaults.a;
		}

		/// <summary>
		/// Combines the qualifiers of both masks, or returns null if either is missing.
		/// </summary>
		private Qualifier CombinedQualifier( TypeMask other )
		{
			// If either side has no qualifier, the combined qualifier is null. Select and
			// SelectOptional then fall back to CounterDefaults.a for the qualified families.
			if (Qualifier == null || other.GetQualifier() == null)
			{
				return null;
			}
			// Uses this mask's qualifier as the receiver. Combine's result is therefore the
			// intersection of both qualifiers' bits, e.g. Full with Sized gives Sized.
			return Qualifier.Combine( other.GetQualifier() );
		}

		/// <summary>
		/// Returns the mask that both this mask and the specified one share.
		/// </summary>
		public virtual TypeMask Intersect( TypeMask other )
		{
			// other must not be null, because its Flags field is read directly. The bitwise AND
			// keeps only bits set on both sides, and Has then requires all bits of a named flag to
			// survive. For example, SizedNested (38) intersected with PinnedNested (46) gives 38,
			// which maps to SizedNested.
			MaskFlags common = Flags & other.Flags;
			bool nested = Has( common, MaskFlags.Nested );
			// The optional family takes priority over all other families. Any shared Optional bit
			// sends the result through MapOptional, even if other common flags such as Shared are
			// also present.
			if (Has( common, MaskFlags.Optional ))
			{
				return MapOptional( common, nested );
			}
			TypeMask result;
			// The combined qualifier decides between the Full and Optional variants. TaggedFull
			// intersected with TaggedOptional combines 14 & 2 = 2, i.e. Optional, and so yields
			// TaggedOptional.
			if (TryMapCommon( common, CombinedQualifier( other ), out result ))
			{
				return result;
			}
			// Only here and in MapOptional does the Nested bit of the intersection affect the
			// result. The common family has no nested variants.
			return MapScoped( common, nested );
		}

		/// <summary>
		/// Returns the nested form of the mask.
		/// </summary>
		public virtual TypeMask ToPositive()
		{
			// A mask that already carries Nested is returned unchanged. Only plain masks are
			// remapped, with nested forced to true.
			if (Has( Flags, MaskFlags.Nested ))
			{
				return this;
			}
			if (Has( Flags, MaskFlags.Optional ))
			{
				return MapOptional( Flags, true );
			}
			TypeMask result;
			// The common family has no nested variants, so these masks come back in their plain
			// form. They are chosen again from the mask's own qualifier, meaning TaggedFull maps
			// back to TaggedFull.
			if (TryMapCommon( Flags, Qualifier, out result ))
			{
				return result;
			}
			// Lets Weak become WeakNested and so on. A flag set with no scoped flag yields
			// CounterDefaults.a.
			return MapScoped( Flags, true );
		}

		/// <summary>
		/// Returns the plain form of the mask.
		/// </summary>
		public virtual TypeMask ToNegative()
		{
			// Mirrors ToPositive: plain masks are returned as they are, and nested ones are
			// remapped with nested forced to false, e.g. PinnedNested becomes Pinned.
			if (!Has( Flags, MaskFlags.Nested ))
			{
				return this;
			}
			if (Has( Flags, MaskFlags.Optional ))
			{
				return MapOptional( Flags, false );
			}
			TypeMask result;
			if (TryMapCommon( Flags, Qualifier, out result ))
			{
				return result;
			}
			return MapScoped( Flags, false );
		}

		/// <summary>
		/// Tests for null by reference before calling Equals. This avoids recursing into this
		/// operator and lets two null masks compare equal.
		/// </summary>
		public static bool operator ==( TypeMask left, TypeMask right )
		{
			if (ReferenceEquals( left, null ))
			{
				return ReferenceEquals( right, null );
			}
			if (ReferenceEquals( right, null ))
			{
				return false;
			}
			return left.Equals( right );
		}

		public static bool operator !=( TypeMask left, TypeMask right )
		{
			return !( left == right );
		}

		public override bool Equals( object obj )
		{
			TypeMask other = obj as TypeMask;
			if (ReferenceEquals( other, null ))
			{
				return false;
			}
			// Identity equality: two distinct instances with the same flags and qualifier are not
			// equal. Comparisons work because the mapping methods return the shared static
			// instances or this.
			return ReferenceEquals( this, other );
		}

		/// <summary>
		/// Derived from flags and qualifier rather than identity. This stays consistent with
		/// reference equality, since one instance always hashes the same. Distinct but
		/// equal-looking instances merely share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return Flags.GetHashCode() ^ ( Qualifier != null ? Qualifier.GetHashCode() : 0 );
		}

		/// <summary>
		/// Renders the flag name and appends the qualifier in angle brackets, so TaggedFull prints
		/// as Tagged&lt;Full&gt; and Shared prints as Shared.
		/// </summary>
		public override string ToString()
		{
			if (Qualifier == null)
			{
				return Flags.ToString();
			}
			return Flags.ToString() + "<" + Qualifier.ToString() + ">";
		}

		/// <summary>
		/// The shared instances that the mapping methods return. Because equality is by reference,
		/// new masks compare equal only to themselves, not to these.
		/// </summary>
		public static readonly TypeMask Optional = new TypeMask( MaskFlags.Optional );
		public static readonly TypeMask OptionalNested = new TypeMask( MaskFlags.Optional | MaskFlags.Nested );
		public static readonly TypeMask Sized = new TypeMask( MaskFlags.Sized );
		public static readonly TypeMask SizedNested = new TypeMask( MaskFlags.Sized | MaskFlags.Nested );
		public static readonly TypeMask Pinned = new TypeMask( MaskFlags.Pinned );
		public static readonly TypeMask PinnedNested = new TypeMask( MaskFlags.Pinned | MaskFlags.Nested );
		public static readonly TypeMask Bounded = new TypeMask( MaskFlags.Bounded );
		public static readonly TypeMask Shared = new TypeMask( MaskFlags.Shared );
		public static readonly TypeMask Cyclic = new TypeMask( MaskFlags.Cyclic );
		public static readonly TypeMask Rooted = new TypeMask( MaskFlags.Rooted );
		public static readonly TypeMask RootedNested = new TypeMask( MaskFlags.Rooted | MaskFlags.Nested );
		public static readonly TypeMask Volatile = new TypeMask( MaskFlags.Volatile );
		public static readonly TypeMask Packed = new TypeMask( MaskFlags.Packed );
		public static readonly TypeMask TaggedFull = new TypeMask( MaskFlags.Tagged, Qualifier.Full );
		public static readonly TypeMask TaggedOptional = new TypeMask( MaskFlags.Tagged, Qualifier.Optional );
		public static readonly TypeMask AlignedFull = new TypeMask( MaskFlags.Aligned, Qualifier.Full );
		public static readonly TypeMask AlignedOptional = new TypeMask( MaskFlags.Aligned, Qualifier.Optional );
		public static readonly TypeMask IndexedFull = new TypeMask( MaskFlags.Typed, Qualifier.Full );
		public static readonly TypeMask IndexedOptional = new TypeMask( MaskFlags.Typed, Qualifier.Optional );
		public static readonly TypeMask TypedFull = new TypeMask( MaskFlags.Indexed, Qualifier.Full );
		public static readonly TypeMask TypedOptional = new TypeMask( MaskFlags.Indexed, Qualifier.Optional );
		public static readonly TypeMask RangedFull = new TypeMask( MaskFlags.Ranged, Qualifier.Full );
		public static readonly TypeMask RangedOptional = new TypeMask( MaskFlags.Ranged, Qualifier.Optional );
		public static readonly TypeMask Keyed = new TypeMask( MaskFlags.Keyed );
		public static readonly TypeMask Signed = new TypeMask( MaskFlags.Signed );
		public static readonly TypeMask Boxed = new TypeMask( MaskFlags.Boxed );
		public static readonly TypeMask LoopedOptional = new TypeMask( MaskFlags.Looped, Qualifier.Optional );
		public static readonly TypeMask Named = new TypeMask( MaskFlags.Named );
		public static readonly TypeMask Dynamic = new TypeMask( MaskFlags.Dynamic );
		public static readonly TypeMask CachedOptional = new TypeMask( MaskFlags.Cached, Qualifier.Optional );
		public static readonly TypeMask Generic = new TypeMask( MaskFlags.Generic );
		public static readonly TypeMask Weak = new TypeMask( MaskFlags.Weak );
		public static readonly TypeMask WeakNested = new TypeMask( MaskFlags.Nested | MaskFlags.Weak );
		public static readonly TypeMask Global = new TypeMask( MaskFlags.Global );
		public static readonly TypeMask GlobalNested = new TypeMask( MaskFlags.Nested | MaskFlags.Global );
		public static readonly TypeMask Lazy = new TypeMask( MaskFlags.Lazy );
		public static readonly TypeMask LazyNested = new TypeMask( MaskFlags.Nested | MaskFlags.Lazy );
		public static readonly TypeMask StaticMask = new TypeMask( MaskFlags.Static );
		public static readonly TypeMask StaticNested = new TypeMask( MaskFlags.Nested | MaskFlags.Static );
		public static readonly TypeMask Pooled = new TypeMask( MaskFlags.Pooled );
		public static readonly TypeMask PooledNested = new TypeMask( MaskFlags.Nested | MaskFlags.Pooled );

		/// <summary>
		/// Declared as long because Cached and Generic need bits 32 and 33, which do not fit in an
		/// int.
		/// </summary>
		[Flags]
		protected enum MaskFlags : long
		{
			None = 0L,
			Marked = 1L,
			Optional = 2L,
			/// <summary>
			/// The composite values reuse lower bits: Sized = Optional | 4, Pinned = Optional | 4 |
			/// 8, and Rooted = Optional | 16. Every member of the optional family therefore
			/// satisfies Has(..., Optional).
			/// </summary>
			Sized = 6L,
			Pinned = 14L,
			Rooted = 18L,
			Nested = 32L,
			Bounded = 64L,
			/// <summary>
			/// Shared = 64 | 128, so it contains Bounded and must be tested before Bounded.
			/// </summary>
			Shared = 192L,
			Cyclic = 256L,
			Sealed = 512L,
			Frozen = 1024L,
			Volatile = 2048L,
			Packed = 4096L,
			Tagged = 8192L,
			Aligned = 16384L,
			Indexed = 32768L,
			Typed = 65536L,
			Ranged = 131072L,
			Keyed = 262144L,
			Signed = 524288L,
			Boxed = 1048576L,
			Looped = 2097152L,
			Named = 4194304L,
			Dynamic = 8388608L,
			Weak = 16777216L,
			Global = 33554432L,
			Lazy = 67108864L,
			Static = 134217728L,
			Inline = 268435456L,
			Readonly = 536870912L,
			Pooled = 1073741824L,
			Async = 2147483648L,
			Cached = 4294967296L,
			Generic = 8589934592L,
		}
	}

	#endregion

	#region Qualifier

	/// <summary>
	/// Represents the qualifier of a type mask.
	/// </summary>
	public class Qualifier
	{
		/// <summary>
		/// Set once in the constructor. The protected constructor confines instances to Full,
		/// Optional and Sized, plus whatever Combine returns.
		/// </summary>
		protected readonly QualifierFlags Flags;

		protected Qualifier( QualifierFlags flags )
		{
			Flags = flags;
		}

		/// <summary>
		/// Same all-bits containment test as TypeMask.Has: Has(Full, Optional) and Has(Full, Sized)
		/// are both true.
		/// </summary>
		private static bool Has( QualifierFlags flags, QualifierFlags flag )
		{
			return ( flags & flag ) == flag;
		}

		public bool HasMarked() { return Has( Flags, QualifierFlags.Marked ); }
		public bool HasFull() { return Has( Flags, QualifierFlags.Full ); }
		public bool HasOptional() { return Has( Flags, QualifierFlags.Optional ); }
		public bool HasSized() { return Has( Flags, QualifierFlags.Sized ); }

		/// <summary>
		/// Null-tolerant queries. Because Full (14) contains Optional (2) and Sized (4), IsOptional
		/// and IsSized are both true for Qualifier.Full.
		/// </summary>
		public static bool IsMarked( Qualifier qualifier ) { return qualifier != null && Has( qualifier.Flags, QualifierFlags.Marked ); }
		public static bool IsFull( Qualifier qualifier ) { return qualifier != null && Has( qualifier.Flags, QualifierFlags.Full ); }
		public static bool IsOptional( Qualifier qualifier ) { return qualifier != null && Has( qualifier.Flags, QualifierFlags.Optional ); }
		public static bool IsSized( Qualifier qualifier ) { return qualifier != null && Has( qualifier.Flags, QualifierFlags.Sized ); }

		/// <summary>
		/// Returns the qualifier that both this qualifier and the specified one share.
		/// </summary>
		public virtual Qualifier Combine( Qualifier other )
		{
			// other must not be null. The bitwise AND keeps only the bits both qualifiers hold,
			// e.g. Full (14) with Optional (2) gives 2.
			QualifierFlags common = Flags & other.Flags;
			// Full is tested first because it contains both Optional and Sized. Testing it later
			// would report Full intersected with Full as Optional.
			if (Has( common, QualifierFlags.Full ))
			{
				return Full;
			}
			// Optional (2) with Sized (4) shares no bits, so that pair passes every test and falls
			// to the last return.
			if (Has( common, QualifierFlags.Optional ))
			{
				return Optional;
			}
			if (Has( common, QualifierFlags.Sized ))
			{
				return Sized;
			}
			// Returned whenever the common bits include none of Full, Optional or Sized.
			return global::CodeDomAdapters.Outcome.Error;
		}

		public static bool operator ==( Qualifier left, Qualifier right )
		{
			if (ReferenceEquals( left, null ))
			{
				return ReferenceEquals( right, null );
			}
			if (ReferenceEquals( right, null ))
			{
				return false;
			}
			return left.Equals( right );
		}

		public static bool operator !=( Qualifier left, Qualifier right )
		{
			return !( left == right );
		}

		/// <summary>
		/// Reference equality, as in TypeMask: only the same instance matches, even where two
		/// qualifiers share the same flags.
		/// </summary>
		public override bool Equals( object obj )
		{
			Qualifier other = obj as Qualifier;
			if (ReferenceEquals( other, null ))
			{
				return false;
			}
			return ReferenceEquals( this, other );
		}

		/// <summary>
		/// Based on the flags, so it agrees with the identity equality used by Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return Flags.GetHashCode();
		}

		public override string ToString()
		{
			return Flags.ToString();
		}

		/// <summary>
		/// The only shown instances. TypeMask's qualified variants hold Full or Optional, and
		/// Combine may also return Sized.
		/// </summary>
		public static readonly Qualifier Full = new Qualifier( QualifierFlags.Full );
		public static readonly Qualifier Optional = new Qualifier( QualifierFlags.Optional );
		public static readonly Qualifier Sized = new Qualifier( QualifierFlags.Sized );

		[Flags]
		protected enum QualifierFlags : int
		{
			None = 0,
			Marked = 1,
			Optional = 2,
			Sized = 4,
			/// <summary>
			/// Full = Optional | Sized | 8, so a Full qualifier satisfies the Optional and Sized
			/// checks as well.
			/// </summary>
			Full = 14,
		}
	}

	#endregion
}
