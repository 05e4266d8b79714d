/*
 * Provides a value-type rectangle of doubles (Left, Top, Width, Height) with ordering, equality,
 * hashing, conversions to Point, PageSize and Box, and tests against the ellipse inscribed in the
 * rectangle. The ellipse tests map coordinates into a frame where this rectangle becomes the unit
 * square centred on the origin. In that frame the ellipse is a circle of radius 0.5, so every test
 * compares a squared distance with 0.25. The plain variants accept points on the boundary and the
 * Strictly variants reject them. When this box has zero or negative Width or Height, every ellipse
 * test returns false.
 */
using System;

using Microsoft.FSharp.Core;

namespace App.Contracts
{
  [Serializable]
  [Struct]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public struct BoxF : IEquatable<BoxF>, global::System.Collections.IStructuralEquatable, IComparable<BoxF>, IComparable, global::System.Collections.IStructuralComparable
  {
    internal double Left;

    internal double Top;

    internal double Width;

    internal double Height;

    /// <summary>
    /// The ordinary comparisons settle every pair of numbers except when NaN is involved. Then
    /// &lt;, &gt; and == are all false, and the result comes from the supplied comparer.
    /// </summary>
    private static int CompareValues(global::System.Collections.IComparer comparer, double x, double y)
    {
      if (x < y)
      {
        return -1;
      }
      if (x > y)
      {
        return 1;
      }
      if (x == y)
      {
        return 0;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, x, y);
    }

    /// <summary>
    /// Treats two NaNs as equal, which == does not. Equals(BoxF) uses this, while
    /// EqualsWithComparer uses plain ==, so a box with a NaN field equals itself only through
    /// Equals.
    /// </summary>
    private static bool SameValue(double x, double y)
    {
      if (x == y)
      {
        return true;
      }
      if (x != x)
      {
        return !(y == y);
      }
      return false;
    }

    /// <summary>
    /// Lexicographic order: Left decides first, then Top, Width and Height. For example, (0,5,1,1)
    /// sorts before (1,0,0,0) because Left 0 &lt; 1.
    /// </summary>
    public int CompareTo(BoxF other)
    {
      global::System.Collections.IComparer comparer = LanguagePrimitives.GenericComparer;
      int result = CompareValues(comparer, this.Left, other.Left);
      if (result != 0)
      {
        return result;
      }
      comparer = LanguagePrimitives.GenericComparer;
      result = CompareValues(comparer, this.Top, other.Top);
      if (result != 0)
      {
        return result;
      }
      comparer = LanguagePrimitives.GenericComparer;
      result = CompareValues(comparer, this.Width, other.Width);
      if (result != 0)
      {
        return result;
      }
      comparer = LanguagePrimitives.GenericComparer;
      return CompareValues(comparer, this.Height, other.Height);
    }

    public int CompareTo(object obj)
    {
      return this.CompareTo((BoxF)obj);
    }

    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      // Same field order as CompareTo(BoxF), but NaN ties go to the caller's comparer. A non-BoxF
      // argument throws on this unboxing cast.
      BoxF other = (BoxF)obj;
      int result = CompareValues(comp, this.Left, other.Left);
      if (result != 0)
      {
        return result;
      }
      result = CompareValues(comp, this.Top, other.Top);
      if (result != 0)
      {
        return result;
      }
      result = CompareValues(comp, this.Width, other.Width);
      if (result != 0)
      {
        return result;
      }
      return CompareValues(comp, this.Height, other.Height);
    }

