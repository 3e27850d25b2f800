/*
 * Exposes one attribute or column as a bindable property, reading and writing through whichever
 * component it is handed. For an ObjectPropertyDescriptor component it delegates to that view's
 * GetPropertyValue and SetPropertyValue. For a DbDataRowView it goes to the underlying DataRow,
 * and the OracleDataTable converts values between database form and list form. A dotted name such
 * as ADDR.CITY reads through the ADDR column, while a write sets CITY inside the object value held
 * in ADDR.
 */
using System;
using System.ComponentModel;
using System.Data;
using Devart.Common;

namespace Devart.Data.Oracle
{
	internal class FallbackPropertyDescriptor : PropertyDescriptor
	{
		private Type valueType;

		private string columnName;

		public FallbackPropertyDescriptor(Type type, string propertyName)
			: base(propertyName, null)
		{
			columnName = propertyName;
			valueType = type;
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override object GetValue(object component)
		{
			if (component is ObjectPropertyDescriptor)
			{
				return ((ObjectPropertyDescriptor)component).GetPropertyValue(this);
			}
			DbDataRowView rowView = component as DbDataRowView;
			if (rowView != null)
			{
				DataRow dataRow = rowView.GetRow();
				if (dataRow == null)
				{
					return null;
				}
				// On a dotted name only the part before the first dot indexes the row; the
				// conversion call also receives this descriptor along with valueType.
				int num = columnName.IndexOf('.');
				object value;
				if (num >= 0)
				{
					value = dataRow[columnName.Substring(0, num)];
				}
				else
				{
					value = dataRow[columnName];
				}
				value = ((OracleDataTable)dataRow.Table).GetColumnValueForListFromDb(value, valueType, rowView, this);
				return value;
			}
			return null;
		}

		public override void SetValue(object component, object value)
		{
			if (component is ObjectPropertyDescriptor)
			{
				((ObjectPropertyDescriptor)component).SetPropertyValue(this, value);
				return;
			}
			DbDataRowView rowView = component as DbDataRowView;
			if (rowView != null)
			{
				DataRow dataRow = rowView.GetRow();
				if (dataRow == null)
				{
					return;
				}
				int num = columnName.IndexOf('.');
				if (num >= 0)
				{
					string text = columnName.Substring(0, num);
					string propertyName = columnName.Substring(num + 1);
					object obj = dataRow[text];
					// The column value is converted to its object form, and when it is a
					// LoaderStringValue only the attribute named after the dot is set on it; for
					// any other value nothing is set.
					LoaderStringValue objectValue = ((OracleDataTable)rowView.GetRow().Table).GetColumnValueForDbFromListType(rowView, obj, this) as LoaderStringValue;
					if (objectValue != null)
					{
						objectValue.SetValue(propertyName, value);
					}
				}
				else
				{
					// A plain name writes the whole column through the row view, passing this
					// descriptor along.
					rowView.SetColumnValue(dataRow.Table.Columns[columnName], value, this);
				}
			}
		}

		public override void ResetValue(object component)
		{
		}

		public override bool IsReadOnly => false;

		public override Type PropertyType => valueType;

		public override Type ComponentType => typeof(LoaderStringValue);

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
