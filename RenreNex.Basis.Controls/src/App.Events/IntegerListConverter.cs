/*
 * Offers a sorted list of standard integers, starting as 1 to 10, for editors that show a
 * drop-down of values. Parsing a string adds its number to this instance's list if it is new.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace App.Events
{
	public class IntegerListConverter : TypeConverter
	{
		private ArrayList values = new ArrayList(new int[]{1, 2, 3, 4, 5, 6, 7, 8, 9, 10});

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) 
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new TypeConverter.StandardValuesCollection (values);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
		{
			return type == typeof(string) || base.CanConvertFrom (context, type);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object obj)
		{
			if (obj is string) {
				// int.Parse throws if the text is not a whole number, so nothing is added.
				int i = int.Parse((string)obj);
				if (!values.Contains(i)) {
					values.Add(i);
					// Sorting keeps the offered values ordered, e.g. parsing "15" then "12" gives
					// 1–10, 12, 15.
					values.Sort();
				}
				return i;
			} else {
				return base.ConvertFrom (context, culture, obj);
			}
		}

	}
}
