/*
 * Converts RunMode values to and from the exact texts "Interactive" and "Batch", ignoring culture.
 * Any other source or target type is passed to the base TypeConverter. Text matching uses C#
 * string equality, which is ordinal and case-sensitive.
 */
namespace Commands
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    
    // A conversion between the run modes and their text
    
    public class RunModeConverter: TypeConverter
    {
        private const string InteractiveForm      = "Interactive";
        private const string BatchForm            = "Batch";

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type t)
        {
            if (t == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, t);
        }
        
        /// <summary>
        /// Only string input is parsed here; a null or non-string value goes to the base converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object x)
        {
            if (x is string)
            {
                return ParseRunMode((string) x);
            }
          
            return base.ConvertFrom(context, culture, x);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object x, Type t)
        {
            if (t == typeof(string))
            {
                // The cast fails unless x is a boxed RunMode, and an undefined mode value
                // throws ArgumentException from ToText.
                return ToText((RunMode) x);
            }
          
            return base.ConvertTo(context, culture, x, t);
        }

        /// <summary>
        /// Each defined mode maps to one fixed text; a value outside the two cases, such as one
        /// cast from an unlisted integer, throws ArgumentException.
        /// </summary>
        public static string ToText(RunMode f)
        {
            switch (f)
            {
            case RunMode.Interactive:
                return InteractiveForm;
            case RunMode.Batch:
                return BatchForm;
            default:
                throw new ArgumentException("Invalid argument: " + f);
            }
        }

        /// <summary>
        /// Exact match only: "Batch" gives RunMode.Batch, but "batch" or " Batch" throws
        /// ArgumentException, and null throws too because it equals neither text.
        /// </summary>
        public static RunMode ParseRunMode(string fname)
        {
            if (fname == InteractiveForm)
            {
                return RunMode.Interactive;
            }
            else if (fname == BatchForm)
            {
                return RunMode.Batch;
            }
            else
            {
                throw new ArgumentException("Invalid argument: " + fname);
            }
        }
    }
}
