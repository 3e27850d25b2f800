/*
 * Converts text to a Boolean: any integer string is true unless it equals -1, and other text goes
 * through Boolean.Parse.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace FoDi
{
	internal class IntegerBooleanConverter : TypeConverter
	{
		public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return typeof(String) == sourceType;
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			String text = (String)value;
			Int32 number;
			if (Int32.TryParse(text, out number))
			{
				// For example, "0" and "1" both give true, and only "-1" gives false.
				return number != -1;
			}
			return Boolean.Parse(text);
		}
	}
}
