using System;
using System.Collections;
using System.ComponentModel;

namespace App.Core
{
	/// <summary>
	/// Describes the type converter for RunState.
	/// </summary>
	public class TaskCategoryConverter : TypeConverter
	{
		/// <summary>
		/// Returns whether this object supports a standard set of values that can be picked from a list.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>Returns true</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// The property editor offers the state values from GetStandardValues as a drop-down
			// list instead of a free text box.
			return true;
		}

		/// <summary>
		/// Returns a collection of standard values for the data type this validator is designed for when provided
		/// with the specified context. 
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>A TypeConverter.StandardValuesCollection containing a standard set of valid values.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// A new collection is built on each call over the instance list, so the order shown is
			// Stopped, Paused, Running, Idle.
			return new StandardValuesCollection(_items);
		}

		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter, 
		/// using the specified context.
		/// </summary>
		/// <param name="context">Format context.</param>
		/// <param name="sourceType">The source type.</param>
		/// <returns>True if this converter can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		/// <param name="context">Format context.</param>
		/// <param name="culture">The culture to which to convert.</param>
		/// <param name="value">The object to convert.</param>
		/// <returns>An object that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// Only strings are parsed here; any other source type goes to the base converter,
			// which throws when it cannot convert.
			if (value is string)
			{
				return CategoryFromText((string)value);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">Format context.</param>
		/// <param name="culture">The culture to which to convert.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to which the value will be converted.</param>
		/// <returns>An object that represents the converted value.</returns>
		public override object ConvertTo
			(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// The cast assumes the value is a RunState; a value of another type throws before
				// the text lookup runs.
				return CategoryToText((RunState)value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Converts the specified value to the string represenatation.
		/// </summary>
		/// <param name="category">The value to convert.</param>
		/// <returns>The string representation for specified category.</returns>
		public static string CategoryToText(RunState category)
		{
			// Every state in the items list must have a case here, or showing that state in an
			// editor throws.
			switch (category)
			{
				case RunState.Stopped:
					return _none;

				case RunState.Paused:
					return _info;

				case RunState.Running:
					return _warning;

				case RunState.Idle:
					return _error;

				default:
					// A numeric value outside the four listed states has no text and cannot be
					// displayed.
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Converts from string to RunState value.
		/// </summary>
		/// <param name="s">The string representation to convert.</param>
		/// <returns>The value that corresponds to the specified string.</returns>
		public static RunState CategoryFromText(string s)
		{
			// Matching is exact and case-sensitive, so "none" or " None" fall through to the
			// exception.
			if (s == _none)
			{
				return RunState.Stopped;
			}
			else if (s == _info)
			{
				return RunState.Paused;
			}
			else if (s == _warning)
			{
				return RunState.Running;
			}
			else if (s == _error)
			{
				return RunState.Idle;
			}
			// Unknown text is rejected rather than mapped to a default, so an editor entry that
			// matches no label fails the edit.
			throw new InvalidOperationException("Invalid task category: " + s);
		}

		/// <summary>
		/// This list, CategoryToText and CategoryFromText must stay in step; a state added to one
		/// and not the others breaks the round trip.
		/// </summary>
		private ArrayList _items = new ArrayList(new RunState[]
			{
				RunState.Stopped,
				RunState.Paused,
				RunState.Running,
				RunState.Idle
			});

		/// <summary>
		/// These labels are what the user sees and what is parsed back, so changing one changes
		/// both directions at once.
		/// </summary>
		private static readonly string _none = "None";
		private static readonly string _info = "Information";
		private static readonly string _warning = "Warning";
		private static readonly string _error = "Error";
	}
}
