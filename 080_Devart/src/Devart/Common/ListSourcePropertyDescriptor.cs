/*
 * Adapts a property descriptor so that reading the property returns a bindable list instead of the
 * raw DataView. The wrapped descriptor receives every forwarded member call unchanged. GetValue is
 * the exception: it expects the wrapped value to be a DataView and returns the list that the
 * view's table exposes through IListSource. The owning DbDataTable is only stored and handed back
 * through GetOwner.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
    internal class ListSourcePropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor propertyDescriptor;
        /// <summary>
        /// Table this descriptor was created for; it is only returned by GetOwner and takes no part
        /// in value access.
        /// </summary>
        private DbDataTable owner;

        /// <summary>
        /// Reuses the wrapped property's name and passes null attributes to the base. A null
        /// propertyDescriptor fails here, because its Name is read before anything is stored.
        /// </summary>
        public ListSourcePropertyDescriptor(PropertyDescriptor propertyDescriptor, DbDataTable owner) : base(propertyDescriptor.Name, null)
        {
            this.propertyDescriptor = propertyDescriptor;
            this.owner = owner;
        }

        internal DbDataTable GetOwner()
        {
            return owner;
        }

        public override Type ComponentType
        {
            get
            {
                return propertyDescriptor.ComponentType;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return propertyDescriptor.IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return propertyDescriptor.PropertyType;
            }
        }

        public override bool CanResetValue(object component)
        {
            return propertyDescriptor.CanResetValue(component);
        }

        public override object GetValue(object component)
        {
            // The cast throws InvalidCastException if the wrapped value is not a DataView. A null
            // value throws when Table is read. The list comes from the view's underlying table,
            // not from the view itself.
            DataView value = (DataView)propertyDescriptor.GetValue(component);
            return ((IListSource)value.Table).GetList();
        }

        public override void ResetValue(object component)
        {
            propertyDescriptor.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            propertyDescriptor.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return propertyDescriptor.ShouldSerializeValue(component);
        }

        public override TypeConverter Converter
        {
            get
            {
                return propertyDescriptor.Converter;
            }
        }
    }
}
