using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace RenreNex.Sheets;

/// <summary>
/// Represents a type converter for a weight property.
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class WeightPropertyConverter : TypeConverter
{
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public WeightPropertyConverter()
    {
    }

    /// <summary>
    /// Each converter instance keeps its own list, seeded with 1 to 10 and kept sorted. Values
    /// typed by the user are added to it and stay for the life of the instance.
    /// </summary>
    private ArrayList values = new ArrayList(new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });

    /// <summary>
    /// Gets whether standard values are supported for the data type for which this validator is designed.
    /// </summary>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext ctx)
    {
        return true;
    }

    /// <summary>
    /// Returns a collection of standard values for the data type for which this validator is designed.
    /// </summary>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext ctx)
    {
        // A new collection is wrapped around the live list each time, so values added during
        // ConvertFrom show up the next time the list is requested.
        return new StandardValuesCollection(values);
    }

    /// <summary>
    /// Determines whether this converter can convert an object in the specified source type to the native type of the converter.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext ctx, Type type)
    {
        return type == typeof(string) || base.CanConvertFrom(ctx, type);
    }

    /// <summary>
    /// Converts the specified value object to the native type of the converter.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext ctx, System.Globalization.CultureInfo culture, object value)
    {
        if (value is string)
        {
            // int.Parse uses the current culture and throws on empty or non-numeric text. Zero and
            // negative numbers are accepted and added to the list as they are.
            int i = int.Parse((string)value);
            // A duplicate is not added again. A new value, such as 12, is appended and the list is
            // re-sorted, giving 1 to 10 followed by 12.
            if (!values.Contains(i))
            {
                values.Add(i);
                values.Sort();
            }
            return i;
        }
        else
        {
            return base.ConvertFrom(ctx, culture, value);
        }
    }
}
