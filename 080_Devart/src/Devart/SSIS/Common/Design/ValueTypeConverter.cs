/*
 * Converts property grid input to the edited property's own type with Convert.ChangeType, and
 * accepts any source type.
 */
using System;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Design;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  class ValueTypeConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      // Standard values are reported as supported, but the collection is built from null, so no
      // list of choices is supplied.
      return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);
    }
    
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
      // The target is the property's underlying system type, converted with the grid's culture;
      // values Convert.ChangeType cannot handle throw from it.
      return Convert.ChangeType(value, context.PropertyDescriptor.PropertyType.UnderlyingSystemType, culture);
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }
  }
}
