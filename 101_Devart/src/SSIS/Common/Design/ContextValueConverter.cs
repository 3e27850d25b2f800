/*
 * A type converter for design-time property grids: it accepts any source type, converts with
 * Convert.ChangeType to the edited property's type, and reports standard values as supported but
 * empty.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Devart.SSIS.Common.Design
{
	internal class ContextValueConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(null);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			// The target is the underlying system type of the edited property, so a string "30"
			// edited on an Int32 property becomes 30 under the supplied culture.
			return Convert.ChangeType(value, context.PropertyDescriptor.PropertyType.UnderlyingSystemType, culture);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
