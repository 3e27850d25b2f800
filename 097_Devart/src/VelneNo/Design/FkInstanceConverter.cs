/*
 * Lets design-time code serialization describe an fk value as an InstanceDescriptor built on the
 * parameterless constructor of fk, so generated code recreates it with no arguments. Other
 * conversions, and the case where that constructor is not found, go to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using VelneNo.Editor;

namespace VelneNo.Design
{
    internal class FkInstanceConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor) && typeof(fk).IsInstanceOfType(value))
            {
                fk editorBase = (fk)value;
                // GetConstructor with an empty type array finds only a public parameterless
                // constructor. Without one it returns null and the request falls through to the
                // base converter.
                ConstructorInfo constructor = typeof(fk).GetConstructor(new Type[0]);
                if (constructor != null)
                {
                    // Passing false marks the description as incomplete, so the serializer also
                    // writes the object's remaining state after construction.
                    return new InstanceDescriptor(constructor, null, false);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
