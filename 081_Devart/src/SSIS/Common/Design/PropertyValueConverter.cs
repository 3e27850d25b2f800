/*
 * Lets a property grid accept any input, convert it to the edited property's type and offer a
 * dropdown whose entries subclasses supply.
 */
using System;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  class PropertyValueConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return true;
    }

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      // Supplies no entries here; TablesListConverter overrides this with table names.
      return new TypeConverter.StandardValuesCollection(null);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
      // Converts to the descriptor's property type, so "42" becomes 42 for an int property.
      return Convert.ChangeType(value, context.PropertyDescriptor.PropertyType.UnderlyingSystemType, culture);
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }
	}
}
