/*
 * Wraps a DataViewManager so it can serve as a bindable list, with most collection, list and
 * binding members forwarding to the same member of the manager through an explicit interface cast.
 * ListChanged keeps its own handler list, which is raised only through OnListChanged.
 * GetItemProperties caches the top-level descriptors, wrapping those for DbDataTable tables, and
 * hands deeper accessor paths to a resolved child table. OnListChanged also drops that cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
	internal class DataViewManagerBindingList : IBindingList, IList, ICollection, IEnumerable, ITypedList
	{
		/// <summary>
		/// Every forwarding member reads this field at call time, but cached descriptors stay until
		/// OnListChanged clears them.
		/// </summary>
		internal DataViewManager viewManager;

		public
		DataViewManagerBindingList(DataViewManager manager)
		{
			viewManager = manager;
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)viewManager).GetEnumerator();
		}

		#endregion

		#region ICollection Members

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)viewManager).CopyTo(array, index);
		}

		int ICollection.Count
		{
			get
			{
				return ((ICollection)viewManager).Count;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return ((ICollection)viewManager).IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return ((ICollection)viewManager).SyncRoot;
			}
		}
		#endregion

		#region IList Members

		int IList.Add(object value)
		{
			return ((IList)viewManager).Add(value);
		}

		void IList.Clear()
		{
			((IList)viewManager).Clear();
		}

		bool IList.Contains(object value)
		{
			return ((IList)viewManager).Contains(value);
		}

		int IList.IndexOf(object value)
		{
			return ((IList)viewManager).IndexOf(value);
		}

		void IList.Insert(int index, object value)
		{
			((IList)viewManager).Insert(index, value);
		}

		void IList.Remove(object value)
		{
			((IList)viewManager).Remove(value);
		}

		void IList.RemoveAt(int index)
		{
			((IList)viewManager).RemoveAt(index);
		}

		bool IList.IsFixedSize
		{
			get
			{
				return ((IList)viewManager).IsFixedSize;
			}
		}

		bool IList.IsReadOnly
		{
			get
			{
				return ((IList)viewManager).IsReadOnly;
			}
		}

		object IList.this[int index]
		{
			get
			{
				return ((IList)viewManager)[index];
			}
			set
			{
				((IList)viewManager)[index] = value;
			}
		}

		#endregion

		#region IBindingList Members

		bool IBindingList.AllowEdit
		{
			get { return ((IBindingList)viewManager).AllowEdit; }
		}

		bool IBindingList.AllowNew
		{
			get { return ((IBindingList)viewManager).AllowNew; }
		}

		bool IBindingList.AllowRemove
		{
			get { return ((IBindingList)viewManager).AllowRemove; }
		}

		bool IBindingList.IsSorted
		{
			get { return ((IBindingList)viewManager).IsSorted; }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return ((IBindingList)viewManager).SortDirection; }
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { return ((IBindingList)viewManager).SortProperty; }
		}

		bool IBindingList.SupportsChangeNotification
		{
			get { return ((IBindingList)viewManager).SupportsChangeNotification; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return ((IBindingList)viewManager).SupportsSearching; }
		}

		bool IBindingList.SupportsSorting
		{
			get { return ((IBindingList)viewManager).SupportsSorting; }
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			((IBindingList)viewManager).AddIndex(property);
		}

		object IBindingList.AddNew()
		{
			return ((IBindingList)viewManager).AddNew();
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			((IBindingList)viewManager).ApplySort(property, direction);
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return ((IBindingList)viewManager).Find(property, key);
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			((IBindingList)viewManager).RemoveIndex(property);
		}

		void IBindingList.RemoveSort()
		{
			((IBindingList)viewManager).RemoveSort();
		}

		/// <summary>
		/// Handlers are stored here rather than passed to the manager, so subscribers hear only
		/// what OnListChanged raises.
		/// </summary>
		private ListChangedEventHandler listChanged;

		event ListChangedEventHandler IBindingList.ListChanged
		{
			add
			{
				listChanged = (ListChangedEventHandler)
					MulticastDelegate.Combine(listChanged, value);
			}
			remove
			{
				listChanged = (ListChangedEventHandler)
					MulticastDelegate.Remove(listChanged, value);
			}
		}

		/// <summary>
		/// The cache is cleared first so the next GetItemProperties call rebuilds it. A handler
		/// exception is swallowed, and since a multicast delegate stops at the first throw, later
		/// handlers miss that change.
		/// </summary>
		internal void OnListChanged(Object sender, ListChangedEventArgs e)
		{
			itemProperties = null;
			if (listChanged != null)
			{
				try
				{
					listChanged(sender, e);
				}
				catch { }
			}
		}
		#endregion

		#region ITypedList Members

		/// <summary>
		/// Null until first built, and reset to null by OnListChanged.
		/// </summary>
		private PropertyDescriptorCollection itemProperties;

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// A null or empty accessor array asks for the top-level properties, which are served
			// from the cache.
			if (listAccessors == null || listAccessors.Length == 0)
			{
				if (itemProperties == null)
				{
					PropertyDescriptorCollection baseProperties;

					baseProperties = ((ITypedList)viewManager).GetItemProperties(listAccessors);

					itemProperties = new PropertyDescriptorCollection(null);

					// The i-th descriptor is paired with the i-th DataSet table, so wrapping
					// depends on the manager listing properties in table order. Non-DbDataTable
					// tables keep their original descriptor.
					for (int i = 0; i < baseProperties.Count; i++)
					{
						DbDataTable table = viewManager.DataSet.Tables[i] as DbDataTable;
						if (table == null)
							itemProperties.Add(baseProperties[i]);
						else
						{
							itemProperties.Add(new ListSourcePropertyDescriptor(baseProperties[i], table));
						}
					}
				}

				return itemProperties;
			}
			PropertyDescriptorCollection result;
			// This value is returned only when the DbDataSet lookup below yields no table.
			result = ((ITypedList)viewManager).GetItemProperties(listAccessors);
			int consumed;
			DbDataTable childTable;
			// The direct cast requires the manager's DataSet to be a DbDataSet. A non-null table
			// from a, together with consumed, decides which accessors remain for that table.
			if ((childTable = ((DbDataSet)viewManager.DataSet).a(null, listAccessors, 0, out consumed)) != null)
			{
				// With four accessors and consumed 1, the array gets 4 - 1 - 1 = 2 slots, filled
				// from indexes 2 and 3. When consumed is the last index, null is passed instead.
				if (consumed < listAccessors.Length - 1)
				{
					PropertyDescriptor[] array = new PropertyDescriptor[listAccessors.Length - 1 - consumed];
					for (int i = consumed + 1; i < listAccessors.Length; i++)
					{
						array[i - consumed - 1] = listAccessors[i];
					}

					return childTable.b(array);
				}

				PropertyDescriptor[] remaining = null;

				return childTable.b(remaining);
			}

			return result;
		}

		/// <summary>
		/// Names come from the manager alone, without the child-table handling used for properties.
		/// </summary>
		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			return ((ITypedList)viewManager).GetListName(listAccessors);
		}

		#endregion
	}
}
