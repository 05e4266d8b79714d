using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Model
{
    /// <summary>
    /// Provides a type converter to convert label alignment values
    /// to and from their string representation.
    /// </summary>
    public class LabelAlignmentConverter: TypeConverter
    {
        #region Private Constant Definitions

        /// <summary>
        /// These names are the exact text used in both directions; renaming one changes the stored
        /// form and breaks parsing of existing text.
        /// </summary>
        private const string TopLeftName = "TopLeft";
        private const string TopCenterName = "TopCenter";
        private const string TopRightName = "TopRight";
        private const string MiddleLeftName = "MiddleLeft";
        private const string MiddleCenterName = "MiddleCenter";
        private const string MiddleRightName = "MiddleRight";
        private const string BottomLeftName = "BottomLeft";
        private const string BottomCenterName = "BottomCenter";
        private const string BottomRightName = "BottomRight";
        /// <summary>
        /// This list gives the order of values offered in pickers: rows from top to bottom, each
        /// from left to right.
        /// </summary>
        private ArrayList values = new ArrayList(
            new Tool[] {            
            Tool.TopLeft,
            Tool.TopCenter,
            Tool.TopRight,
            Tool.MiddleLeft,
            Tool.MiddleCenter,
            Tool.MiddleRight,
            Tool.BottomLeft,
            Tool.BottomCenter,
            Tool.BottomRight
        });

        #endregion

        #region Methods

        /// <summary>
        /// Returns whether this object supports a standard set of values
        /// that can be picked from a list.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {            
            return true;
        }

        /// <summary>
        /// Gets a collection of standard values for the data type this validator is
        /// designed and can be picked from the standard list.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(values);
        }
            
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string r = value as string;
            if (r != null) {
                // Matching is exact and case-sensitive, so for example "topleft" throws.
                return ParseAlignment(r);
            } else {
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string))) {                
                // The cast throws if the value is not a Tool.
                return FormatAlignment((Tool)value);
            } else {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        /// <summary>
        /// Parses the string value of label alignment.
        /// </summary>
        public static Tool ParseAlignment(string v)
        {
            switch (v) {
                case TopLeftName:
                    return Tool.TopLeft;
                case TopCenterName:
                    return Tool.TopCenter;
                case TopRightName:
                    return Tool.TopRight;
                case MiddleLeftName:
                    return Tool.MiddleLeft;
                case MiddleCenterName:
                    return Tool.MiddleCenter;
                case MiddleRightName:
                    return Tool.MiddleRight;
                case BottomLeftName:
                    return Tool.BottomLeft;
                case BottomCenterName:
                    return Tool.BottomCenter;
                case BottomRightName:
                    return Tool.BottomRight;
                default:
                    // Unknown text throws instead of falling back to a default alignment.
                    throw new ArgumentException("Invalid label alignment: " + v);
            }
        }

        /// <summary>
        /// Encodes the label alignment object by string.
        /// </summary>
        public static string FormatAlignment(Tool v)
        {
            switch (v) {
                case Tool.TopLeft:
                    return TopLeftName;
                case Tool.TopCenter:
                    return TopCenterName;
                case Tool.TopRight:
                    return TopRightName;
                case Tool.MiddleLeft:
                    return MiddleLeftName;
                case Tool.MiddleCenter:
                    return MiddleCenterName;
                case Tool.MiddleRight:
                    return MiddleRightName;
                case Tool.BottomLeft:
                    return BottomLeftName;
                case Tool.BottomCenter:
                    return BottomCenterName;
                case Tool.BottomRight:
                    return BottomRightName;
                default:
                    // An undefined Tool value, for example one made by casting an integer, throws.
                    throw new ArgumentException("Invalid label alignment: " + v.ToString());
            }
        }
        #endregion
    }
}
