/*
 * Converts plan model objects to display strings, showing nothing where ToString falls back to the
 * type's full name; enums and other target types go to ExpandableObjectConverter.
 */
namespace Devart.SytaTor.SqlServer.Profiler
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Xml.Serialization;

	using Devart.SytaTor.SqlServer.Profiler.Models;

	internal class PlanObjectConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value == null)
				return null;

			if (destinationType == typeof(string) && !value.GetType().IsEnum)
			{
				var str = value.ToString();
				// Object.ToString without an override returns the full type name, so such a value
				// shows as empty rather than as its class name.
				if (string.Equals(value.GetType().FullName, str, StringComparison.Ordinal))
					return string.Empty;

				return str;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
