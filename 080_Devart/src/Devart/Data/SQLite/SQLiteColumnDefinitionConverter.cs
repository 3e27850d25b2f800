/*
 * Lets the designer serialize a SQLiteColumnDefinition as a call to its five-argument constructor.
 * ConvertTo finds that constructor by reflection and packs the name, type, size, precision and
 * scale into an InstanceDescriptor. Other destination types and values go to
 * ExpandableObjectConverter.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

using Devart.Data.SQLite;

namespace Devart.Data.SQLite
{
  internal class SQLiteColumnDefinitionConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == null)
        throw new ArgumentException("Invalid destination type");

      if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
      {
        if (value is SQLiteColumnDefinition)
        {
          SQLiteColumnDefinition parameter = (SQLiteColumnDefinition)value;
          ConstructorInfo constructor = typeof(SQLiteColumnDefinition).GetConstructor
            (new Type[] { typeof(String), typeof(SQLiteType), typeof(int), typeof(int), typeof(int) });
          // ColumnSize is read through the property, so a size on a type other than Text or Blob
          // is written as 0.
          if (constructor != null)
            return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, new object[]
              { parameter.ParameterName, parameter.DataType, parameter.ColumnSize, parameter.Precision, parameter.Scale });
        }
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
