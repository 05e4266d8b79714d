using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace RenreNex.Sheets;

/// <summary>
/// Represents a type converter for multiline text property.
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class TextPropertyConverter : TypeConverter
{
    /// <summary>
    /// Determines whether this converter can convert an object in the specified source type to the native type of the converter.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext ctx, Type type)
    {
        // Strings are rejected as a source type here, so this converter only turns text into
        // display form and does not parse it back.
        return type != typeof(string) && base.CanConvertFrom(ctx, type);
    }

    /// <summary>
    /// Converts the value to the specified type.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext ctx, CultureInfo culture, object value, Type type)
    {
        // In the display string, line breaks are flattened so multiline text fits in a single grid
        // cell.
        if (type == typeof(string))
        {
            // The cast assumes the value is a string or null. A null value reaches ToString and
            // fails there on Replace.
            return ToString((string)value);
        }
        return base.ConvertTo(ctx, culture, value, type);
    }

    /// <summary>
    /// Convert to the specified type.
    /// </summary>
    public static string ToString(string text)
    {
        // "\r\n" is replaced first so that a Windows line break becomes one space, not two. For
        // example, "a\r\nb" becomes "a b", and "a\n\rb" becomes "a  b".
        return text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
    }
}
