/*
 * Type converter that turns Priority values into one of five fixed names and back, and offers the
 * five values as the standard choices. ConvertTo and ConvertFrom handle strings through
 * ToPriorityName and ParsePriority, which are exact inverses, and pass any other type to the base
 * converter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace App.Core
{
    /// <summary>
    /// Converts task priorities to and from their names.
    /// </summary>
    public class PriorityConverter : TypeConverter
    {
        private static readonly string HighestName = "Highest";
        private static readonly string HighName = "High";
        private static readonly string NormalName = "Normal";
        private static readonly string LowName = "Low";
        private static readonly string LowestName = "Lowest";

        /// <summary>
        /// Order of the standard values returned by GetStandardValues.
        /// </summary>
        private ArrayList priorities = new ArrayList(new Priority[] { Priority.Low, Priority.Medium, Priority.High, Priority.Critical, Priority.Unknown });

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(this.priorities);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Besides what the base converter accepts, only string is taken as a source.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return ParsePriority((string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // The value is cast to Priority, so a value of another type throws
                // InvalidCastException before the switch.
                return ToPriorityName((Priority)value);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returns the name of the specified priority.
        /// </summary>
        public static string ToPriorityName(Priority value)
        {
            // Example: Priority.Low gives "Highest" and Priority.Unknown gives "Lowest"; any value
            // outside the five cases throws.
            switch (value)
            {
                case Priority.Low:
                    return HighestName;
                case Priority.Medium:
                    return HighName;
                case Priority.High:
                    return NormalName;
                case Priority.Critical:
                    return LowName;
                case Priority.Unknown:
                    return LowestName;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Returns the priority by its name.
        /// </summary>
        public static Priority ParsePriority(string value)
        {
            // The == checks are exact and case-sensitive, so "highest" or null matches none of
            // them and reaches the exception.
            if (value == HighestName)
            {
                return Priority.Low;
            }

            if (value == HighName)
            {
                return Priority.Medium;
            }

            if (value == NormalName)
            {
                return Priority.High;
            }

            if (value == LowName)
            {
                return Priority.Critical;
            }

            if (value == LowestName)
            {
                return Priority.Unknown;
            }

            // Thrown for any string other than the five names.
            throw new InvalidOperationException("Invalid task priority: " + value);
        }
    }
}
