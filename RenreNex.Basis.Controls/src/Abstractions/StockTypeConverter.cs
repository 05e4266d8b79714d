/*
 * Converts Scale values to and from display labels for TypeConverter-based callers, delegating the
 * actual mapping to the static ToLabel and ParseStockType. Both directions are strict: an unlisted
 * enum value or an unknown label throws InvalidOperationException.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Abstractions
{
    public class StockTypeConverter : TypeConverter
    {
        private static readonly string ReservoirLabel = "Reservoir";
        private static readonly string ConveyerLabel = "Conveyer";
        private static readonly string QueueLabel = "Queue";
        private static readonly string OvenLabel = "Oven";

        /// <summary>
        /// Only Reservoir and Conveyer are offered as standard values. Queue and Oven still convert
        /// both ways but are not listed as choices.
        /// </summary>
        private ArrayList standardValues = new ArrayList(new Scale[] { Scale.Reservoir, Scale.Conveyer });

        public StockTypeConverter()
        {
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(standardValues);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return ParseStockType((string)value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // The value is cast to Scale and labelled; other destination types fall through to
                // the base converter.
                return ToLabel((Scale)value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public static string ToLabel(Scale value)
        {
            // The four members map to four labels; any other numeric value of Scale throws.
            switch (value)
            {
                case Scale.Reservoir:
                    return ReservoirLabel;
                case Scale.Conveyer:
                    return ConveyerLabel;
                case Scale.Queue:
                    return QueueLabel;
                case Scale.Oven:
                    return OvenLabel;
                default:
                    throw new InvalidOperationException();
            }
        }

        public static Scale ParseStockType(string label)
        {
            // The labels are static readonly fields rather than constants, so they cannot serve as
            // switch case labels; this chain of equality tests does the matching instead. The
            // comparison is ordinal and case-sensitive. A null label matches nothing and reaches
            // the exception.
            if (label == ReservoirLabel)
            {
                return Scale.Reservoir;
            }
            if (label == ConveyerLabel)
            {
                return Scale.Conveyer;
            }
            if (label == QueueLabel)
            {
                return Scale.Queue;
            }
            if (label == OvenLabel)
            {
                return Scale.Oven;
            }
            throw new InvalidOperationException("Invalid stock type: " + label);
        }
    }
}
