/*
 * Converts a double through ProfilerUtils.ConvertToUnitByte, returning its string form for string
 * targets and the raw result otherwise.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer.Profiler
{
	class DoubleToUnitByteConverter : DoubleConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			if (destinationType == typeof (string))
				return ProfilerUtils.ConvertToUnitByte((double) value).ToString();

			// Both casts need value to be a boxed double.
			return ProfilerUtils.ConvertToUnitByte((double) value);
		}
	}
}
