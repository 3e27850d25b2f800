/*
 * Converts between a list of strings and multi-line text for property editing. ConvertFrom splits
 * on Environment.NewLine and drops empty entries, and ConvertTo joins the items with NewLine
 * between them. A round trip therefore loses empty items: ["a", "", "b"] becomes ["a", "b"].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.SytaTor.ZalbeLia.Core;

namespace gp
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

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return new List<string>(((string)value).Split(new string[]
			{
				Environment.NewLine
			}, StringSplitOptions.RemoveEmptyEntries));
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The value must be an IList<string>. An empty list yields an empty string.
			IList<string> list = (IList<string>)value;
			foreach (string item in list)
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
