/*
 * Defines a two-case type shaped as an F# union, with cases Zero and One carried by an integer tag
 * of 0 or 1. The Zero and One properties hand out two shared instances that are created once, and
 * because the constructor is internal, outside code can reach only these two. Equality, hashing
 * and ordering all reduce to comparing tags, so distinct objects with the same tag are equal and
 * Zero sorts before One. Text output goes through F# formatted printing, which shows the case
 * name.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace App.Events
{
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class BinaryChoice : IEquatable<BinaryChoice>, IStructuralEquatable, IComparable<BinaryChoice>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case number, 0 for Zero and 1 for One. Every comparison, hash and Is test reads only
        /// this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int caseTag;

        /// <summary>
        /// Shared instance returned on each read of Zero, so callers never allocate one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly BinaryChoice zeroCase = new BinaryChoice(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly BinaryChoice oneCase = new BinaryChoice(1);

        [DebuggerNonUserCode]
        internal BinaryChoice(int caseTag)
        {
            this.caseTag = caseTag;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static BinaryChoice Zero
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return zeroCase;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsZero
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static BinaryChoice One
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get
            {
                return oneCase;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsOne
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 1;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return this.caseTag;
            }
        }

        /// <summary>
        /// The DebuggerDisplay attribute on the class calls this and shows the text without quotes.
        /// Like ToString, it uses F# %A formatting, which prints the case name.
        /// </summary>
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BinaryChoice, string>>(new PrintfFormat<FSharpFunc<BinaryChoice, string>, Unit, string, string, BinaryChoice>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BinaryChoice, string>>(new PrintfFormat<FSharpFunc<BinaryChoice, string>, Unit, string, string, BinaryChoice>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag difference: Zero.CompareTo(One) is 0 - 1 = -1, and One.CompareTo(Zero) is
        /// 1. A null argument ranks below any instance, giving 1.
        /// </summary>
        public int CompareTo(BinaryChoice obj)
        {
            if (this == null)
            {
                if (obj == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (obj == null)
                {
                    return 1;
                }
                else
                {
                    int thisTag = this.caseTag;
                    int otherTag = obj.caseTag;

                    if (thisTag == otherTag)
                    {
                        return 0;
                    }

                    return thisTag - otherTag;
                }
            }
        }

        public int CompareTo(object obj)
        {
            // A direct cast, so an argument of another type throws InvalidCastException. Null
            // passes through and compares as smaller.
            var other = (BinaryChoice)obj;
            return this.CompareTo(other);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comparer is never consulted. The ordering is the same tag difference as in the
            // typed CompareTo.
            var other = (BinaryChoice)obj;

            if (this == null)
            {
                if (other == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (other == null)
                {
                    return 1;
                }
                else
                {
                    int thisTag = this.caseTag;
                    int otherTag = other.caseTag;

                    if (thisTag == otherTag)
                    {
                        return 0;
                    }

                    return thisTag - otherTag;
                }
            }
        }

        /// <summary>
        /// The hash is the tag itself, so Zero hashes to 0 and One to 1. This matches tag-based
        /// equality, and the comparer is unused.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            else
            {
                return this.caseTag;
            }
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two instances are equal exactly when their tags match, and null never equals an
        /// instance.
        /// </summary>
        public bool StructurallyEquals(BinaryChoice obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            else
            {
                if (obj == null)
                {
                    return false;
                }
                else
                {
                    int thisTag = this.caseTag;
                    int otherTag = obj.caseTag;

                    return thisTag == otherTag;
                }
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as-cast turns null or an object of any other type into false instead of
            // throwing.
            var other = obj as BinaryChoice;

            if (other == null)
            {
                return false;
            }
            else
            {
                return this.StructurallyEquals(other, comp);
            }
        }

        public bool Equals(BinaryChoice obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            else
            {
                if (obj == null)
                {
                    return false;
                }
                else
                {
                    int thisTag = this.caseTag;
                    int otherTag = obj.caseTag;

                    return thisTag == otherTag;
                }
            }
        }

        /// <summary>
        /// Applies the same tag test as Equals(BinaryChoice). A mismatched type or null gives
        /// false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var other = obj as BinaryChoice;

            if (other == null)
            {
                return false;
            }
            else
            {
                return this.Equals(other);
            }
        }
    }
}
