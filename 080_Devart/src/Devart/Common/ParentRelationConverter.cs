/*
 * Type converter for ParentRelation that lets a designer serialize it as a constructor call and
 * shows it as a fixed placeholder string. All other conversions go to ExpandableObjectConverter,
 * so the relation's properties can still be expanded.
 */
using System;

namespace Devart.Common
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;

    internal class ParentRelationConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null) throw new ArgumentException("Invalid destination type");
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && value is ParentRelation)
            {
                ParentRelation relation = (ParentRelation)value;
                // Looks up the public constructor taking (TableInfo, string[], string[]); the
                // InstanceDescriptor pairs it with the parent table, parent columns and child
                // columns, in that order.
                System.Reflection.ConstructorInfo ctor = typeof(ParentRelation).GetConstructor(new Type[] {
					typeof(TableInfo),
					typeof(string[]),
					typeof(string[])
				});
                // If no such constructor exists, control falls through to the base converter
                // instead of returning a descriptor.
                if (ctor != null)
                {
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ctor, new object[] {
					relation.GetParentTable(),
					relation.GetParentColumns(),
					relation.GetChildColumns()
				});
                }
            }
            else if (destinationType == typeof(string))
            {
                return "(ParentRelation)";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
