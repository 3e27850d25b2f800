/*
 * Wraps another property descriptor so that collection and object values come back as bindable
 * views instead of raw values. GetValue reads through the inner descriptor and wraps an
 * OracleNestedTable, OracleArray or LoaderStringValue in the matching view, carrying the schema
 * and using the component and this descriptor as its owner. SetValue unwraps such a view to its
 * rows or current value before writing through. The reset, read-only, component-type and
 * serialization members forward to the inner descriptor, while PropertyType reports
 * ObjectPropertyDescriptor.
 */
using System;
using System.ComponentModel;

namespace Devart.Data.Oracle
{
	internal class NestedPropertyDescriptor : PropertyDescriptor
	{
		internal PropertyDescriptor InnerDescriptor;

		internal OracleTypeInfo Schema;

		public NestedPropertyDescriptor(PropertyDescriptor inner, OracleTypeInfo schema)
			: base(inner.Name, null)
		{
			InnerDescriptor = inner;
			Schema = schema;
		}

		public override bool CanResetValue(object component)
		{
			return InnerDescriptor.CanResetValue(component);
		}

		public override object GetValue(object component)
		{
			object value = InnerDescriptor.GetValue(component);
			if (value is OracleNestedTable)
			{
				// The component is cast to IEditableObject, so these three branches throw
				// InvalidCastException for a component that does not implement it.
				return new NestedTablePropertyDescriptor((OracleNestedTable)value, Schema, (IEditableObject)component, this);
			}
			if (value is OracleArray)
			{
				return new ArrayPropertyDescriptor((OracleArray)value, Schema, (IEditableObject)component, this);
			}
			if (value is LoaderStringValue)
			{
				return new ObjectPropertyDescriptor((LoaderStringValue)value, Schema, (IEditableObject)component, this);
			}
			// A database null becomes a plain null for binding consumers; every other value passes
			// through unchanged.
			if (value == DBNull.Value)
			{
				return null;
			}
			return value;
		}

		public override void SetValue(object component, object value)
		{
			if (value is NestedTablePropertyDescriptor)
			{
				InnerDescriptor.SetValue(component, ((NestedTablePropertyDescriptor)value).GetRows());
			}
			else if (value is ArrayPropertyDescriptor)
			{
				InnerDescriptor.SetValue(component, ((ArrayPropertyDescriptor)value).GetRows());
			}
			else if (value is ObjectPropertyDescriptor)
			{
				InnerDescriptor.SetValue(component, ((ObjectPropertyDescriptor)value).GetCurrentValue());
			}
			else
			{
				InnerDescriptor.SetValue(component, value);
			}
		}

		public override void ResetValue(object component)
		{
			InnerDescriptor.ResetValue(component);
		}

		public override bool IsReadOnly => InnerDescriptor.IsReadOnly;

		public override Type PropertyType => typeof(ObjectPropertyDescriptor);

		public override Type ComponentType => InnerDescriptor.ComponentType;

		public override bool ShouldSerializeValue(object component)
		{
			return InnerDescriptor.ShouldSerializeValue(component);
		}
	}
}
