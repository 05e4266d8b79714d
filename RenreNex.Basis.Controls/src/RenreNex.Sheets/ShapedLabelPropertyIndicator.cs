using System;

namespace RenreNex.Sheets
{
    /// <summary>
    /// The indicators of a shaped label sheet.
    /// </summary>
    public abstract class ShapedLabelPropertyIndicator : PropertyIndicator
    {
        /// <summary>
        /// The border weight can be edited only while the shape has a border.
        /// </summary>
        public class IsBordered : ShapedLabelPropertyIndicator
        {
            public override bool Indicate(Object value)
            {
                return ((ShapedLabelPropertySheet)value).IsBordered;
            }
        }
    }
}
