/*
 * Converts strings to Boolean. Any integer gives false only for -1, so "0" gives true; other text
 * goes to Boolean.Parse, which throws unless it is true or false.
 */
using System;
using System.ComponentModel;
using System.Globalization;

#pragma warning disable 0693

namespace TypeConverters 
{

	internal class BooleanConverter : TypeConverter
	{
		override public bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return
				typeof (String) == sourceType;
		}

		override public Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			string s = (string)value;
			int number;
			if (Int32.TryParse(s, out number))
				return number == -1 ? false : true;
			else
				return Boolean.Parse(s);
		}
	}
}
