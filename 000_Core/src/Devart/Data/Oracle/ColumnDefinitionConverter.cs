using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle loader column's type converter (ColumnDefinition's TypeConverter), which no file holds: as
  /// the MySQL loader's column converter, it lets designer code recreate a column through its full
  /// constructor (name, type, size, precision, scale, source column).
  /// </summary>
  internal sealed class ColumnDefinitionConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      ColumnDefinition column = value as ColumnDefinition;
      if (destinationType == typeof(InstanceDescriptor) && column != null)
      {
        ConstructorInfo constructor = typeof(ColumnDefinition).GetConstructor(new Type[] {
          typeof(string), typeof(OracleDbType), typeof(int), typeof(int), typeof(int), typeof(string) });
        if (constructor != null)
          return new InstanceDescriptor(constructor, new object[] {
            column.ParameterName, column.DbType, column.Size, column.Precision, column.Scale, column.SourceColumn });
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
