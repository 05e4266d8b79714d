/*
 * Converts Alignment to and from text and offers its two values as standard values. Linear maps to
 * "Linear" and Step to "Piecewise" for display. A separate key-name pair uses the lowercase
 * "linear" and "piecewise". Each of the four static mappings throws InvalidOperationException for
 * anything outside these two values.
 */
using System;
using System.ComponentModel;

namespace App.Adapters
{
    // MARK: - Table
    public class TableTypeConverter : TypeConverter
    {
        private const string DisplayLinear = "Linear";

        private const string DisplayPiecewise = "Piecewise";

        private const string KeyLinear = "linear";

        private const string KeyPiecewise = "piecewise";

        /// <summary>
        /// Returning true lets editors such as a property grid offer standardValues as a list.
        /// GetStandardValuesExclusive is not overridden, so the base default still allows typed
        /// text, which ConvertFrom then checks.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => 
            true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
            new StandardValuesCollection(standardValues);

        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => 
            sourceType == typeof(String) || base.CanConvertFrom(context, sourceType);

        /// <summary>
        /// Every string goes to FromDisplayName, so the match is exact and case-sensitive and the
        /// culture is ignored. Other source types fall to the base converter.
        /// </summary>
        public override Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            if (value is String)
            {
                return FromDisplayName((String)value);
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }

        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
        {
            // value must be a boxed Alignment, because the unboxing cast fails otherwise. Any
            // destination other than string is left to the base class.
            if (destinationType == typeof(String))
            {
                return TableTypeConverter.ToDisplayName((Alignment)value);
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        public static String ToDisplayName(Alignment table)
        {
            switch (table)
            {
                case Alignment.Linear:
                    return "Linear";
                case Alignment.Step:
                    return "Piecewise";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// This is an exact ordinal match: "Piecewise" gives Step, while "piecewise" or null
        /// throws.
        /// </summary>
        public static Alignment FromDisplayName(String name)
        {
            if (name == "Linear")
            {
                return Alignment.Linear;
            }
            else
            {
                if (name == "Piecewise")
                {
                    return Alignment.Step;
                }
                else
                {
                    throw new InvalidOperationException("Invalid table type: " + name);
                }
            }
        }

        public static String ToKeyName(Alignment table)
        {
            switch (table)
            {
                case Alignment.Linear:
                    return TableTypeConverter.KeyLinear;
                case Alignment.Step:
                    return TableTypeConverter.KeyPiecewise;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Key names are not interchangeable with display names: FromKeyName("Linear") throws,
        /// because only the lowercase spelling matches.
        /// </summary>
        public static Alignment FromKeyName(String name)
        {
            if (name == TableTypeConverter.KeyLinear)
            {
                return Alignment.Linear;
            }
            else
            {
                if (name == TableTypeConverter.KeyPiecewise)
                {
                    return Alignment.Step;
                }
                else
                {
                    throw new InvalidOperationException("Invalid table type: " + name);
                }
            }
        }

        /// <summary>
        /// A per-instance list wrapped anew on each GetStandardValues call; its order, Linear then
        /// Step, is the order in which the values are offered.
        /// </summary>
        private System.Collections.ArrayList standardValues = new System.Collections.ArrayList(new Alignment[] { Alignment.Linear, Alignment.Step });
    }
}
