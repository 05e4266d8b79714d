/*
 * Converts Density values to and from text in two separate forms. Display labels go through the
 * TypeConverter overrides and the static ToLabel and ParseLabel. Short keys go through the static
 * ToKey and ParseKey. The label pair is strict and throws InvalidOperationException on anything it
 * does not recognise. The key pair is lenient: it folds None and any unknown input to NoneKey or
 * Density.None, so key conversion never throws.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using Contracts;

namespace Abstractions
{
    public class FlowTypeConverter : TypeConverter
    {
        private const string NoneLabel = "None";
        private const string OutflowLabel = "Outflow";
        private const string OverflowLabel = "Overflow";
        private const string LeakageLabel = "LeakageFlow";
        private const string NoneKey = "unknownflow";
        private const string OutflowKey = "outflow";
        private const string OverflowKey = "overflow";
        private const string LeakageKey = "leakflow";

        /// <summary>
        /// The standard values hold only Outflow, Overflow and LeakageFlow, so a list of choices
        /// built from them has no None entry. None still converts to and from its label.
        /// </summary>
        private ArrayList standardValues = new ArrayList(new Density[] { Density.Outflow, Density.Overflow, Density.LeakageFlow });

        public FlowTypeConverter()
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
            // Strings are handled by this converter; every other source type is left to the base
            // TypeConverter.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return ParseLabel((string)value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only string targets are handled here: the value is cast to Density and passed to
            // ToLabel. Every other destination type goes to the base converter.
            if (destinationType == typeof(string))
            {
                return ToLabel((Density)value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public static string ToLabel(Density value)
        {
            // Each of the four named members maps to its own label, so ToLabel and ParseLabel
            // round-trip exactly. Any other numeric value of the enum throws.
            switch (value)
            {
                case Density.None:
                    return NoneLabel;
                case Density.Outflow:
                    return OutflowLabel;
                case Density.Overflow:
                    return OverflowLabel;
                case Density.LeakageFlow:
                    return LeakageLabel;
                default:
                    throw new InvalidOperationException();
            }
        }

        public static Density ParseLabel(string label)
        {
            // A string switch matches exactly and case-sensitively. "Outflow" gives
            // Density.Outflow, but "outflow", a label with a trailing space, or null all fall to
            // the throw, and the rejected text is put in the message.
            switch (label)
            {
                case NoneLabel:
                    return Density.None;
                case OutflowLabel:
                    return Density.Outflow;
                case OverflowLabel:
                    return Density.Overflow;
                case LeakageLabel:
                    return Density.LeakageFlow;
                default:
                    throw new InvalidOperationException("Invalid flow speciality: " + label);
            }
        }

        public static string ToKey(Density value)
        {
            // None and any numeric value outside the three named members all produce NoneKey.
            switch (value)
            {
                case Density.Outflow:
                    return OutflowKey;
                case Density.Overflow:
                    return OverflowKey;
                case Density.LeakageFlow:
                    return LeakageKey;
                default:
                    return NoneKey;
            }
        }

        public static Density ParseKey(string key)
        {
            // Unknown, null or differently cased keys come back as Density.None. For example,
            // "Outflow" with a capital O parses to None, because only "outflow" matches.
            switch (key)
            {
                case OutflowKey:
                    return Density.Outflow;
                case OverflowKey:
                    return Density.Overflow;
                case LeakageKey:
                    return Density.LeakageFlow;
                default:
                    return Density.None;
            }
        }
    }
}
