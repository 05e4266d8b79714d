/*
 * Provides range constructors and queries over FloatConverter, whose ym field holds a boxed
 * (lower, upper) integer pair. The single-range helpers read that pair with ArrayOps.GetScalar and
 * wrap results in Cell<int> scalars, treating both bounds as inclusive. The overloads with a
 * dimension argument accept only dimension 0 and throw NumericException otherwise. Combine,
 * Expand, Rank and SelectIndices work on the boxed value through the ArrayOps element, count and
 * combine helpers.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Numerics;
using System;
namespace QualetoInterop
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    [global::Microsoft.FSharp.Core.CompilationRepresentation(global::Microsoft.FSharp.Core.CompilationRepresentationFlags.ModuleSuffix)]
    [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
    public static class RangeOperations
    {
        /// <summary>
        /// Returns the boxed pair held by x as it stands.
        /// </summary>
        public static Boxed<Tuple<int, int>> RangeOf(FloatConverter x) { return x.ym; }

        /// <summary>
        /// Builds a range from one scalar pair with no check that x &lt;= y. FromBounds(5, 2)
        /// therefore gives an Extent of 2 - 5 + 1 = -2.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FloatConverter FromBounds(int x, int y) { return FloatConverter.Create(Boxed<Tuple<int, int>>.Scalar(new System.Tuple<int, int>(x, y))); }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FloatConverter Combine(int x, FloatConverter[] y)
        {
            // An empty array is rejected before ArrayOps.CombineAll is reached. Otherwise each
            // converter's pair is collected in array order and combined, with x passed through
            // unchanged.
            if (y.Length == 0) { throw new NumericException("The array has zero length."); }
            Boxed<Tuple<int, int>>[] items = new Boxed<Tuple<int, int>>[y.Length];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = y[i].ym;
            }
            return FloatConverter.Create(ArrayOps.CombineAll<Tuple<int, int>>(x, items));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FloatConverter Expand(FloatConverter x, int y)
        {
            Boxed<Tuple<int, int>> arg00 = x.ym;
            // Takes element y of the boxed value and wraps it as a new converter.
            return FloatConverter.Create(ArrayOps.GetElement<Tuple<int, int>>(arg00, y));
        }

        public static Cell<int> Extent(FloatConverter x)
        {
            Boxed<Tuple<int, int>> arg00 = x.ym;
            global::System.Tuple<int, int> aa;
            aa = ArrayOps.GetScalar<Tuple<int, int>>(arg00);
            int y = aa.Item2;
            int z = aa.Item1;
            // Bounds are inclusive: a range (3, 7) has extent 7 - 3 + 1 = 5, and (4, 4) has extent
            // 1.
            return Cell<int>.Create(Boxed<int>.Scalar(y - z + 1));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> Extent(FloatConverter x, int y)
        {
            Cell<int> checked1;
            // A single range has only dimension 0. Any other value, including a negative one,
            // throws.
            if (y == 0)
            {
                Boxed<Tuple<int, int>> arg00 = x.ym;
                global::System.Tuple<int, int> aa;
                aa = ArrayOps.GetScalar<Tuple<int, int>>(arg00);
                int y_5 = aa.Item2;
                int z = aa.Item1;
                checked1 = Cell<int>.Create(Boxed<int>.Scalar(y_5 - z + 1));
            }
            else { throw new NumericException("Illegal range dimension."); }
            return checked1;
        }

        public static Cell<int> LowerBound(FloatConverter x)
        {
            Boxed<Tuple<int, int>> arg00 = x.ym;
            global::System.Tuple<int, int> aa;
            aa = ArrayOps.GetScalar<Tuple<int, int>>(arg00);
            int z = aa.Item1;
            return Cell<int>.Create(Boxed<int>.Scalar(z));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> LowerBound(FloatConverter x, int y)
        {
            Cell<int> checked1;
            if (y == 0)
            {
                Boxed<Tuple<int, int>> arg00 = x.ym;
                global::System.Tuple<int, int> z;
                z = ArrayOps.GetScalar<Tuple<int, int>>(arg00);
                int aa = z.Item1;
                checked1 = Cell<int>.Create(Boxed<int>.Scalar(aa));
            }
            else { throw new NumericException("Illegal range dimension."); }
            return checked1;
        }

        public static Cell<int> UpperBound(FloatConverter x)
        {
            Boxed<Tuple<int, int>> arg00 = x.ym;
            global::System.Tuple<int, int> aa;
            aa = ArrayOps.GetScalar<Tuple<int, int>>(arg00);
            int z = aa.Item2;
            return Cell<int>.Create(Boxed<int>.Scalar(z));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Cell<int> UpperBound(FloatConverter x, int y)
        {
            Cell<int> checked1;
            if (y == 0)
            {
                Boxed<Tuple<int, int>> arg00 = x.ym;
                global::System.Tuple<int, int> z;
                z = ArrayOps.GetScalar<Tuple<int, int>>(arg00);
                int aa = z.Item2;
                checked1 = Cell<int>.Create(Boxed<int>.Scalar(aa));
            }
            else { throw new NumericException("Illegal range dimension."); }
            return checked1;
        }

        /// <summary>
        /// Counts the entries in the boxed value via ArrayOps.GetCount.
        /// </summary>
        public static int Rank(FloatConverter x) { return ArrayOps.GetCount<Tuple<int, int>>(x.ym); }

        /// <summary>
        /// Walks x from position y to its end, replacing z at each step with its element at index
        /// x[y], and returns the final z. For x = [2, 0] and y = 0, it returns element 0 of element
        /// 2 of z. When y already equals x.Length, z comes back unchanged.
        /// </summary>
        internal static FloatConverter SelectIndices(int[] x, int y, FloatConverter z)
        {
            while (true)
            {
                if (y == x.Length) { return z; }
                Boxed<Tuple<int, int>> arg00 = z.ym;
                int forLoopEnd00 = x[y];
                z = FloatConverter.Create(ArrayOps.GetElement<Tuple<int, int>>(arg00, forLoopEnd00));
                y++;
            }
        }
    }
}
