using System;
using System.ComponentModel;
using System.Globalization;
using Core;

namespace Core
{
	/// <summary>
	/// This is the event type converter which allows displaying the
	/// event handlers in a text format using a standard visual editor.
	/// </summary>
	public class TypedNodeConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof (string))
			{
				// The value must be a TypedNode; any other type throws InvalidCastException.
				return NamePath.ToText(((TypedNode) value).Descriptor());
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
