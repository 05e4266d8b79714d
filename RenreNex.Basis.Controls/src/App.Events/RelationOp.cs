/*
 * Defines the kind of a relation change, shaped as an F# union with cases Add (tag 0) and Remove
 * (tag 1). Each case has a single shared instance returned by its property, and the internal
 * constructor keeps outside code limited to those two. Equality, hashing and ordering look only at
 * the tag, so Add sorts before Remove and any two objects with the same tag are equal.
 * RelationOpNames turns these cases into text and back.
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
    public sealed class RelationOp : IEquatable<RelationOp>, IStructuralEquatable, IComparable<RelationOp>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Tag 0 means Add and tag 1 means Remove. The Is tests, comparisons and hash use nothing
        /// else.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int caseTag;

        /// <summary>
        /// Single Add instance, returned each time Add is read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RelationOp addCase = new RelationOp(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RelationOp removeCase = new RelationOp(1);

        [DebuggerNonUserCode]
        internal RelationOp(int caseTag)
        {
            this.caseTag = caseTag;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RelationOp Add
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return addCase;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsAdd
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RelationOp Remove
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get
            {
                return removeCase;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsRemove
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
        /// Feeds the DebuggerDisplay attribute on the class, shown unquoted. Like ToString, it
        /// prints the case name through F# %A formatting.
        /// </summary>
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RelationOp, string>>(new PrintfFormat<FSharpFunc<RelationOp, string>, Unit, string, string, RelationOp>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RelationOp, string>>(new PrintfFormat<FSharpFunc<RelationOp, string>, Unit, string, string, RelationOp>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The result is the tag difference: Add.CompareTo(Remove) gives 0 - 1 = -1, and
        /// Remove.CompareTo(Add) gives 1. A null argument ranks lower, returning 1.
        /// </summary>
        public int CompareTo(RelationOp obj)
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
            // Casts without a type check, so a non-RelationOp argument throws
            // InvalidCastException, while null compares as the smaller value.
            var other = (RelationOp)obj;
            return this.CompareTo(other);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The supplied comparer plays no part. Only the tags decide the order.
            var other = (RelationOp)obj;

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
        /// Hashes to the tag, 0 for Add and 1 for Remove, which keeps equal values hashing alike.
        /// The comparer argument is ignored.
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
        /// Instances match exactly when their tags are the same, and null matches no instance.
        /// </summary>
        public bool StructurallyEquals(RelationOp obj, IEqualityComparer comp)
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
            // Anything that is not a RelationOp, null included, becomes false here rather than an
            // exception.
            var other = obj as RelationOp;

            if (other == null)
            {
                return false;
            }
            else
            {
                return this.StructurallyEquals(other, comp);
            }
        }

        public bool Equals(RelationOp obj)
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
        /// Same tag comparison as the typed Equals. Null and other types return false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var other = obj as RelationOp;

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
