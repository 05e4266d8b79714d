/*
 * A sealed range mask whose origin points at the root range. Factories and subclasses make a root
 * that is its own origin, and polarity variants share the root's origin. ToPositive gives a nested
 * variant and ToNegative a non-nested one, each built once and cached.
 */
using ModelGraph;

namespace CodeDomAdapters
{
  public class RangeValueType : TypeMask {
    private RangeValueType origin;
    private RangeValueType positive;
    private RangeValueType negative;
      [System.Runtime.CompilerServices.SpecialName]
    public RangeValueType GetQualifier()
    {
      return origin;
    }

    private RangeValueType(TypeMask.MaskFlags type, RangeValueType order) : base(type)
    {
      origin = order;
    }

    protected RangeValueType(TypeMask.MaskFlags type) : base(type)
    {
      origin = this;
    }

    public static RangeValueType HasMarked()
    {
      return new RangeValueType(TypeMask.MaskFlags.Sealed);
    }

    public static RangeValueType HasOptional()
    {
      return new RangeValueType(TypeMask.MaskFlags.Nested | TypeMask.MaskFlags.Sealed);
    }

    public override TypeMask ToPositive()
    {
      if (TypeMask.IsNested(this)) {
        return this;
      }

      if (positive == null) {
        // Example: for r = HasMarked(), r.ToPositive().ToNegative().GetQualifier() returns r,
        // because each variant copies origin.
        positive = new RangeValueType(TypeMask.MaskFlags.Nested | TypeMask.MaskFlags.Sealed, origin);
      }

      return positive;
    }

    public override TypeMask ToNegative()
    {
      if (TypeMask.IsNested(this)) {
        if (negative == null) {
          negative = new RangeValueType(TypeMask.MaskFlags.Sealed, origin);
        }

        return negative;
      } else {
        return this;
      }
    }
  }
}
