/*
 * Lets design-time serialization rebuild a MySqlColumn by describing it as a call to its
 * five-argument constructor (name, type, size, precision, scale), filled from the column's current
 * properties. Any other target type or value, or a missing constructor, falls back to
 * ExpandableObjectConverter.
 */
namespace Devart.Data.MySql
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Globalization;
    using System.Reflection;

    sealed internal class MySqlColumnConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentException("Invalid destination type");

            if (destinationType == typeof(InstanceDescriptor) && value is MySqlColumn)
            {
                MySqlColumn column = (MySqlColumn)value;

                // The signature must match MySqlColumn's constructor exactly. Size is read through
                // the overriding getter, so for types other than Char, VarChar, Binary and
                // VarBinary it is written as 0.
                ConstructorInfo constructor = typeof(MySqlColumn).GetConstructor(
                    new Type[] {typeof(string), typeof(MySqlType), typeof(int), typeof(int), typeof(int) });
                if (constructor != null)
                    return new InstanceDescriptor(constructor, new object[] {
                        column.Name, column.ColumnType, column.Size, column.Precision, column.Scale});
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
