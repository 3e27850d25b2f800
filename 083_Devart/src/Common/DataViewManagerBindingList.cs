/*
 * Wraps a DataViewManager so it can be bound as a list. The IList, ICollection and IBindingList
 * members, and GetListName, forward to the same member on the wrapped manager. ListChanged
 * subscribers are stored locally and are called only through OnListChanged, which also drops the
 * cached property descriptors. GetItemProperties builds and caches the top-level descriptors,
 * wrapping the descriptor of each DbDataTableBase table in a DataViewPropertyDescriptor. For a
 * non-empty accessor path it hands the remaining accessors to the table the data set resolves.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
	internal class DataViewManagerBindingList : IList, IBindingList, ITypedList
	{
		/// <summary>
		/// The wrapped manager. Every forwarding member and GetItemProperties read it on each call,
		/// so it must be set before the list is used.
		/// </summary>
		internal DataViewManager ViewManager;
		/// <summary>
		/// Subscribers are kept here rather than on the view manager, so they hear only what is
		/// passed to OnListChanged.
		/// </summary>
		private ListChangedEventHandler listChanged;
		/// <summary>
		/// Lazily built top-level descriptors. GetItemProperties fills this and OnListChanged
		/// clears it.
		/// </summary>
		private PropertyDescriptorCollection itemProperties;

		public DataViewManagerBindingList(DataViewManager viewManager)
		{
			ViewManager = viewManager;
		}

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)ViewManager).GetEnumerator();
        void ICollection.CopyTo(Array array, int index) => ((ICollection)ViewManager).CopyTo(array, index);
        int ICollection.Count { get => ((ICollection)ViewManager).Count; }
        bool ICollection.IsSynchronized { get => ((ICollection)ViewManager).IsSynchronized; }
        object ICollection.SyncRoot { get => ((ICollection)ViewManager).SyncRoot; }
        int IList.Add(object value) => ((IList)ViewManager).Add(value);
        void IList.Clear() => ((IList)ViewManager).Clear();
        bool IList.Contains(object value) => ((IList)ViewManager).Contains(value);
        int IList.IndexOf(object value) => ((IList)ViewManager).IndexOf(value);
        void IList.Insert(int index, object value) => ((IList)ViewManager).Insert(index, value);
        void IList.Remove(object value) => ((IList)ViewManager).Remove(value);
        void IList.RemoveAt(int index) => ((IList)ViewManager).RemoveAt(index);
        bool IList.IsFixedSize { get => ((IList)ViewManager).IsFixedSize; }
        bool IList.IsReadOnly { get => ((IList)ViewManager).IsReadOnly; }
        object IList.this[int index] { get => ((IList)ViewManager)[index]; set => ((IList)ViewManager)[index] = value; }
        bool IBindingList.AllowEdit { get => ((IBindingList)ViewManager).AllowEdit; }
        bool IBindingList.AllowNew { get => ((IBindingList)ViewManager).AllowNew; }
        bool IBindingList.AllowRemove { get => ((IBindingList)ViewManager).AllowRemove; }
        bool IBindingList.IsSorted { get => ((IBindingList)ViewManager).IsSorted; }
        ListSortDirection IBindingList.SortDirection { get => ((IBindingList)ViewManager).SortDirection; }
        PropertyDescriptor IBindingList.SortProperty { get => ((IBindingList)ViewManager).SortProperty; }
        bool IBindingList.SupportsChangeNotification { get => ((IBindingList)ViewManager).SupportsChangeNotification; }
        bool IBindingList.SupportsSearching { get => ((IBindingList)ViewManager).SupportsSearching; }
        bool IBindingList.SupportsSorting { get => ((IBindingList)ViewManager).SupportsSorting; }
        void IBindingList.AddIndex(PropertyDescriptor property) => ((IBindingList)ViewManager).AddIndex(property);
        object IBindingList.AddNew() => ((IBindingList)ViewManager).AddNew();
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => ((IBindingList)ViewManager).ApplySort(property, direction);
        int IBindingList.Find(PropertyDescriptor property, object key) => ((IBindingList)ViewManager).Find(property, key);
        void IBindingList.RemoveIndex(PropertyDescriptor property) => ((IBindingList)ViewManager).RemoveIndex(property);
        void IBindingList.RemoveSort() => ((IBindingList)ViewManager).RemoveSort();
        /// <summary>
        /// Adding or removing a handler only changes the local delegate. Nothing is subscribed on
        /// the view manager itself.
        /// </summary>
        event ListChangedEventHandler IBindingList.ListChanged {
            add {
                listChanged += value;
            }

            remove {
                listChanged -= value;
            }
        }

        /// <summary>
        /// Clears the descriptor cache before checking for subscribers, so the next
        /// GetItemProperties rebuilds it even when nobody listens. Any exception a subscriber
        /// throws is caught and dropped here, so it never reaches the code that reported the
        /// change.
        /// </summary>
        internal void OnListChanged(object sender, ListChangedEventArgs e)
		{
			itemProperties = null;
			if (listChanged == null)
				return;

			try
			{
				listChanged(sender, e);
			}
			catch
			{
			}
		}

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptorCollection descriptors;
			int n;
			// A null or empty accessor array asks for the properties of the top-level list, which
			// are cached.
			if (listAccessors == null || listAccessors.Length == 0)
			{
				if (itemProperties == null)
				{
					descriptors = ((ITypedList)ViewManager).GetItemProperties(listAccessors);

					// Passing null creates an empty, writable collection that the loop below
					// fills.
					itemProperties = new PropertyDescriptorCollection(null);
					var count = descriptors.Count;
					for (n = 0; n < count; n++)
					{
						// Descriptor n is paired with Tables[n] by position. This relies on the
						// manager returning one descriptor per table, in table order.
						if (ViewManager.DataSet.Tables[n] is DbDataTableBase)
						{
							PropertyDescriptor pd;
							pd = new DataViewPropertyDescriptor(descriptors[n], (DbDataTableBase)ViewManager.DataSet.Tables[n]);
							itemProperties.Add(pd);
						}
						else
							itemProperties.Add(descriptors[n]);
					}
				}
				return itemProperties;
			}

			// These descriptors are computed up front because they are the answer whenever no
			// table is resolved below.
			descriptors = ((ITypedList)ViewManager).GetItemProperties(listAccessors);
			int lastMatchedIndex;
			// The returned table and lastMatchedIndex decide which accessors are passed on and
			// where to. A null table falls back to the manager's descriptors.
			var table = ((DbDataSetBase)ViewManager.DataSet).a((DbDataTableBase)null, listAccessors, 0, out lastMatchedIndex);
			if (table != null)
			{
				PropertyDescriptor[] rest;
				// Copies the accessors after lastMatchedIndex. For example, with 4 accessors and
				// lastMatchedIndex 1, rest gets length 2 and holds accessors 2 and 3. When the
				// last accessor was matched, rest is null instead.
				if (lastMatchedIndex < listAccessors.Length - 1)
				{
					rest = new PropertyDescriptor[listAccessors.Length - 1 - lastMatchedIndex];
					for(int i = lastMatchedIndex + 1; i < listAccessors.Length; i++)
						rest[i - lastMatchedIndex - 1] = listAccessors[i];
				}
				else
					rest = null;
				return table.b(rest);
			}
			else
				return descriptors;
		}

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors) => ((ITypedList)ViewManager).GetListName(listAccessors);
    }
}
