/*
 * Formats unsigned 64-bit values as digit groups of three separated by spaces when converting to
 * string; any other target type goes to the standard UInt64Converter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Devart.SytaTor;
using Devart.SytaTor.SqlServer.Profiler.Statistics;


namespace Devart.SytaTor.SqlServer.Profiler
{
	class CustomUInt64Converter : UInt64Converter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			if (destinationType == typeof(string)) {
				// Leading spaces left by unfilled groups are trimmed, so 1234567 becomes "1 234
				// 567".
				return Convert.ToUInt64(value).ToString("### ### ### ### ### ### ### ### ##0").Trim();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
