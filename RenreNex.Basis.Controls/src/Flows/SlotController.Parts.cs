/*
 * Each nested slot writes one setting of a shape from a boxed value: border brush, border dash and
 * fill brush take an int, and fill opacity takes a double.
 */
namespace Flows
{
    public partial class SlotController
    {
        protected partial class PrimarySlot
        {
            protected static void WritePrimary(ShapeElement shape, object value)
            {
                // Unboxing needs the exact type, so a boxed long or double here throws
                // InvalidCastException, and null throws NullReferenceException.
                shape.SetBorderBrush((int)value);
            }
        }

        protected partial class SecondarySlot
        {
            protected static void WriteSecondary(ShapeElement shape, object value)
            {
                shape.SetBorderDash((int)value);
            }
        }

        protected partial class TertiarySlot
        {
            protected static void WriteTertiary(ShapeElement shape, object value)
            {
                shape.SetFillBrush((int)value);
            }
        }

        protected partial class QuaternarySlot
        {
            protected static void WriteQuaternary(ShapeElement shape, object value)
            {
                // Only a boxed double passes here; a boxed int such as 1 throws instead of being
                // widened.
                shape.SetFillOpacity((double)value);
            }
        }
    }
}
