using System;
using System.ComponentModel;
using DevExpress.LegacyFiltering;

namespace QueryBuilderSupport;

/// <summary>
/// Adapts an IBindingList to the legacy filter editor. It listens to the list only while at least
/// one RowFilterChanged or PropertiesChanged handler is attached.
/// </summary>
internal class BindingListFilteredComponent : IFilteredComponent
{
	private IBindingList list;

	private EventHandler rowFilterChanged;

	private EventHandler propertiesChanged;

	public BindingListFilteredComponent(IBindingList c)
	{
		list = c;
	}

	public IBindingList BindingList
	{
		get
		{
			return list;
		}
	}

	private void OnListChanged(object c, ListChangedEventArgs e)
	{
		switch (e.ListChangedType)
		{
		// A full reset can change which rows match, so it is reported as a row-filter change.
		// Other item-level changes are ignored.
		case ListChangedType.Reset:
			RaiseRowFilterChanged();
			break;
		case ListChangedType.PropertyDescriptorAdded:
		case ListChangedType.PropertyDescriptorDeleted:
		case ListChangedType.PropertyDescriptorChanged:
			RaisePropertiesChanged();
			break;
		}
	}

	private void RaiseRowFilterChanged()
	{
		if (rowFilterChanged != null)
		{
			rowFilterChanged(this, EventArgs.Empty);
		}
	}

	private void RaisePropertiesChanged()
	{
		if (propertiesChanged != null)
		{
			propertiesChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// This subscribes only while both handler lists are still empty, so it runs once before the
	/// first handler of either event is added. The add accessors must call this before combining.
	/// </summary>
	private void AttachList()
	{
		if (BindingList != null && rowFilterChanged == null && propertiesChanged == null)
		{
			BindingList.ListChanged += OnListChanged;
		}
	}

	/// <summary>
	/// This unsubscribes only once both handler lists are empty again, so the remove accessors must
	/// call it after removing.
	/// </summary>
	private void DetachList()
	{
		if (BindingList != null && rowFilterChanged == null && propertiesChanged == null)
		{
			BindingList.ListChanged -= OnListChanged;
		}
	}

	event EventHandler IFilteredComponent.RowFilterChanged
	{
		add
		{
			AttachList();
			rowFilterChanged = (EventHandler)Delegate.Combine(rowFilterChanged, value);
		}
		remove
		{
			rowFilterChanged = (EventHandler)Delegate.Remove(rowFilterChanged, value);
			DetachList();
		}
	}

	event EventHandler IFilteredComponent.PropertiesChanged
	{
		add
		{
			AttachList();
			propertiesChanged = (EventHandler)Delegate.Combine(propertiesChanged, value);
		}
		remove
		{
			propertiesChanged = (EventHandler)Delegate.Remove(propertiesChanged, value);
			DetachList();
		}
	}

	FilterColumnCollection IFilteredComponent.CreateFilterColumnCollection()
	{
		// The column list is rebuilt from the list's current property descriptors on each call.
		return new DataColumnInfoFilterColumnCollection(BindingList);
	}
}
