/*
 * Wraps another property descriptor so that a property holding a PgSqlRecord is exposed as a
 * PgSqlRowView and unwrapped again on assignment. Every other member passes through to the wrapped
 * descriptor.
 */
using System;
namespace Devart.Data.PostgreSql
{
	using System.ComponentModel;

	internal class RowViewPropertyDescriptor : PropertyDescriptor
	{
		internal PropertyDescriptor InnerDescriptor;
		public RowViewPropertyDescriptor(PropertyDescriptor propDesc)
			: base(propDesc.Name, null)
		{
			this.InnerDescriptor = propDesc;
		}

		public override bool CanResetValue(Object component)
		{
			return this.InnerDescriptor.CanResetValue(component);
		}
		public override Object GetValue(Object component)
		{
			// Each call builds a new PgSqlRowView over the record, the component cast to
			// IEditableObject, and this descriptor. Non-record values pass through unchanged.
			Object obj = this.InnerDescriptor.GetValue(component);
			if (obj is PgSqlRecord)
				return new PgSqlRowView((PgSqlRecord)obj, (IEditableObject)component, (PropertyDescriptor)this);
			else
				return obj;
		}
		public override void SetValue(Object component, Object value)
		{
			// A PgSqlRowView is replaced by its Value before being stored.
			PgSqlRowView rowView = value as PgSqlRowView;
			if (rowView != null)
				this.InnerDescriptor.SetValue(component, rowView.Value);
			else
				this.InnerDescriptor.SetValue(component, value);
		}
		public override void ResetValue(Object component)
		{
			this.InnerDescriptor.ResetValue(component);
		}
		public override bool IsReadOnly
		{
			get
			{
				return this.InnerDescriptor.IsReadOnly;
			}
		}
		public override Type PropertyType
		{
			get
			{
				// Reports PgSqlRowView as the type even when the current value is not a record.
				return typeof(PgSqlRowView);
			}
		}
		public override Type ComponentType
		{
			get
			{
				return this.InnerDescriptor.ComponentType;
			}
		}
		public override bool ShouldSerializeValue(Object component)
		{
			return this.InnerDescriptor.ShouldSerializeValue(component);
		}
	}
}
