/*
 * Lets a TypeConverter turn string text into a bool, where integer text maps to false only for -1.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace yj
{
	internal class IntegerBooleanConverter : TypeConverter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = (string)value;
			if (int.TryParse(text, out var result))
			{
				// Both "0" and "1" give true. Only "-1" gives false.
				return result != -1;
			}
			// Text that is neither an integer nor a boolean, such as "yes", makes bool.Parse
			// throw.
			return bool.Parse(text);
		}
	}
}
