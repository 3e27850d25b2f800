/*
 * Converts between a list of strings and one string with an item per line, using
 * Environment.NewLine as the separator in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
	internal class StringListConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return typeof(string) == sourceType;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return typeof(string) == destinationType;
		}

		/// <summary>
		/// Empty entries are dropped, so two NewLines in a row add no empty item and an empty
		/// string yields an empty list.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return new List<string>(((string)value).Split(new string[]
			{
				Environment.NewLine
			}, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// Separators go only between items, so a list of a and b becomes a, NewLine, b with no
		/// trailing break.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string item in (IList<string>)value)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(Environment.NewLine);
				}
				stringBuilder.Append(item);
			}
			return stringBuilder.ToString();
		}
	}
}
