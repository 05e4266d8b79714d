using System;
using CodeDomAdapters;
using Core;
using Region = Core.ScopeKeyword;

namespace ModelGraph
{
	/// <summary>
	/// Represents a marker.
	/// </summary>
	public struct Marker
	{
		/// <summary>
		/// The three predefined markers share Region.Empty, so any two of them with the same mask
		/// compare equal.
		/// </summary>
		public readonly static Marker Secondary = new Marker (CounterDefaults.SecondaryMask, Region.Empty);

		public readonly static Marker Tertiary = new Marker (CounterDefaults.TertiaryMask, Region.Empty);

		public readonly static Marker Primary = new Marker (CounterDefaults.PrimaryMask, Region.Empty);

		/// <summary>
		/// Marker is a struct, so default(Marker) holds the default mask and a null scope, and
		/// GetHashCode would then call a method on null.
		/// </summary>
		private TypeMask options;
		private Region scope;

		/// <summary>
		/// Create a new marker with the specified type mask and region.
		/// </summary>
		/// <param name="options">The type mask</param>
		/// <param name="scope">The region assigned to the new marker</param>
		public Marker (TypeMask options, Region scope)
		{
			this.options = options;
			this.scope = scope;
		}

		/// <summary>
		/// Create a new marker with the specified type mask and the empty region.
		/// </summary>
		/// <param name="options">The type mask</param>
		public Marker (TypeMask options) : this (options, Region.Empty)
		{
		}

		/// <summary>
		/// Return the assigned type mask.
		/// </summary>
		public TypeMask Options()
		{
			return this.options;
		}

		public TypeMask ToPositive() => Options();

		public TypeMask GetDescriptor() => Options();

		public TypeMask GetMask() => Options();

		/// <summary>
		/// Return the assigned region.
		/// </summary>
		public Region Scope()
		{
			return this.scope;
		}

		/// <summary>
		/// Each IsOptionN method passes the mask to one TypeMask test and adds no logic of its own.
		/// </summary>
		public bool IsOption1()
		{
			return TypeMask.IsMarked(options);
		}

		public bool IsOption2()
		{
			return TypeMask.IsOptional(options);
		}

		public bool IsOption3()
		{
			return TypeMask.IsSized(options);
		}

		public bool IsOption4()
		{
			return TypeMask.IsPinned(options);
		}

		public bool IsOption5()
		{
			return TypeMask.IsNested(options);
		}

		public bool IsDiscrete() => IsOption5();

		public bool IsOption6()
		{
			return TypeMask.IsBounded(options);
		}

		public bool IsOption7()
		{
			return TypeMask.IsShared(options);
		}

		public bool IsOption8()
		{
			return TypeMask.IsCyclic(options);
		}

		public bool IsOption9()
		{
			return TypeMask.IsRooted(options);
		}

		public bool IsOption10()
		{
			return TypeMask.IsSealed(options);
		}

		public bool IsOption11()
		{
			return TypeMask.IsFrozen(options);
		}

		public bool IsOption12()
		{
			return TypeMask.IsPacked(options);
		}

		public bool IsOption13()
		{
			return TypeMask.IsTagged(options);
		}

		public bool IsOption14()
		{
			return TypeMask.IsAligned(options);
		}

		public bool IsOption15()
		{
			return TypeMask.IsTyped(options);
		}

		public bool IsOption16()
		{
			return TypeMask.IsIndexed(options);
		}

		public bool IsOption17()
		{
			return TypeMask.IsRanged(options);
		}

		public bool IsOption18()
		{
			return TypeMask.IsKeyed(options);
		}

		public bool IsOption19()
		{
			return TypeMask.IsSigned(options);
		}

		public bool IsOption20()
		{
			return TypeMask.IsBoxed(options);
		}

		public bool IsOption21()
		{
			return TypeMask.IsLooped(options);
		}

		public bool IsOption22()
		{
			return TypeMask.IsNamed(options);
		}

		public bool IsOption23()
		{
			return TypeMask.IsDynamic(options);
		}

		public bool IsOption24()
		{
			return TypeMask.IsCached(options);
		}

		public bool IsOption25()
		{
			return TypeMask.IsGeneric(options);
		}

		public bool IsOption26()
		{
			return TypeMask.IsWeak(options);
		}

		public bool IsOption27()
		{
			return TypeMask.IsGlobal(options);
		}

		public bool IsOption28()
		{
			return TypeMask.IsLazy(options);
		}

		public bool IsOption29()
		{
			return TypeMask.IsStatic(options);
		}

		public bool IsOption30()
		{
			return TypeMask.IsInline(options);
		}

		public bool IsOption31()
		{
			return TypeMask.IsReadonly(options);
		}

		public bool IsOption32()
		{
			return TypeMask.IsPooled(options);
		}

		public bool IsOption33()
		{
			return TypeMask.IsAsync(options);
		}

		/// <summary>
		/// Compare two markers and return true if they are identical.
		/// </summary>
		/// <param name="x">The left operand</param>
		/// <param name="y">The right operand</param>
		/// <returns>True or False</returns>
		public static bool operator == (Marker x, Marker y)
		{
			// The region is compared by reference, so two markers whose regions are equal but
			// separate objects are not equal.
			return x.options == y.options && Object.ReferenceEquals(x.scope, y.scope);
		}

		/// <summary>
		/// Compare two markers and return false if they are identical.
		/// </summary>
		/// <param name="x">The left operand</param>
		/// <param name="y">The right operand</param>
		/// <returns>True or False</returns>
		public static bool operator != (Marker x, Marker y)
		{
			// This is the exact negation of the equality operator.
			return x.options != y.options || Object.ReferenceEquals(x.scope, y.scope) == false;
		}

		/// <summary>
		/// Return True if the markers are identical.
		/// </summary>
		/// <param name="x">The marker to compare with</param>
		/// <returns>True or False</returns>
		public bool EqualsValue(Marker x)
		{
			// This matches the == operator, so Equals and == always agree.
			return this.options == x.options && Object.ReferenceEquals(this.scope, x.scope);
		}

		/// <summary>
		/// Return True if the object is equal to the current one.
		/// </summary>
		/// <param name="obj">The object to compare with</param>
		/// <returns>True if the argument object is equal to the current one, otherwise false</returns>
		public override bool Equals(object obj)
		{
			return obj is Marker && this.EqualsValue((Marker)(obj));
		}

		/// <summary>
		/// Compute the hash code of the current object.
		/// </summary>
		/// <returns>Return the hash code value.</returns>
		public override int GetHashCode()
		{
			// The mask and region hashes are XOR-combined, so markers that are equal under
			// reference-compared regions hash the same when Region uses the default reference
			// hash.
			return this.options.GetHashCode() ^ this.scope.GetHashCode();
		}

		/// <summary>
		/// Return a string that represents the current object.
		/// </summary>
		/// <returns>Returns a string that represents the current object.</returns>
		public override string ToString()
		{
			// Only the mask is written, so markers that differ only in region print the same text.
			return "[" + this.options + "]";
		}
	}
}
