/*
 * Defines two two-valued types, ElementMode (Negative, Positive) and ChangeSet (Forward,
 * Backward). Each is backed by an integer tag and has one shared static instance per value.
 * Equality, hashing and ordering look only at the tag, so two instances with the same tag behave
 * as the same value. The constructor is internal, so the public members hand out only the shared
 * instances. ChangeSnapshot passes ElementMode.Positive on every replay or reversal of a patch
 * step.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Unit = Microsoft.FSharp.Core.Unit;
using NetClass = System.Object;
namespace App.Contracts
{
	[Serializable()]
	public sealed class ElementMode : IEquatable<ElementMode>, IStructuralEquatable, IComparable<ElementMode>, IComparable, IStructuralComparable
	{
		/// <summary>
		/// Case number: 0 for Negative and 1 for Positive. IsNegative, IsPositive, comparison and
		/// hashing all read it.
		/// </summary>
		internal readonly int tag;
		/// <summary>
		/// Shared instances, so for values obtained through Negative and Positive, reference
		/// equality and value equality agree.
		/// </summary>
		internal static readonly ElementMode NegativeInstance = new ElementMode(0);
		internal static readonly ElementMode PositiveInstance = new ElementMode(1);
		public static ElementMode Negative
		{
			get
			{
				return NegativeInstance;
			}
		}
		public bool IsNegative
		{
			get
			{
				return this.Tag == 0;
			}
		}
		public static ElementMode Positive
		{
			get
			{
				return PositiveInstance;
			}
		}
		public bool IsPositive
		{
			get
			{
				return this.Tag == 1;
			}
		}
		public int Tag
		{
			get
			{
				return tag;
			}
		}
		public override string ToString()
		{
			return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ElementMode, string>, Unit, string, string, ElementMode>("%+A")).Invoke(this);
		}
		/// <summary>
		/// Orders by tag, so Negative sorts before Positive: Negative.CompareTo(Positive) returns 0
		/// - 1 = -1. A null other ranks below any instance and yields 1.
		/// </summary>
		public int CompareTo(ElementMode other)
		{
			if (this != null)
			{
				if (other != null)
				{
					int thisTag = tag;
					int otherTag = other.tag;
					if (thisTag == otherTag)
					{
						return 0;
					}
					return thisTag - otherTag;
				}
				return 1;
			}
			if (other != null)
			{
				return -1;
			}
			return 0;
		}
		/// <summary>
		/// The cast throws InvalidCastException when other is not an ElementMode. A null other
		/// passes the cast and reaches the typed overload, which yields 1.
		/// </summary>
		public int CompareTo(object other)
		{
			return this.CompareTo((ElementMode)other);
		}
		/// <summary>
		/// The comparer is ignored; tag ordering and null handling are the same as in the typed
		/// CompareTo.
		/// </summary>
		public int CompareTo(object other, IComparer comparer)
		{
			ElementMode mode = (ElementMode)other;
			if (this != null)
			{
				if (mode != null)
				{
					int thisTag = tag;
					int otherTag = mode.tag;
					if (thisTag == otherTag)
					{
						return 0;
					}
					return thisTag - otherTag;
				}
				return 1;
			}
			if (mode != null)
			{
				return -1;
			}
			return 0;
		}
		/// <summary>
		/// The hash is the tag itself (0 or 1) whatever the comparer, which keeps it consistent
		/// with tag-based equality.
		/// </summary>
		public int GetHashCode(IEqualityComparer comparer)
		{
			if (this != null)
			{
				return tag;
			}
			return 0;
		}
		/// <summary>
		/// Delegates to the comparer overload so both hash paths give the same value.
		/// </summary>
		public sealed override int GetHashCode()
		{
			return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}
		public bool EqualsWith(ElementMode other, IEqualityComparer comparer)
		{
			if (this != null)
			{
				if (other != null)
				{
					int thisTag = tag;
					int otherTag = other.tag;
					return thisTag == otherTag;
				}
				return false;
			}
			return !(other != null);
		}
		/// <summary>
		/// Returns false for null or for any object that is not an ElementMode, where
		/// CompareTo(object) would throw instead.
		/// </summary>
		public bool Equals(object other, IEqualityComparer comparer)
		{
			ElementMode self = this;
			ElementMode mode = other as ElementMode;
			if (mode != null)
			{
				return self.EqualsWith(mode, comparer);
			}
			return false;
		}
		public bool Equals(ElementMode other)
		{
			if (this != null)
			{
				if (other != null)
				{
					int thisTag = tag;
					int otherTag = other.tag;
					return thisTag == otherTag;
				}
				return false;
			}
			return !(other != null);
		}
		public sealed override bool Equals(object other)
		{
			ElementMode mode = other as ElementMode;
			if (mode != null)
			{
				return this.Equals(mode);
			}
			return false;
		}
		/// <summary>
		/// Any tag other than 0 or 1 would satisfy neither IsNegative nor IsPositive.
		/// </summary>
		internal ElementMode(int tag)
		{
			this.tag = tag;
		}
	}
	[Serializable()]
	public sealed class ChangeSet : IEquatable<ChangeSet>, IStructuralEquatable, IComparable<ChangeSet>, IComparable, IStructuralComparable
	{
		/// <summary>
		/// 0 for Forward and 1 for Backward, used the same way as ElementMode's tag.
		/// </summary>
		internal readonly int tag;
		internal static readonly ChangeSet ForwardInstance = new ChangeSet(0);
		internal static readonly ChangeSet BackwardInstance = new ChangeSet(1);
		public static ChangeSet Forward
		{
			get
			{
				return ForwardInstance;
			}
		}
		public bool IsForward
		{
			get
			{
				return this.Tag == 0;
			}
		}
		public static ChangeSet Backward
		{
			get
			{
				return BackwardInstance;
			}
		}
		public bool IsBackward
		{
			get
			{
				return this.Tag == 1;
			}
		}
		public int Tag
		{
			get
			{
				return tag;
			}
		}
		public override string ToString()
		{
			return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ChangeSet, string>, Unit, string, string, ChangeSet>("%+A")).Invoke(this);
		}
		/// <summary>
		/// Forward sorts before Backward: Backward.CompareTo(Forward) is 1 - 0 = 1.
		/// </summary>
		public int CompareTo(ChangeSet other)
		{
			if (this != null)
			{
				if (other != null)
				{
					int thisTag = tag;
					int otherTag = other.tag;
					if (thisTag == otherTag)
					{
						return 0;
					}
					return thisTag - otherTag;
				}
				return 1;
			}
			if (other != null)
			{
				return -1;
			}
			return 0;
		}
		public int CompareTo(object other)
		{
			return this.CompareTo((ChangeSet)other);
		}
		/// <summary>
		/// The cast throws on an argument that is not a ChangeSet; the comparer is unused.
		/// </summary>
		public int CompareTo(object other, IComparer comparer)
		{
			ChangeSet set = (ChangeSet)other;
			if (this != null)
			{
				if (set != null)
				{
					int thisTag = tag;
					int otherTag = set.tag;
					if (thisTag == otherTag)
					{
						return 0;
					}
					return thisTag - otherTag;
				}
				return 1;
			}
			if (set != null)
			{
				return -1;
			}
			return 0;
		}
		public int GetHashCode(IEqualityComparer comparer)
		{
			if (this != null)
			{
				return tag;
			}
			return 0;
		}
		public sealed override int GetHashCode()
		{
			return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}
		public bool EqualsWith(ChangeSet other, IEqualityComparer comparer)
		{
			if (this != null)
			{
				if (other != null)
				{
					int thisTag = tag;
					int otherTag = other.tag;
					return thisTag == otherTag;
				}
				return false;
			}
			return !(other != null);
		}
		/// <summary>
		/// Null or a non-ChangeSet argument gives false.
		/// </summary>
		public bool Equals(object other, IEqualityComparer comparer)
		{
			ChangeSet self = this;
			ChangeSet set = other as ChangeSet;
			if (set != null)
			{
				return self.EqualsWith(set, comparer);
			}
			return false;
		}
		public bool Equals(ChangeSet other)
		{
			if (this != null)
			{
				if (other != null)
				{
					int thisTag = tag;
					int otherTag = other.tag;
					return thisTag == otherTag;
				}
				return false;
			}
			return !(other != null);
		}
		public sealed override bool Equals(object other)
		{
			ChangeSet set = other as ChangeSet;
			if (set != null)
			{
				return this.Equals(set);
			}
			return false;
		}
		internal ChangeSet(int tag)
		{
			this.tag = tag;
		}
	}
}
