/*
 * Supplies two type converters for option values: one turns newline-separated text into a list of
 * strings and back, and the other reads fonts without ever returning null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
	internal class Converter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
			return typeof(String) == sourceType;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type sourceType)
		{
			return typeof(String) == sourceType;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// Splits on the platform newline and drops empty entries, so blank lines disappear;
			// for example "a", a blank line and "b" yield two entries.
			return new List<string>(((string) value).Split(new string[]{Environment.NewLine}, System.StringSplitOptions.RemoveEmptyEntries));
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			IList<string> names = (IList<string>)value;
			foreach (string name in names)
			{
				// Separators go only between names, so an empty list produces an empty string.
				if (result.Length > 0)
					result.Append(Environment.NewLine);
				result.Append(name);
			}
			return result.ToString();
		}
	}

    internal class FontConverter : System.Drawing.FontConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            object result = null;
            try
            {
                // Parsing errors are swallowed, and a null or failed result becomes 8-point
                // Tahoma.
                result = base.ConvertFrom(context, culture, value);
            }
            catch
            {
            }
            finally
            {
                if (result == null)
                    result = new Font("Tahoma", 8);
            }
            return result;
        }
    }
}
