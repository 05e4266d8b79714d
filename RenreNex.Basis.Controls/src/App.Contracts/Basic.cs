/*
 * Defines two immutable value types with double coordinates: a point, and an axis-aligned box
 * given by its X/Y origin plus width and height. Both implement ordering, structural equality and
 * hashing by hand with F# core library helpers. Comparison goes field by field in declaration
 * order and falls back to F# generic comparison only when two doubles are unordered. Hashing folds
 * the fields in reverse order. The box reuses the point in Location, Center, Contains and
 * UnionWithPoint, PageSize values shift points and are returned by Size, and the conversions to
 * ElementSource and Matcher copy coordinates across.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
    /// <summary>
    /// Immutable pair of doubles. Ordering is lexicographic: X decides, and Y is only consulted
    /// when the X values compare equal.
    /// </summary>
    [Serializable]
    public readonly struct Point : global::System.IEquatable<global::App.Contracts.Point>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::App.Contracts.Point>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Read directly by comparison, hashing, equality and the operators; X() only returns it.
        /// </summary>
        internal readonly double XValue;

        internal readonly double YValue;

        /// <summary>
        /// Returns the first nonzero field comparison. For example, (1,9) against (2,0) returns -1
        /// from X alone, and (1,3) against (1,5) falls through to Y and returns -1.
        /// </summary>
        public int CompareTo(global::App.Contracts.Point aa)
        {
            int ab;
            // The comparer is used only in the unordered fallback below, not for ordinary values.
            global::System.Collections.IComparer ac = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            double ad = this.XValue;
            double ae = aa.XValue;
            int af;
            if (ad < ae){
                af = -1;
            }
            else if (ad > ae){
                af = 1;
            }
            else if (ad == ae){
                af = 0;
            }
            else{
                // Reached only when none of <, > or == holds, which for doubles means at least one
                // value is NaN; the result then comes from F# generic comparison with the
                // comparer.
                af = (
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
                (ac, ad, ae));
            }
            ab = af;
            // Any nonzero X result ends the comparison, so Y never breaks a tie against a
            // different X.
            if (ab < 0){
              return ab;
            }
            else 
            if (ab > 0){
              return ab;
            }
            ac = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            ad = this.YValue;
            ae = aa.YValue;
            if (ad < ae){
                return -1;
            }
            if (ad > ae){
                return 1;
            }
            if (ad == ae){
                return 0;
            }
            // Same NaN-only fallback as for X, now applied to the Y values.
            return (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
            (ac, ad, ae));
        }
        /// <summary>
        /// Unboxes without a type check, so a null or non-Point argument throws instead of
        /// returning a value.
        /// </summary>
        public int CompareTo(object aa)
        {
          return CompareTo((global::App.Contracts.Point)aa);
        }
        /// <summary>
        /// Same ordering as CompareTo(Point), but the caller's comparer drives the NaN fallback. A
        /// null or non-Point argument throws at the cast.
        /// </summary>
        public int CompareTo(object aa, global::System.Collections.IComparer ab)
        {
            var ac = (global::App.Contracts.Point)aa;
            int ad;
            double ae = this.XValue;
            double af = ac.XValue;
            int ag;
            if (ae < af){
                ag = -1;
            }
            else if (ae > af){
                ag = 1;
            }
            else if (ae == af){
                ag = 0;
            }
            else{
                ag = (
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
                (ab, ae, af));
            }
            ad = ag;
            if (ad < 0){
              return ad;
            }
            else 
            if (ad > 0){
              return ad;
            }
            ae = this.YValue;
            af = ac.YValue;
            if (ae < af){
                return -1;
            }
            if (ae > af){
                return 1;
            }
            if (ae == af){
                return 0;
            }
            return (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
            (ab, ae, af));
        }
        /// <summary>
        /// Folds Y first and then X. Each step adds the constant, the field hash and (ab &lt;&lt;
        /// 6) + (ab &gt;&gt; 2) of the running value. Swapping the order changes every hash.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer aa)
        {
            int ab = 0;
            // Because ab starts at 0, the shift terms contribute nothing here and the result is
            // the constant plus the hash of Y.
            ab = (-1640531527 + (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>
            (aa, this.YValue) + ((ab << 6) + (ab >> 2))));
            ab = (-1640531527 + (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>
            (aa, this.XValue) + ((ab << 6) + (ab >> 2))));
            return ab;
        }
        /// <summary>
        /// Routes through the comparer overload with F#'s generic equality comparer, so both hash
        /// entry points give the same value.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetHashCode(
            global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer
            );
        }
        /// <summary>
        /// Ignores the comparer argument and compares with ==, so a NaN in either field makes this
        /// false even for identical bits.
        /// </summary>
        public bool EqualsWithComparer(global::App.Contracts.Point aa, global::System.Collections.IEqualityComparer ab)
        {
            if (this.XValue == aa.XValue){
                return this.YValue == aa.YValue;
            }
            return false;
        }
        /// <summary>
        /// A non-Point argument, including null, yields false rather than throwing.
        /// </summary>
        public bool Equals(object aa, global::System.Collections.IEqualityComparer ab)
        {
            if (aa is global::App.Contracts.Point){
                var ac = (global::App.Contracts.Point)aa;
                return this.EqualsWithComparer(ac, ab);
            }
            return false;
        }

        public Point(double aa, double ab) {
            this.XValue = aa;
            this.YValue = ab;
        }

        [SpecialName]
        public double X()
        {
          return this.XValue;
        }
        [SpecialName]
        public double Y()
        {
          return this.YValue;
        }

        public override string ToString()
        {
            // Builds a curried F# formatter. %f prints six decimals, so Point(1.5, 2) renders as
            // "{ X = 1.500000; Y = 2.000000 }".
            var aa = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, string>>>(
            new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, string>>, Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<double, double>>
            ("{ X = %f; Y = %f }"));
            // Adapts the curried function to a two-argument form so both coordinates are passed in
            // one call.
            return global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<double, double, string>.Adapt(
            new global::XmlParsing.ClosureAdapters.CurriedForwardingStringFunc(aa)).Invoke
            (this.XValue, this.YValue);
        }

        [SpecialName]
        public static global::App.Contracts.Point Zero() {
            return new global::App.Contracts.Point(0, 0);
        }
        /// <summary>
        /// Takes X from aa.RemoveAll() and Y from aa.Size(); ToPointF builds an ElementSource from
        /// X and Y in that order.
        /// </summary>
        public static global::App.Contracts.Point FromPointF(global::App.Contracts.ElementSource aa) {
            return new global::App.Contracts.Point(aa.RemoveAll(), aa.Size());
        }
        public global::App.Contracts.ElementSource ToPointF() {
            return new global::App.Contracts.ElementSource(this.XValue, this.YValue);
        }
        /// <summary>
        /// Translates by the size: Point(1,2) + PageSize(10,20) gives (11,22). The minus operator
        /// below applies the same rule in reverse.
        /// </summary>
        public static global::App.Contracts.Point operator +(global::App.Contracts.Point aa, global::App.Contracts.PageSize ab) {
            return new global::App.Contracts.Point(aa.XValue + ab.Width, aa.YValue + ab.Height);
        }
        public static global::App.Contracts.Point operator -(global::App.Contracts.Point aa, global::App.Contracts.PageSize ab) {
            return new global::App.Contracts.Point(aa.XValue - ab.Width, aa.YValue - ab.Height);
        }
        /// <summary>
        /// Compares boxed doubles through object.Equals, which counts NaN equal to NaN, unlike
        /// EqualsWithComparer.
        /// </summary>
        public bool Equals(global::App.Contracts.Point aa) {
            return ((object.Equals(this.XValue, aa.XValue)) && (object.Equals(this.YValue, aa.YValue)));
        }
        /// <summary>
        /// A non-Point argument, including null, gives false.
        /// </summary>
        public override bool Equals(object aa) {
            if (aa is global::App.Contracts.Point){
                return this.Equals((global::App.Contracts.Point)aa);
            }
            return false;
        }
    }
}

namespace App.Contracts
{
    [Serializable]
    public readonly partial struct Box : global::System.IEquatable<global::App.Contracts.Box>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::App.Contracts.Box>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Box origin X. The box spans X to X + Width and Y to Y + Height. Nothing forces width or
        /// height to be non-negative, and the geometry methods use the values as given.
        /// </summary>
        internal readonly double XValue;

        internal readonly double YValue;

        internal readonly double WidthValue;

        internal readonly double HeightValue;

        /// <summary>
        /// Orders boxes lexicographically by X, then Y, then Width, then Height, returning at the
        /// first nonzero result. For example, (0,0,5,1) against (0,0,3,9) returns 1 because Width
        /// decides before Height is read.
        /// </summary>
        public int CompareTo(global::App.Contracts.Box aa)
        {
            int ab;
            global::System.Collections.IComparer ac = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            double ad = this.XValue;
            double ae = aa.XValue;
            int ah;
            if (ad < ae){
                ah = -1;
            }
            else if (ad > ae){
                ah = 1;
            }
            else if (ad == ae){
                ah = 0;
            }
            else{
                // Unordered (NaN) fallback for X; the same pattern repeats for each later field.
                ah = (
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
                (ac, ad, ae));
            }
            ab = ah;
            if (ab < 0){
              return ab;
            }
            else 
            if (ab > 0){
              return ab;
            }
            // Reached only when the X values compare equal.
            ac = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            ad = this.YValue;
            ae = aa.YValue;
            int ai;
            if (ad < ae){
                ai = -1;
            }
            else if (ad > ae){
                ai = 1;
            }
            else if (ad == ae){
                ai = 0;
            }
            else{
                ai = (
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
                (ac, ad, ae));
            }
            int af = ai;
            if (af < 0){
              return af;
            }
            else 
            if (af > 0){
              return af;
            }
            // Width is consulted only when both X and Y tie.
            ac = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            ad = this.WidthValue;
            ae = aa.WidthValue;
            int aj;
            if (ad < ae){
                aj = -1;
            }
            else if (ad > ae){
                aj = 1;
            }
            else if (ad == ae){
                aj = 0;
            }
            else{
                aj = (
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
                (ac, ad, ae));
            }
            int ag = aj;
            if (ag < 0){
              return ag;
            }
            else 
            if (ag > 0){
              return ag;
            }
            ac = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            ad = this.HeightValue;
            ae = aa.HeightValue;
            if (ad < ae){
                return -1;
            }
            if (ad > ae){
                return 1;
            }
            if (ad == ae){
                return 0;
            }
            // Height is the last tiebreaker, so its result is returned directly.
            return (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
            (ac, ad, ae));
        }
        /// <summary>
        /// Unboxes without a type check; a null or non-Point-free, non-Box argument throws.
        /// </summary>
        public int CompareTo(object aa)
        {
          return CompareTo((global::App.Contracts.Box)aa);
        }
        /// <summary>
        /// Mirrors CompareTo(Box) field for field, but the supplied comparer handles the NaN
        /// fallbacks.
        /// </summary>
        public int CompareTo(object aa, global::System.Collections.IComparer ab)
        {
            var ac = (global::App.Contracts.Box)aa;
            int ad;
            double ae = this.XValue;
            double af = ac.XValue;
            int ai;
            if (ae < af){
                ai = -1;
            }
            else if (ae > af){
                ai = 1;
            }
            else if (ae == af){
                ai = 0;
            }
            else{
                ai = (
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
                (ab, ae, af));
            }
            ad = ai;
            if (ad < 0){
              return ad;
            }
            else 
            if (ad > 0){
              return ad;
            }
            ae = this.YValue;
            af = ac.YValue;
            int aj;
            if (ae < af){
                aj = -1;
            }
            else if (ae > af){
                aj = 1;
            }
            else if (ae == af){
                aj = 0;
            }
            else{
                aj = (
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
                (ab, ae, af));
            }
            int ag = aj;
            if (ag < 0){
              return ag;
            }
            else 
            if (ag > 0){
              return ag;
            }
            ae = this.WidthValue;
            af = ac.WidthValue;
            int ak;
            if (ae < af){
                ak = -1;
            }
            else if (ae > af){
                ak = 1;
            }
            else if (ae == af){
                ak = 0;
            }
            else{
                ak = (
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
                (ab, ae, af));
            }
            int ah = ak;
            if (ah < 0){
              return ah;
            }
            else 
            if (ah > 0){
              return ah;
            }
            ae = this.HeightValue;
            af = ac.HeightValue;
            if (ae < af){
                return -1;
            }
            if (ae > af){
                return 1;
            }
            if (ae == af){
                return 0;
            }
            return (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>
            (ab, ae, af));
        }
        /// <summary>
        /// Same fold as Point's hash, taken over Height, Width, Y, X in that order, so two boxes
        /// that differ only by swapped fields usually hash differently.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer aa)
        {
            int ab = 0;
            ab = (-1640531527 + (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>
            (aa, this.HeightValue) + ((ab << 6) + (ab >> 2))));
            ab = (-1640531527 + (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>
            (aa, this.WidthValue) + ((ab << 6) + (ab >> 2))));
            ab = (-1640531527 + (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>
            (aa, this.YValue) + ((ab << 6) + (ab >> 2))));
            // X is folded last, so it is mixed in once while Height has passed through three
            // rounds of shifting.
            ab = (-1640531527 + (
            Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>
            (aa, this.XValue) + ((ab << 6) + (ab >> 2))));
            return ab;
        }
        /// <summary>
        /// Uses F#'s generic equality comparer so this matches the comparer-based overload.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetHashCode(
            global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer
            );
        }
        /// <summary>
        /// Checks all four fields with == and ignores the comparer, so any NaN field makes the
        /// boxes unequal.
        /// </summary>
        public bool EqualsWithComparer(global::App.Contracts.Box aa, global::System.Collections.IEqualityComparer ab)
        {
            if (this.XValue == aa.XValue){
                if (this.YValue == aa.YValue){
                    if (this.WidthValue == aa.WidthValue){
                        return this.HeightValue == aa.HeightValue;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Returns false for null or a non-Box argument.
        /// </summary>
        public bool Equals(object aa, global::System.Collections.IEqualityComparer ab)
        {
            if (aa is global::App.Contracts.Box){
                var ac = (global::App.Contracts.Box)aa;
                return this.EqualsWithComparer(ac, ab);
            }
            return false;
        }

        /// <summary>
        /// Arguments map in order to X, Y, Width and Height; no validation is done.
        /// </summary>
        public Box(double aa, double ab, double ac, double ad) {
            this.XValue = aa;
            this.YValue = ab;
            this.WidthValue = ac;
            this.HeightValue = ad;
        }

        [SpecialName]
        public double X()
        {
          return this.XValue;
        }
        [SpecialName]
        public double Y()
        {
          return this.YValue;
        }
        [SpecialName]
        public double Width()
        {
          return this.WidthValue;
        }
        [SpecialName]
        public double Height()
        {
          return this.HeightValue;
        }
        /// <summary>
        /// The origin corner as a Point.
        /// </summary>
        [SpecialName]
        public global::App.Contracts.Point Location()
        {
            return new global::App.Contracts.Point(this.XValue, this.YValue);
        }
        /// <summary>
        /// Width and height packaged as a PageSize, the same type the Point operators use for
        /// shifting.
        /// </summary>
        [SpecialName]
        public global::App.Contracts.PageSize Size()
        {
            return new global::App.Contracts.PageSize(this.WidthValue, this.HeightValue);
        }
        /// <summary>
        /// Midpoint of the box: Box(10,20,4,6) gives Center (12,23).
        /// </summary>
        [SpecialName]
        public global::App.Contracts.Point Center()
        {
            return new global::App.Contracts.Point(this.XValue + this.WidthValue / 2.0, this.YValue + this.HeightValue / 2.0);
        }
        [SpecialName]
        public double Left()
        {
          return this.XValue;
        }
        [SpecialName]
        public double Top()
        {
          return this.YValue;
        }
        /// <summary>
        /// Far X edge: Box(10,20,4,6) has Right 14 and Bottom 26.
        /// </summary>
        [SpecialName]
        public double Right()
        {
            return this.XValue + this.WidthValue;
        }
        [SpecialName]
        public double Bottom()
        {
            return this.YValue + this.HeightValue;
        }
        /// <summary>
        /// True only when both width and height are exactly zero; the position is ignored, so
        /// Box(5,5,0,0) is empty and Box(5,5,0,3) is not.
        /// </summary>
        [SpecialName]
        public bool IsEmpty()
        {
            if (this.WidthValue == 0.0){
                return this.HeightValue == 0.0;
            }
            return false;
        }

        /// <summary>
        /// All-zero box at the origin; IsEmpty is true for it.
        /// </summary>
        [SpecialName]
        public static global::App.Contracts.Box Empty() {
            return new global::App.Contracts.Box(0, 0, 0, 0);
        }

        /// <summary>
        /// Formats all four fields with six decimals each, e.g. "{ X = 0.000000; Y = 0.000000;
        /// Width = 0.000000; Height = 0.000000 }" for Empty.
        /// </summary>
        public override string ToString()
        {
            var aa = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, string>>>>>(
            new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, string>>>>, Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<double, double, double, double>>
            ("{ X = %f; Y = %f; Width = %f; Height = %f }"));
            // Adapts the curried four-argument formatter so the fields are passed in a single
            // Invoke.
            return global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<double, double, double, double, string>.Adapt(
            new global::XmlParsing.ClosureAdapters.Curried4StringFunc(aa)).Invoke
            (this.XValue, this.YValue, this.WidthValue, this.HeightValue);
        }

        /// <summary>
        /// Width comes from aa.Flush(), and the other fields from the matching accessors;
        /// ToRectangleF passes the fields back in constructor order.
        /// </summary>
        public static global::App.Contracts.Box FromRectangleF(global::App.Contracts.Matcher aa) {
            return new global::App.Contracts.Box(aa.X(), aa.Y(), aa.Flush(), aa.Height());
        }
        public global::App.Contracts.Matcher ToRectangleF() {
            return new global::App.Contracts.Matcher(this.XValue, this.YValue, this.WidthValue, this.HeightValue);
        }
        /// <summary>
        /// Grows the box by aa on the left and right and by ab on the top and bottom, keeping the
        /// center fixed. Box(10,10,4,4).Inflate(1,2) gives (9,8,6,8), and negative amounts shrink
        /// it by the same rule.
        /// </summary>
        public global::App.Contracts.Box Inflate(double aa, double ab) {
            return new global::App.Contracts.Box(this.XValue - aa, this.YValue - ab, this.WidthValue + (2.0 * aa), this.HeightValue + (2.0 * ab));
        }
        /// <summary>
        /// Smallest box covering both: (0,0,2,2) with (3,1,1,4) gives min X 0, min Y 0, max right
        /// 4, max bottom 5, so (0,0,4,5). An empty box is not skipped, so its origin is still
        /// pulled into the result.
        /// </summary>
        public global::App.Contracts.Box Union(global::App.Contracts.Box aa) {
            var ab = Math.Min(this.XValue, aa.XValue);
            var ac = Math.Min(this.YValue, aa.YValue);
            var ad = Math.Max(this.XValue + this.WidthValue, aa.XValue + aa.WidthValue);
            var ae = Math.Max(this.YValue + this.HeightValue, aa.YValue + aa.HeightValue);
            return new global::App.Contracts.Box(ab, ac, ad - ab, ae - ac);
        }
        /// <summary>
        /// Grows the box just enough to reach the point: (0,0,2,2) with point (5,-1) gives
        /// (0,-1,5,3).
        /// </summary>
        public global::App.Contracts.Box UnionWithPoint(global::App.Contracts.Point aa) {
            var ab = Math.Min(this.XValue, aa.XValue);
            var ac = Math.Min(this.YValue, aa.YValue);
            var ad = Math.Max(this.XValue + this.WidthValue, aa.XValue);
            var ae = Math.Max(this.YValue + this.HeightValue, aa.YValue);
            return new global::App.Contracts.Box(ab, ac, ad - ab, ae - ac);
        }
        /// <summary>
        /// Inclusive on every edge, so boxes that only touch count: (0,0,2,2) and (2,0,1,1)
        /// intersect here but not in IntersectsWithExclusive.
        /// </summary>
        public bool IntersectsWith(global::App.Contracts.Box aa) {
            if (this.XValue <= (aa.XValue + aa.WidthValue) && (aa.XValue <= (this.XValue + this.WidthValue) && this.YValue <= (aa.YValue + aa.HeightValue))) {
                return aa.YValue <= (this.YValue + this.HeightValue);
            }
            return false;
        }
        /// <summary>
        /// Points on the boundary are inside: Box(0,0,2,2) contains (2,2).
        /// </summary>
        public bool Contains(global::App.Contracts.Point aa) {
            if (this.XValue <= aa.XValue && (aa.XValue <= (this.XValue + this.WidthValue) && this.YValue <= aa.YValue)) {
                return aa.YValue <= (this.YValue + this.HeightValue);
            }
            return false;
        }
        public bool Contains(double aa, double ab) {
            if (this.XValue <= aa && (aa <= (this.XValue + this.WidthValue) && this.YValue <= ab)) {
                return ab <= (this.YValue + this.HeightValue);
            }
            return false;
        }
        /// <summary>
        /// True when the other box lies within this one, edges included, so a box contains itself.
        /// </summary>
        public bool Contains(global::App.Contracts.Box aa) {
            if (this.XValue <= aa.XValue && ((aa.XValue + aa.WidthValue) <= (this.XValue + this.WidthValue) && this.YValue <= aa.YValue)) {
                return (aa.YValue + aa.HeightValue) <= (this.YValue + this.HeightValue);
            }
            return false;
        }
        /// <summary>
        /// Strict comparisons, so there must be positive overlap: shared edges or corners alone
        /// give false.
        /// </summary>
        public bool IntersectsWithExclusive(global::App.Contracts.Box aa) {
            if (this.XValue < (aa.XValue + aa.WidthValue) && (aa.XValue < (this.XValue + this.WidthValue) && this.YValue < (aa.YValue + aa.HeightValue))) {
                return aa.YValue < (this.YValue + this.HeightValue);
            }
            return false;
        }
        /// <summary>
        /// Boundary points are outside: Box(0,0,2,2) does not contain (2,1) here but does in
        /// Contains.
        /// </summary>
        public bool ContainsExclusive(global::App.Contracts.Point aa) {
            if (this.XValue < aa.XValue && (aa.XValue < (this.XValue + this.WidthValue) && this.YValue < aa.YValue)) {
                return aa.YValue < (this.YValue + this.HeightValue);
            }
            return false;
        }
        public bool ContainsExclusive(double aa, double ab) {
            if (this.XValue < aa && (aa < (this.XValue + this.WidthValue) && this.YValue < ab)) {
                return ab < (this.YValue + this.HeightValue);
            }
            return false;
        }
        /// <summary>
        /// Needs a gap on every side, so a box equal to this one, or sharing any edge with it, is
        /// not contained.
        /// </summary>
        public bool ContainsExclusive(global::App.Contracts.Box aa) {
            if (this.XValue < aa.XValue && ((aa.XValue + aa.WidthValue) < (this.XValue + this.WidthValue) && this.YValue < aa.YValue)) {
                return (aa.YValue + aa.HeightValue) < (this.YValue + this.HeightValue);
            }
            return false;
        }
        /// <summary>
        /// Field-wise object.Equals, which treats NaN as equal to NaN, unlike EqualsWithComparer's
        /// == checks.
        /// </summary>
        public bool Equals(global::App.Contracts.Box aa) {
            return ((((object.Equals(this.XValue, aa.XValue)) && (object.Equals(this.YValue, aa.YValue))) && (object.Equals(this.WidthValue, aa.WidthValue))) && (object.Equals(this.HeightValue, aa.HeightValue)));
        }
        /// <summary>
        /// Returns false for null or any non-Box value.
        /// </summary>
        public override bool Equals(object aa) {
            if (aa is global::App.Contracts.Box){
                return this.Equals((global::App.Contracts.Box)aa);
            }
            return false;
        }
    }
}
