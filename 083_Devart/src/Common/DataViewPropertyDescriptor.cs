/*
 * Wraps another property descriptor so that a property holding a DataView is exposed as the list
 * of its underlying table. Every other member forwards to the wrapped descriptor unchanged, and
 * the owning table is kept for callers that ask for it.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
	internal class DataViewPropertyDescriptor : PropertyDescriptor
	{
		private PropertyDescriptor _inner;
		private DbDataTableBase _owner;

		public DataViewPropertyDescriptor(PropertyDescriptor inner, DbDataTableBase owner) : base(inner.Name, null)
		{
			_inner = inner;
			_owner = owner;
		}

		public override Type ComponentType
		{
			get { return _inner.ComponentType; }
		}

		public override bool IsReadOnly
		{
			get { return _inner.IsReadOnly; }
		}

		public override Type PropertyType
		{
			get { return _inner.PropertyType; }
		}

		public override bool CanResetValue(object component)
		{
			return _inner.CanResetValue(component);
		}

		public override object GetValue(object component)
		{
			// The wrapped value must be a DataView or the cast throws. DataTable's
			// IListSource.GetList returns the table's default view, so a separately filtered or
			// sorted view is replaced by that default one.
			return ((IListSource)((DataView)_inner.GetValue(component)).Table).GetList();
		}

		public override void ResetValue(object component)
		{
			_inner.ResetValue(component);
		}

		public override void SetValue(object component, object value)
		{
			_inner.SetValue(component, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return _inner.ShouldSerializeValue(component);
		}

		public override TypeConverter Converter
		{
			get { return _inner.Converter; }
		}

		internal DbDataTableBase GetOwner()
		{
			return _owner;
		}
	}
}
