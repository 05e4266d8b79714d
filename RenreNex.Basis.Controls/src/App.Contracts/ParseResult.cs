/*
 * A three-way result type for the reader parsers that holds nothing, a success payload or a
 * failure payload, and both payloads have the same type T0. Values are made through Empty, FirstOf
 * and SecondOf, and the cases are told apart by runtime type tests. Tag derives 0, 1 or 2 from
 * those tests, and that number drives ordering, hashing and equality. Within a matching case the
 * payloads go to the FSharp.Core generic comparison, hash and equality helpers.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Contracts
{
    /// <summary>
    /// The internal constructor keeps subclasses inside this assembly, and the nested EmptyCase,
    /// Success and Failure are the cases that the type tests below recognise.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    public abstract class ParseResult<T0> : IEquatable<ParseResult<T0>>, IStructuralEquatable, IComparable<ParseResult<T0>>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ParseResult<T0> EmptyInstance = new EmptyCase();

        /// <summary>
        /// Tells the trimmer to keep ParseResult's fields, properties and nested types, which the
        /// printf-based formatting reaches by reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes, typeof(ParseResult<>))]
        [DebuggerNonUserCode]
        internal ParseResult()
        {
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static ParseResult<T0> Empty
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return EmptyInstance;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsEmpty
        {
            [DebuggerNonUserCode]
            get
            {
                // A type test, not a reference check against EmptyInstance, so any EmptyCase
                // object counts as empty.
                return this is EmptyCase;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        internal static ParseResult<T0> FirstOf(T0 item)
        {
            // Success and Failure carry the same T0, so only the case chosen here records whether
            // a payload means success or failure.
            return new Success(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsFirst
        {
            [DebuggerNonUserCode]
            get
            {
                return this is Success;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        internal static ParseResult<T0> SecondOf(T0 item)
        {
            return new Failure(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsSecond
        {
            [DebuggerNonUserCode]
            get
            {
                return this is Failure;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                int tag;
                // Failure is 2, Success is 1, and anything else falls to 0, which here is
                // EmptyCase.
                if (this is Failure)
                {
                    tag = 2;
                }
                else if (this is Success)
                {
                    tag = 1;
                }
                else
                {
                    tag = 0;
                }
                return tag;
            }
        }

        [DebuggerNonUserCode]
        [SpecialName]
        internal object __DebugDisplay()
        {
            // Backs the DebuggerDisplay attributes so the debugger shows the same structured text
            // that printf %A produces.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ParseResult<T0>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ParseResult<T0>, string>, Unit, string, string, ParseResult<T0>>("%+A")).Invoke(this);
        }

        public int CompareTo(ParseResult<T0> other)
        {
            // A non-null value sorts after null.
            if (other == null)
            {
                return 1;
            }
            int tag = Tag;
            int otherTag = other.Tag;
            if (tag != otherTag)
            {
                // Orders Empty before Success before Failure, so Success against Failure gives 1 -
                // 2 = -1.
                return tag - otherTag;
            }
            if (this is Success success)
            {
                // The cast of other cannot throw, because equal tags mean other is also a Success.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, success.FirstItem, ((Success)other).FirstItem);
            }
            if (this is Failure failure)
            {
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, failure.SecondItem, ((Failure)other).SecondItem);
            }
            // Both values are empty, so they are equal.
            return 0;
        }

        public int CompareTo(object obj)
        {
            // A null obj becomes a null ParseResult and returns 1, while a non-ParseResult throws
            // InvalidCastException.
            return CompareTo((ParseResult<T0>)obj);
        }

        public int CompareTo(object obj, IComparer comparer)
        {
            // Mirrors CompareTo(ParseResult) but hands the caller's comparer to the payload
            // comparison.
            ParseResult<T0> other = (ParseResult<T0>)obj;
            if (other == null)
            {
                return 1;
            }
            int tag = Tag;
            int otherTag = other.Tag;
            if (tag != otherTag)
            {
                return tag - otherTag;
            }
            if (this is Success success)
            {
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, success.FirstItem, ((Success)other).FirstItem);
            }
            if (this is Failure failure)
            {
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, failure.SecondItem, ((Failure)other).SecondItem);
            }
            return 0;
        }

        public int GetHashCode(IEqualityComparer comparer)
        {
            if (this is Success success)
            {
                int hash = 1;
                // With hash = 1 the shift terms give 64 + 0, so a Success hashes to the constant
                // plus the payload hash plus 64.
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comparer, success.FirstItem) + ((hash << 6) + (hash >> 2)));
            }
            if (this is Failure failure)
            {
                int hash = 2;
                // With hash = 2 the shift terms give 128 + 0, so a Failure with the same payload
                // as a Success gets a hash that differs by 64.
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comparer, failure.SecondItem) + ((hash << 6) + (hash >> 2)));
            }
            // Only the empty case reaches here, and its hash is its tag, 0.
            return Tag;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer-driven counterpart of Equals(ParseResult), used by the IStructuralEquatable
        /// overload.
        /// </summary>
        internal bool EqualsCore(ParseResult<T0> other, IEqualityComparer comparer)
        {
            if (other == null)
            {
                return false;
            }
            // A Success and a Failure holding equal payloads are still unequal, because the case
            // itself is part of the value.
            if (Tag != other.Tag)
            {
                return false;
            }
            if (this is Success success)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comparer, success.FirstItem, ((Success)other).FirstItem);
            }
            if (this is Failure failure)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comparer, failure.SecondItem, ((Failure)other).SecondItem);
            }
            // Two empty values are equal whichever instances they are.
            return true;
        }

        public bool Equals(object obj, IEqualityComparer comparer)
        {
            ParseResult<T0> other = obj as ParseResult<T0>;
            if (other != null)
            {
                return EqualsCore(other, comparer);
            }
            return false;
        }

        public bool Equals(ParseResult<T0> other)
        {
            if (other == null)
            {
                return false;
            }
            if (Tag != other.Tag)
            {
                return false;
            }
            if (this is Success success)
            {
                // Uses the library's default equality for T0 instead of a caller-supplied
                // comparer.
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(success.FirstItem, ((Success)other).FirstItem);
            }
            if (this is Failure failure)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(failure.SecondItem, ((Failure)other).SecondItem);
            }
            return true;
        }

        public sealed override bool Equals(object obj)
        {
            // The as cast turns null and foreign types into null, so both return false without
            // throwing.
            ParseResult<T0> other = obj as ParseResult<T0>;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        [Serializable()]
        [SpecialName()]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class EmptyCase : ParseResult<T0>
        {
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseResult<>))]
            [DebuggerNonUserCode]
            internal EmptyCase()
            {
            }
        }

        [Serializable()]
        [SpecialName()]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class Success : ParseResult<T0>
        {
            /// <summary>
            /// Set once by the constructor and read by the ordering, hashing and equality code
            /// through a Success-typed reference.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly T0 FirstItem;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseResult<>))]
            [DebuggerNonUserCode]
            internal Success(T0 item)
            {
                FirstItem = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            internal new T0 Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return FirstItem;
                }
            }
        }

        [Serializable()]
        [SpecialName()]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class Failure : ParseResult<T0>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly T0 SecondItem;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseResult<>))]
            [DebuggerNonUserCode]
            internal Failure(T0 item)
            {
                SecondItem = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            internal new T0 Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return SecondItem;
                }
            }
        }
    }
}
