/*
 * Type converter for RecordState that offers a fixed list of six standard values and converts them
 * to and from six display words. ConvertFrom and ConvertTo route strings through FromText and
 * ToText, which map the same six pairs in opposite directions; any other type falls back to
 * TypeConverter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace App.Events;

public class StationConverter : TypeConverter
{
    private const string AuxiliaryText = "Auxiliary";

    private const string RateText = "Rate";

    private const string IntegralText = "Integral";

    private const string ConveyerText = "Conveyer";

    private const string QueueText = "Queue";

    private const string OvenText = "Oven";

    /// <summary>
    /// The order here is the order in which the standard values are offered; each entry must also
    /// have a case in ToText, or conversion to string throws.
    /// </summary>
    private ArrayList standardValues = new ArrayList(new RecordState[] { RecordState.Unknown, RecordState.unknown, RecordState.Pending, RecordState.pending, RecordState.Active, RecordState.active });

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        return new StandardValuesCollection(this.standardValues);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Strings go to FromText; culture is not used for them.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is string)
        {
            return FromText((string)value);
        }
        else
        {
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// value is cast to RecordState, so any other value type throws InvalidCastException when
    /// converting to string.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string))
        {
            return ToText((RecordState)value);
        }
        else
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Each of the six states maps to one word; RecordState.Unknown and RecordState.unknown are
    /// different members and get different words. Any other value throws InvalidOperationException.
    /// </summary>
    public static string ToText(RecordState state)
    {
        switch (state)
        {
            case RecordState.Unknown:
                {
                    return "Auxiliary";
                }

            case RecordState.unknown:
                {
                    return RateText;
                }

            case RecordState.Pending:
                {
                    return IntegralText;
                }

            case RecordState.pending:
                {
                    return ConveyerText;
                }

            case RecordState.Active:
                {
                    return QueueText;
                }

            case RecordState.active:
                {
                    return OvenText;
                }

            default:
                {
                    throw new InvalidOperationException();
                }
        }
    }

    /// <summary>
    /// Exact, case-sensitive match on the six words, the reverse of ToText; anything else,
    /// including null, throws InvalidOperationException naming the text.
    /// </summary>
    public static RecordState FromText(string text)
    {
        switch (text)
        {
            case "Auxiliary":
                {
                    return RecordState.Unknown;
                }

            case RateText:
                {
                    return RecordState.unknown;
                }

            case IntegralText:
                {
                    return RecordState.Pending;
                }

            case ConveyerText:
                {
                    return RecordState.pending;
                }

            case QueueText:
                {
                    return RecordState.Active;
                }

            case OvenText:
                {
                    return RecordState.active;
                }

            default:
                {
                    throw new InvalidOperationException("Invalid variable type: " + text);
                }
        }
    }
}
