/*
 * Converts between one string and a list of strings, splitting on Environment.NewLine when reading
 * and joining with it when writing.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

namespace FoDi
{
	internal class StringListConverter : TypeConverter
	{
		public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return typeof(String) == sourceType;
		}

		public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return typeof(String) == destinationType;
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			// Empty lines are dropped, so an empty string gives an empty list and the list "a",
			// "", "b" reads back as "a", "b".
			return new List<String>(((String)value).Split(new String[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		}

		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
		{
			StringBuilder builder = new StringBuilder();
			foreach (String item in (IList<String>)value)
			{
				// The test is on the builder length, not the item position, so a leading empty
				// item adds no separator: "", "b" becomes "b".
				if (builder.Length > 0)
				{
					builder.Append(Environment.NewLine);
				}

				builder.Append(item);
			}
			return builder.ToString();
		}
	}
}
