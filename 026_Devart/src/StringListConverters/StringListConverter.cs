/*
 * Converts between a multi-line string and a List<String>, one item per line. Reading splits only
 * on Environment.NewLine and drops empty lines, so "a", blank, "b" becomes two items. Writing
 * joins items with Environment.NewLine and adds no trailing separator.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Collections.Generic;

#pragma warning disable 0693

namespace StringListConverters 
{

	internal class StringListConverter : TypeConverter
	{
		#region Methods

		public StringListConverter() {}

		public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof (String);
		}

		public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof (String);
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			return new List<String>(((string)value).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		}

		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
		{
			var typedValue = (IList<String>)value;
			var result = new StringBuilder();
			foreach (String s in typedValue)
			{
				// The separator goes only between items. An empty item still adds a blank line,
				// which is dropped when read back.
				if (result.Length > 0)
					result.Append(Environment.NewLine);
				result.Append(s);
			}
			return result.ToString();
		}

		#endregion
	}
}
