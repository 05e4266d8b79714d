/*
 * Holds four doubles, MinX, MinY, MaxX and MaxY, and gives them value equality, hashing, ordering
 * and a printed form. The constructor assigns the fields, and read-only properties expose them.
 * Ordering looks at minX first and hands ties to ColorComparer. Hashing folds all four fields. The
 * typed Equals defers to ColorComparer.AreEqual, while the comparer-taking equality checks the
 * four fields directly with ==.
 */
using XmlParsing;
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class Brush : IEquatable<Brush>, System.Collections.IStructuralEquatable, IComparable<Brush>, IComparable, System.Collections.IStructuralComparable
    {
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public double MinX
        {
            [DebuggerNonUserCode]
            get
            {
                return minX;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public double MinY
        {
            [DebuggerNonUserCode]
            get
            {
                return minY;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double MaxX
        {
            [DebuggerNonUserCode]
            get
            {
                return maxX;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double MaxY
        {
            [DebuggerNonUserCode]
            get
            {
                return maxY;
            }
        }

        public override string ToString()
        {
            // Formats with the F# "%+A" structured specifier, so the text lists the record's
            // fields with their values rather than just the type name.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Brush, string>>(new PrintfFormat<FSharpFunc<Brush, string>, Unit, string, string, Brush>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by minX alone unless the two minX values tie, and only then does
        /// ColorComparer.Compare decide. For example, minX 1.0 against 2.5 gives -1 without
        /// consulting ColorComparer, while 3.0 against 3.0 falls through to it.
        /// </summary>
        public int CompareTo(Brush other)
        {
            Brush self = this;
            if (self != null)
            {
                // A null other makes this Brush compare greater (1), so null sorts before any
                // Brush, and two nulls compare equal (0).
                if (other != null)
                {
                    int result;
                    {
                        System.Collections.IComparer comparer = LanguagePrimitives.GenericComparer;
                        double left = self.minX;
                        double right = other.minX;
                        int order;
                        {
                            if (left < right)
                            {
                                order = -1;
                            }
                            else
                            {
                                if (left > right)
                                {
                                    order = 1;
                                }
                                else
                                {
                                    if (left == right)
                                    {
                                        order = 0;
                                    }
                                    else
                                    {
                                        // Reached only when none of <, > and == holds, which for
                                        // doubles means at least one side is NaN; the F# generic
                                        // comparer then settles the order.
                                        order = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right);
                                    }
                                }
                            }
                        }
                        result = order;
                    }
                    int outcome;
                    outcome = result;
                    // Any non-zero result from the minX step is final and is returned with its
                    // sign unchanged.
                    if (outcome < 0)
                    {
                        return outcome;
                    }
                    else
                    {
                        if (outcome > 0)
                        {
                            return outcome;
                        }
                        else
                        {
                            // A tie on minX is broken by ColorComparer, with null passed as the
                            // third argument.
                            return ColorComparer.Compare(this, other, null);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (other != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Casts without a type check, so a non-Brush argument throws InvalidCastException. A null
        /// argument becomes a null Brush and gets 1 back.
        /// </summary>
        public int CompareTo(object other)
        {
            Brush self = this;
            return self.CompareTo((Brush)other);
        }

        /// <summary>
        /// Same ordering as CompareTo(Brush), but both the NaN fallback and the tie-break go
        /// through the caller's comparer, the tie-break via ColorComparer.CompareWithComparer.
        /// </summary>
        public int CompareTo(object other, System.Collections.IComparer comparer)
        {
            Brush self = this;
            Brush that = (Brush)other;
            if (self != null)
            {
                if ((Brush)other != null)
                {
                    int result;
                    {
                        double left = self.minX;
                        double right = that.minX;
                        int order;
                        {
                            if (left < right)
                            {
                                order = -1;
                            }
                            else
                            {
                                if (left > right)
                                {
                                    order = 1;
                                }
                                else
                                {
                                    if (left == right)
                                    {
                                        order = 0;
                                    }
                                    else
                                    {
                                        order = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right);
                                    }
                                }
                            }
                        }
                        result = order;
                    }
                    int outcome;
                    outcome = result;
                    if (outcome < 0)
                    {
                        return outcome;
                    }
                    else
                    {
                        if (outcome > 0)
                        {
                            return outcome;
                        }
                        else
                        {
                            return ColorComparer.CompareWithComparer(comparer, this, that, null);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((Brush)other != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Folds the fields in the order maxY, maxX, minY, minX. Each step adds the field's hash
        /// and the running hash shifted left by 6 and right by 2 to a fixed constant. Starting from
        /// 0, the first step yields the constant plus hash(maxY). Later steps mix in the previous
        /// value, so the same four numbers placed in different fields generally hash differently.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comparer)
        {
            if (this != null)
            {
                int hash = 0;
                hash = (-1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comparer, maxY) + ((hash << 6) + (hash >> 2)))));
                hash = (-1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comparer, maxX) + ((hash << 6) + (hash >> 2)))));
                hash = (-1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comparer, minY) + ((hash << 6) + (hash >> 2)))));
                hash = (-1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comparer, minX) + ((hash << 6) + (hash >> 2)))));
                return hash;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses the F# generic equality comparer for the field hashes, so it matches
        /// GetHashCode(IEqualityComparer) called with that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares minX, minY, maxX and maxY with == in that order and stops at the first
        /// mismatch; the comparer argument is not consulted. Because NaN == NaN is false, a Brush
        /// holding a NaN field is not equal to an identical copy by this test.
        /// </summary>
        public bool EqualsWith(Brush other, System.Collections.IEqualityComparer comparer)
        {
            if (this != null)
            {
                if (other != null)
                {
                    {
                        if (minX == other.minX)
                        {
                            if (minY == other.minY)
                            {
                                if (maxX == other.maxX)
                                {
                                    return maxY == other.maxY;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return !(other != null);
            }
        }

        /// <summary>
        /// Anything that is not a Brush, null included, returns false before EqualsWith runs. The
        /// comparer is passed along, although EqualsWith does not read it.
        /// </summary>
        public bool Equals(object other, System.Collections.IEqualityComparer comparer)
        {
            Brush self = this;
            Brush that = other as Brush;
            if (that != null)
            {
                return self.EqualsWith(that, comparer);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Typed equality goes through ColorComparer.AreEqual with a null third argument rather
        /// than the field-by-field EqualsWith; a null other gives false.
        /// </summary>
        public bool Equals(Brush other)
        {
            if (this != null)
            {
                if (other != null)
                {
                    return ColorComparer.AreEqual(this, other, null);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return !(other != null);
            }
        }

        /// <summary>
        /// A null or non-Brush argument yields false; otherwise it defers to the typed Equals, not
        /// to EqualsWith.
        /// </summary>
        public sealed override bool Equals(object other)
        {
            Brush that = other as Brush;
            if (that != null)
            {
                return Equals(that);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the values exactly as given, with no check that a min value is below its max, so
        /// MinX may exceed MaxX.
        /// </summary>
        public Brush(double minX, double minY, double maxX, double maxY)
        {
            this.minX = minX;
            this.minY = minY;
            this.maxX = maxX;
            this.maxY = maxY;
        }

        /// <summary>
        /// Backing fields for the properties. The debugger hides them so only the properties appear
        /// in its variable views.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double minX;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double minY;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double maxX;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double maxY;
    }
}