    /// <summary>
    /// Folds the four field hashes from Height to Left. Each step adds a fixed constant and the
    /// running value shifted left by 6 and right by 2, so field order affects the result.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      int num = 0;
      num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.Height) + (num << 6) + (num >> 2);
      num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.Width) + (num << 6) + (num >> 2);
      num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.Top) + (num << 6) + (num >> 2);
      return -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.Left) + (num << 6) + (num >> 2);
    }

    public override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares with ==, so the comparer argument is unused and a NaN in any field makes the boxes
    /// unequal.
    /// </summary>
    public bool EqualsWithComparer(BoxF aa, global::System.Collections.IEqualityComparer ab)
    {
      if (this.Left == aa.Left)
      {
        if (this.Top == aa.Top)
        {
          if (this.Width == aa.Width)
          {
            return this.Height == aa.Height;
          }
          return false;
        }
        return false;
      }
      return false;
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
      if (!(obj is BoxF))
      {
        return false;
      }
      BoxF ac = (BoxF)obj;
      return this.EqualsWithComparer(ac, comp);
    }

    /// <summary>
    /// Arguments are stored in the order Left, Top, Width, Height, with no check for negative
    /// sizes.
    /// </summary>
    public BoxF(double aa, double ab, double ac, double ad)
    {
      this.Left = aa;
      this.Top = ab;
      this.Width = ac;
      this.Height = ad;
    }

    public double GetLeft()
    {
      return this.Left;
    }

    public double GetTop()
    {
      return this.Top;
    }

    public double GetWidth()
    {
      return this.Width;
    }

    public double GetHeight()
    {
      return this.Height;
    }

    public Point Location()
    {
      return new Point(this.Left, this.Top);
    }

    public PageSize Size()
    {
      return new PageSize(this.Width, this.Height);
    }

    public Point Center()
    {
      // Example: a box at (10, 20) of size 40 by 30 has its center at (30, 35).
      return new Point(this.Left + this.Width / 2.0, this.Top + this.Height / 2.0);
    }

    /// <summary>
    /// Returns the same value as GetLeft; GetY likewise matches GetTop.
    /// </summary>
    public double GetX()
    {
      return this.Left;
    }

    public double GetY()
    {
      return this.Top;
    }

    public double Right()
    {
      return this.Left + this.Width;
    }

    public double Bottom()
    {
      return this.Top + this.Height;
    }

    /// <summary>
    /// Both sizes must be exactly zero, so a 0 by 5 box is not empty, and neither is a box with
    /// negative sizes.
    /// </summary>
    public bool IsEmpty()
    {
      if (this.Width == 0.0)
      {
        return this.Height == 0.0;
      }
      return false;
    }

    /// <summary>
    /// All four fields are zero, which IsEmpty reports as empty.
    /// </summary>
    public static BoxF Empty()
    {
      BoxF result;
      result = default(BoxF);
      return result;
    }

    public Box ToRectangleF()
    {
      return new Box(this.Left, this.Top, this.Width, this.Height);
    }

    public override string ToString()
    {
      // Each field is printed with %f, so the output shows fixed-point decimals in X, Y, Width,
      // Height order.
      FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> plainText = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>, Unit, string, string, Tuple<double, double, double, double>>("{ X = %f; Y = %f; Width = %f; Height = %f }"));
      return FSharpFunc<double, double>.InvokeFast<double, double, string>(new global::XmlParsing.ClosureAdapters.Curried4ForwardFunc(plainText), this.Left, this.Top, this.Width, this.Height);
    }

    public bool IntersectsEllipse(Box aa)
    {
      // A zero-area shape on either side never counts as intersecting, which also keeps the
      // divisions below away from zero.
      if (this.Width <= 0.0)
      {
        return false;
      }
      if (this.Height <= 0.0)
      {
        return false;
      }
      if (aa.WidthValue <= 0.0)
      {
        return false;
      }
      if (aa.HeightValue <= 0.0)
      {
        return false;
      }
      // Maps the other box's edges into the unit frame (num to num3 horizontally, num2 to num4
      // vertically). Per axis it then takes the point of the box nearest the origin: the nearer
      // edge when the whole span lies on one side, and 0 when the span straddles it. Example:
      // ellipse (0,0,10,10) and box (8,4,4,2) give 0.3..0.7 and -0.1..0.1, so the nearest point is
      // (0.3, 0), 0.09 <= 0.25, and they intersect.
      double num = (aa.XValue - this.Left) / this.Width - 0.5;
      double num2 = (aa.YValue - this.Top) / this.Height - 0.5;
      double num3 = num + aa.WidthValue / this.Width;
      double num4 = num2 + aa.HeightValue / this.Height;
      double value;
      if (num >= 0.0)
      {
        value = num;
      }
      else if (num3 <= 0.0)
      {
        value = num3;
      }
      else
      {
        value = 0.0;
      }
      double value2;
      if (num2 >= 0.0)
      {
        value2 = num2;
      }
      else if (num4 <= 0.0)
      {
        value2 = num4;
      }
      else
      {
        value2 = 0.0;
      }
      // The boundary counts, so a box that only touches the ellipse returns true.
      return value * value + value2 * value2 <= 0.25;
    }

    public bool EllipseContains(Point aa)
    {
      return this.EllipseContains(aa.XValue, aa.YValue);
    }

    /// <summary>
    /// Example: for the box (0,0,10,20), the point (5,0) maps to (0,-0.5), which gives 0.25. It
    /// lies on the boundary, so it is contained here but not by EllipseStrictlyContains.
    /// </summary>
    public bool EllipseContains(double ab, double ac)
    {
      if (this.Width <= 0.0)
      {
        return false;
      }
      if (this.Height <= 0.0)
      {
        return false;
      }
      double num = (ab - this.Left) / this.Width - 0.5;
      double num2 = (ac - this.Top) / this.Height - 0.5;
      return num * num + num2 * num2 <= 0.25;
    }

    /// <summary>
    /// Checks only the four corners, which is enough because the ellipse is convex. A zero-size box
    /// reduces to one point tested four times.
    /// </summary>
    public bool EllipseContainsRect(Box aa)
    {
      if (this.EllipseContains(aa.XValue, aa.YValue) && this.EllipseContains(aa.XValue, aa.YValue + aa.HeightValue) && this.EllipseContains(aa.XValue + aa.WidthValue, aa.YValue))
      {
        return this.EllipseContains(aa.XValue + aa.WidthValue, aa.YValue + aa.HeightValue);
      }
      return false;
    }

    public bool EllipseStrictlyIntersectsRect(Box aa)
    {
      if (this.Width <= 0.0)
      {
        return false;
      }
      if (this.Height <= 0.0)
      {
        return false;
      }
      if (aa.WidthValue <= 0.0)
      {
        return false;
      }
      if (aa.HeightValue <= 0.0)
      {
        return false;
      }
      // Same nearest-point computation as IntersectsEllipse, but with <, so touching only at the
      // boundary does not count.
      double num = (aa.XValue - this.Left) / this.Width - 0.5;
      double num2 = (aa.YValue - this.Top) / this.Height - 0.5;
      double num3 = num + aa.WidthValue / this.Width;
      double num4 = num2 + aa.HeightValue / this.Height;
      double value;
      if (num >= 0.0)
      {
        value = num;
      }
      else if (num3 <= 0.0)
      {
        value = num3;
      }
      else
      {
        value = 0.0;
      }
      double value2;
      if (num2 >= 0.0)
      {
        value2 = num2;
      }
      else if (num4 <= 0.0)
      {
        value2 = num4;
      }
      else
      {
        value2 = 0.0;
      }
      return value * value + value2 * value2 < 0.25;
    }

    public bool EllipseStrictlyContains(Point aa)
    {
      return this.EllipseStrictlyContains(aa.XValue, aa.YValue);
    }

    public bool EllipseStrictlyContains(double ab, double ac)
    {
      if (this.Width <= 0.0)
      {
        return false;
      }
      if (this.Height <= 0.0)
      {
        return false;
      }
      double num = (ab - this.Left) / this.Width - 0.5;
      double num2 = (ac - this.Top) / this.Height - 0.5;
      return num * num + num2 * num2 < 0.25;
    }

    public bool EllipseStrictlyContainsRect(Box aa)
    {
      // Same corner test as EllipseContainsRect, but every corner must lie strictly inside.
      if (this.EllipseStrictlyContains(aa.XValue, aa.YValue) && this.EllipseStrictlyContains(aa.XValue, aa.YValue + aa.HeightValue) && this.EllipseStrictlyContains(aa.XValue + aa.WidthValue, aa.YValue))
      {
        return this.EllipseStrictlyContains(aa.XValue + aa.WidthValue, aa.YValue + aa.HeightValue);
      }
      return false;
    }

    /// <summary>
    /// Uses SameValue per field, so NaN fields match each other here, unlike in EqualsWithComparer.
    /// </summary>
    public bool Equals(BoxF obj)
    {
      if (SameValue(this.Left, obj.Left))
      {
        if (SameValue(this.Top, obj.Top))
        {
          if (SameValue(this.Width, obj.Width))
          {
            return SameValue(this.Height, obj.Height);
          }
          return false;
        }
        return false;
      }
      return false;
    }

    public override bool Equals(object obj)
    {
      // Any object that is not a BoxF, including null, is unequal.
      if (!(obj is BoxF))
      {
        return false;
      }
      BoxF obj2 = (BoxF)obj;
      return this.Equals(obj2);
    }
  }
}
