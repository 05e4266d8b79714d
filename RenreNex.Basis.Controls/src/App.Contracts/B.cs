/*
 * Models a page size as a pair of doubles and gives it ordering, hashing, equality and text
 * formatting, alongside a reader entry point whose function maps an XmlReader to a
 * ParseResult<Unit>. Ordering looks at Width first and reads Height only when the widths tie. The
 * object and comparer overloads either forward to the typed methods or repeat their logic. No
 * state is shared between values.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Xml;

namespace App.Contracts
{
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ElementReader
    {
        /// <summary>
        /// Builds no parser of its own and returns whatever UnitParser.Instance yields, so what
        /// repeated calls receive depends entirely on that member.
        /// </summary>
        public FSharpFunc<XmlReader, ParseResult<Unit>> Create()
        {
            return global::XmlParsing.ReaderParsers.UnitParser.Instance;
        }
    }

    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public struct PageSize : IEquatable<PageSize>, IStructuralEquatable, IComparable<PageSize>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Width and Height are internal and not readonly, so code in the same assembly can change
        /// them after construction, and every method below reads them directly.
        /// </summary>
        internal double Width;

        internal double Height;

        /// <summary>
        /// Orders by Width and then by Height. For example, (2, 5) against (2, 7) ties on width at
        /// 0 and then returns -1 because 5 &lt; 7, while (3, 1) against (2, 9) returns 1 from the
        /// widths alone.
        /// </summary>
        public int CompareTo(PageSize other)
        {
            IComparer comparer = LanguagePrimitives.GenericComparer;
            int result;
            if (Width < other.Width)
            {
                result = -1;
            }
            else if (Width > other.Width)
            {
                result = 1;
            }
            else if (Width == other.Width)
            {
                result = 0;
            }
            else
            {
                // Reached only when at least one width is NaN, because <, > and == are all false
                // then, so the decision passes to the generic comparer.
                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, Width, other.Width);
            }
            if (result != 0)
            {
                return result;
            }
            comparer = LanguagePrimitives.GenericComparer;
            if (Height < other.Height)
            {
                return -1;
            }
            if (Height > other.Height)
            {
                return 1;
            }
            if (Height == other.Height)
            {
                return 0;
            }
            // Same NaN fallback as for widths, applied to the heights.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, Height, other.Height);
        }

        public int CompareTo(object obj)
        {
            // Unboxing throws NullReferenceException when obj is null and InvalidCastException
            // when obj is any other type.
            return CompareTo((PageSize)obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(PageSize), except that the caller's comparer is used in the
        /// NaN fallback, which is the only place it is consulted.
        /// </summary>
        public int CompareTo(object obj, IComparer comparer)
        {
            PageSize other = (PageSize)obj;
            int result;
            if (Width < other.Width)
            {
                result = -1;
            }
            else if (Width > other.Width)
            {
                result = 1;
            }
            else if (Width == other.Width)
            {
                result = 0;
            }
            else
            {
                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, Width, other.Width);
            }
            if (result != 0)
            {
                return result;
            }
            if (Height < other.Height)
            {
                return -1;
            }
            if (Height > other.Height)
            {
                return 1;
            }
            if (Height == other.Height)
            {
                return 0;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, Height, other.Height);
        }

        public int GetHashCode(IEqualityComparer comparer)
        {
            int hash = 0;
            // Height is mixed in first, and because hash is still 0 the shift terms add nothing,
            // leaving the constant plus Height's hash.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comparer, Height) + (hash << 6) + (hash >> 2));
            // Width is mixed on top of the Height result, so swapping the two values usually
            // changes the hash.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comparer, Width) + (hash << 6) + (hash >> 2));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares with plain ==, so a NaN in either field makes the result false even against an
        /// identical value, and the comparer argument is never read.
        /// </summary>
        public bool EqualsWith(PageSize other, IEqualityComparer comparer)
        {
            if (Width == other.Width)
            {
                return Height == other.Height;
            }
            return false;
        }

        public bool Equals(object obj, IEqualityComparer comparer)
        {
            if (obj is PageSize)
            {
                PageSize other = (PageSize)obj;
                return EqualsWith(other, comparer);
            }
            return false;
        }

        public PageSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        [SpecialName()]
        public double GetWidth()
        {
            return Width;
        }

        [SpecialName()]
        public double GetHeight()
        {
            return Height;
        }

        [SpecialName()]
        public bool IsZero()
        {
            // Exact comparison with 0.0, which negative zero also passes because -0.0 == 0.0.
            if (Width == 0.0)
            {
                return Height == 0.0;
            }
            return false;
        }

        [SpecialName()]
        public static PageSize Zero()
        {
            // Constructs a fresh value on each call instead of returning a cached one.
            return new PageSize(0.0, 0.0);
        }

        public override string ToString()
        {
            // The %f specifiers print six decimal places, so (2, 3) renders as "{ Width =
            // 2.000000; Height = 3.000000 }".
            FSharpFunc<double, FSharpFunc<double, string>> format = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, string>>, Unit, string, string, Tuple<double, double>>("{ Width = %f; Height = %f }"));
            return FSharpFunc<double, double>.InvokeFast<string>(new global::XmlParsing.ClosureAdapters.CurriedStringFunc(format), Width, Height);
        }

        public bool Equals(PageSize other)
        {
            // Unlike EqualsWith, this treats two NaNs as equal, so (NaN, 1) equals (NaN, 1).
            bool widthEqual = Width == other.Width || (double.IsNaN(Width) && double.IsNaN(other.Width));
            if (widthEqual)
            {
                return Height == other.Height || (double.IsNaN(Height) && double.IsNaN(other.Height));
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            // Any other type, including null, yields false rather than throwing.
            if (obj is PageSize)
            {
                return Equals((PageSize)obj);
            }
            return false;
        }
    }
}
