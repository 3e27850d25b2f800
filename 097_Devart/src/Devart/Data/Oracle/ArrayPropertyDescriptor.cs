/*
 * Exposes an OracleArray as a bindable list whose rows are ObjectPropertyDescriptor wrappers, one
 * per element, built on demand and reused while the element value still matches. A single pending
 * row created by AddNew sits just past the last element and is counted by Count until
 * CommitNewItem appends its value or RemoveEditElement cancels it. Before changing the array,
 * RemoveAt and CommitNewItem push edits to the owner through UpdateSource and then reload the
 * array through ResolveRowValue, so the held reference follows the owner's current value. The
 * owner is either an ObjectPropertyDescriptor or a DbDataRowView, and property names the array
 * within it.
 */
using Devart.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;

namespace Devart.Data.Oracle
{
#region Class ArrayPropertyDescriptor

	internal class ArrayPropertyDescriptor : IList, ICollection, ITypedList, IBindingList, INullable
	{
		/// <summary>
		/// The wrapped array; null counts as empty in Count and IsNull, and ResolveRowValue may
		/// replace it.
		/// </summary>
		private OracleArray values;
		private OracleTypeInfo typeInfo;
		private ListChangedEventHandler listChanged;
		/// <summary>
		/// Uncommitted row from AddNew; while set it occupies index values.Count.
		/// </summary>
		private ObjectPropertyDescriptor pendingItem;
		private IEditableObject owner;
		private PropertyDescriptor property;
		/// <summary>
		/// Wrappers by position, created lazily and padded with nulls by GetCachedItem.
		/// </summary>
		private ArrayList itemCache;

		[SpecialName]
		public bool IsNull
		{
			get
			{
				return values == null || values.IsNull;
			}
		}

		[SpecialName]
		private void add_ListChanged(ListChangedEventHandler value)
		{
			// Lock-free subscribe: CompareExchange installs the combined delegate only if
			// listChanged is unchanged since it was read, otherwise the loop retries with the
			// newer value.
			ListChangedEventHandler a, b;
			
			b = listChanged;
			do {
				a = b;
				ListChangedEventHandler handler1 = (ListChangedEventHandler)Delegate.Combine(a, value);
				b = (ListChangedEventHandler)System.Threading.Interlocked.CompareExchange(ref listChanged, handler1, a);
			} while (b != a);
		}

		[SpecialName]
		private void remove_ListChanged(ListChangedEventHandler value)
		{
			ListChangedEventHandler a, b;
			
			b = listChanged;
			do {
				a = b;
				ListChangedEventHandler handler1 = (ListChangedEventHandler)Delegate.Remove(a, value);
				b = (ListChangedEventHandler)System.Threading.Interlocked.CompareExchange(ref listChanged, handler1, a);
			} while (b != a);
		}

		public ArrayPropertyDescriptor(OracleArray values, OracleTypeInfo typeInfo, IEditableObject owner, PropertyDescriptor property)
		{
			this.values = values;
			this.typeInfo = typeInfo;
			this.owner = owner;
			this.property = property;
		}

		void ICollection.CopyTo(Array array, int index)
		{
			// Builds fresh, uncached wrappers; with 3 elements plus a pending row, elements go to
			// index..index+2 and the pending row to index+3.
			int i = 0;
			OracleTypeInfo type_item = typeInfo.dde.GetObjectType();
			for(; values != null && i < values.Count; i++)
			{
				ObjectPropertyDescriptor tmp = new ObjectPropertyDescriptor(values[i], type_item, false, this);
				tmp.Position = i;
				array.SetValue(tmp, index + i);
			}

			if(pendingItem != null)
				array.SetValue(pendingItem, index + i);
		}

		int ICollection.Count
		{
			[SpecialName]
			get
			{
				// A null array reports 0 even if a pending row exists.
				if (values == null)
					return 0;
				int count = values.Count;
				if(pendingItem != null)
					count++;
				return count;
			}
		}

		bool ICollection.IsSynchronized
		{
			[SpecialName]
			get
			{
				return values.IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			[SpecialName]
			get
			{
				return values.SyncRoot;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Enumerates a snapshot, so later list changes do not affect an enumeration in
			// progress.
			ObjectPropertyDescriptor[] list = new ObjectPropertyDescriptor[((ICollection)this).Count];
			((ICollection)this).CopyTo(list, 0);
			return list.GetEnumerator();
		}

		bool IList.IsFixedSize
		{
			[SpecialName]
			get
			{
				return values.IsFixedSize;
			}
		}

		bool IList.IsReadOnly
		{
			[SpecialName]
			get
			{
				return values.IsReadOnly;
			}
		}

		object IList.this[int index]
		{
			[SpecialName]
			get
			{
				if (values == null)
					return null;
				// The pending row is served at index values.Count; indexes past the array
				// otherwise wrap a null value.
				if(index == values.Count && pendingItem != null)
					return pendingItem;

				object srcobj;
				if(index >= values.Count)
					srcobj = null;
				else
					srcobj = values[index];

				ObjectPropertyDescriptor tmp = GetCachedItem(index);
				// Reuses the cached wrapper only if both values are null or they are Equal;
				// GetCachedItem has already padded the cache, so the store at itemCache[index] is
				// in range.
				if (tmp == null || (srcobj == null) != (tmp.Value == null) || (srcobj != null && !srcobj.Equals(tmp.Value)))
				{
					this.itemCache[index] = tmp = new ObjectPropertyDescriptor(srcobj, typeInfo.dde.GetObjectType(), false, this);
                    tmp.Position = index;
				}

				return tmp;
			}

			[SpecialName]
			set
			{
				// Assigning at the pending index replaces the pending row; otherwise the wrapper's
				// current value is written into the array.
				if(index == GetRows().Count && pendingItem != null)
					pendingItem = (ObjectPropertyDescriptor)value;
				else
					GetRows()[index] = ((ObjectPropertyDescriptor)value).GetCurrentValue();
			}
		}

		int IList.Add(object value)
		{
			// Only null is accepted, which starts a pending row; its index is Count - 1.
			if(value == null)
			{
				((IBindingList)this).AddNew();
				return ((ICollection)this).Count - 1;
			}
			else
				throw new InvalidOperationException();
		}

		void IList.Clear()
		{
			throw new InvalidOperationException();
		}

		bool IList.Contains(object value)
		{
			throw new InvalidOperationException();
		}

		int IList.IndexOf(object value)
		{
			throw new InvalidOperationException();
		}

		void IList.Insert(int index, object value)
		{
			throw new InvalidOperationException();
		}

		void IList.Remove(object value)
		{
			// Only wrappers whose parent list is this one can be removed; a pending row is
			// cancelled, any other is located by its current value in the array.
			if(value is ObjectPropertyDescriptor && (object)((ObjectPropertyDescriptor)value).GetParentList() == (object)this)
			{
				if(this.pendingItem != null && this.pendingItem == value)
				{
					RemoveEditElement();
					return;
				}

				int index = values.IndexOf(((ObjectPropertyDescriptor)value).GetCurrentValue());
				if(index >= 0)
				{
					((IList)this).RemoveAt(index);
					return;
				}
			}

			throw new InvalidOperationException();
		}

		void IList.RemoveAt(int index)
		{
			// Removing the pending row cancels its edit and raises no ListChanged event.
			if(pendingItem != null && index == values.Count)
			{
				RemoveEditElement();
				return;
			}

			this.UpdateSource();
			this.ResolveRowValue(DataRowVersion.Default);
			values.RemoveAt(index);
			// Drops the cached wrapper so later cached wrappers shift down with their elements.
			if(index < GetItemCache().Count)
				GetItemCache().RemoveAt(index);
			this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		bool IBindingList.AllowEdit
		{
			[SpecialName]
			get
			{
				return true;
			}
		}

		virtual protected bool CanAddNew()
		{
			// The pending row counts toward the limit: with Length 3 and 2 elements a new row is
			// allowed, but once it is pending 3 < 3 fails.
			return ((ICollection)this).Count < this.typeInfo.Length;
		}

		bool IBindingList.AllowNew
		{
			[SpecialName]
			get
			{
				return CanAddNew();
			}
		}

		bool IBindingList.AllowRemove
		{
			[SpecialName]
			get
			{
				return true;
			}
		}

		bool IBindingList.IsSorted
		{
			[SpecialName]
			get
			{
				return false;
			}
		}

		ListSortDirection IBindingList.SortDirection
		{
			[SpecialName]
			get
			{
				return ListSortDirection.Ascending;
			}
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			[SpecialName]
			get
			{
				return null;
			}
		}

		bool IBindingList.SupportsChangeNotification
		{
			[SpecialName]
			get
			{
				return true;
			}
		}

		bool IBindingList.SupportsSearching
		{
			[SpecialName]
			get
			{
				return false;
			}
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		object IBindingList.AddNew()
		{
			// Only one pending row exists at a time; starting another cancels the first.
			if(pendingItem != null)
				RemoveEditElement();
            ObjectAttribute itemType = typeInfo.dde;
            object value = null;
            // Object element types get an empty value of the object type to edit; other types
            // start from null.
            if (itemType.GetDbType() == Devart.Data.Oracle.OracleDbType.Object && itemType.GetObjectType() != null)
                value = new LoaderStringValue(itemType.GetObjectType());
			pendingItem = new ObjectPropertyDescriptor(value, itemType.GetObjectType(), true, this);
			pendingItem.Position = ((ICollection)this).Count - 1;
			this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, ((ICollection)this).Count - 1));
			return pendingItem;
		}

		void IBindingList.ApplySort(PropertyDescriptor prop, ListSortDirection direction)
		{
		}

		int IBindingList.Find(PropertyDescriptor prop, object key)
		{
			return -1;
		}

		void IBindingList.RemoveSort()
		{
		}

		bool IBindingList.SupportsSorting
		{
			[SpecialName]
			get
			{
				return false;
			}
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
		}

		event ListChangedEventHandler IBindingList.ListChanged
		{
			[SpecialName]
			add
			{
				add_ListChanged(value);
			}

			[SpecialName]
			remove
			{
				remove_ListChanged(value);
			}
		}

		protected void OnListChanged(ListChangedEventArgs e)
		{
			try
			{
				// Exceptions thrown by handlers are swallowed so a failing subscriber cannot break
				// the list operation.
				if (listChanged != null)
					listChanged(this, e);
			}
			catch
			{}
		}

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptorCollection pr = new PropertyDescriptorCollection(null);
			FillItemProperties(pr, typeInfo, listAccessors, 0);
			return pr;
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			// Without accessors the name comes from the type info; otherwise it is the last
			// accessor's name.
			if(listAccessors == null || listAccessors.Length == 0)
				return typeInfo.GetName();
			else
				return listAccessors[listAccessors.Length - 1].Name;
		}

		internal static void FillItemProperties(PropertyDescriptorCollection dest, OracleTypeInfo typeInfo, PropertyDescriptor[] listAccessors, int listAccessorsIndex)
		{
			// Object elements expose the object type's attributes as columns.
			if(typeInfo.dde.GetDbType() == OracleDbType.Object)
			{
				ObjectPropertyDescriptor.AddItemProperties(dest, typeInfo.dde.GetObjectType(), listAccessors, listAccessorsIndex);
			}
			else//Array or Table
			{
				dest.Clear();
				// Only at the last accessor level is a single column added: a nested descriptor
				// for Array or Table elements, a plain one for scalars.
				if(listAccessors == null || listAccessors.Length == 0 || listAccessorsIndex >= listAccessors.Length)
				{
					OracleDbType type = typeInfo.dde.GetDbType();
					if(type == OracleDbType.Array || type == OracleDbType.Table)
						dest.Add(new NestedPropertyDescriptor(new FallbackPropertyDescriptor(OracleIdentifierUtils.GetObjectClrType(typeInfo.dde.GetDbType()), typeInfo.dde.GetTypeName()), typeInfo.dde.GetObjectType()));
					else
						dest.Add(new FallbackPropertyDescriptor(OracleIdentifierUtils.GetClrType(typeInfo.dde.GetDbType(), false), typeInfo.dde.GetTypeName()));
				}
			}
		}

		public void CommitNewItem()
		{
			// Only a nested pending row is appended; the pending slot is cleared either way.
			if(pendingItem != null && pendingItem.GetIsNested())
			{
				this.UpdateSource();
				this.ResolveRowValue(DataRowVersion.Default);
                values.Add(pendingItem.GetCurrentValue());
                // Pads the cache to values.Count entries so the committed wrapper can be stored at
                // its new index and reused by later reads.
                this.GetCachedItem(values.Count - 1);
                this.itemCache[values.Count - 1] = this.pendingItem;
			}
			pendingItem = null;
		}

		private void RemoveEditElement()
		{
			((System.ComponentModel.IEditableObject)pendingItem).CancelEdit();
			pendingItem = null;
		}
	
		[SpecialName]
		public ObjectPropertyDescriptor GetPendingItem()
		{
			return pendingItem;
		}
	
		[SpecialName]
		public void ClearPendingItem(ObjectPropertyDescriptor item)
		{
			pendingItem = null;
		}

		[SpecialName]
		public OracleArray GetRows()
		{
			return values;
		}

		internal object ResolveRowValue(DataRowVersion version)
		{
			// For an object owner the array is read at the given version, taken from the attribute
			// named by property when the value is a LoaderStringValue; a value that is not an
			// OracleArray leaves values null.
			ObjectPropertyDescriptor oraItem = owner as ObjectPropertyDescriptor;
			if (oraItem != null)
			{
				object value = oraItem.GetValueForVersion(version);
				LoaderStringValue UdtItemInfo = value as LoaderStringValue;
				if (UdtItemInfo != null)
				{
					values = UdtItemInfo.GetAttributeValue(property.Name) as OracleArray;
				}
				else
				{
					values = value as OracleArray;
				}
				return values;
			}
			DbDataRowView oraRow = owner as DbDataRowView;
			if (oraRow != null)
			{
				// For a row view the column named by property is read at the given version and
				// cast to OracleArray.
				return (values = (OracleArray)(oraRow.GetRow()[property.Name, version]));
			}
			// Other owners leave values unchanged.
			return null;
		}

		internal void UpdateSource()
		{
			// An object owner commits its edits; a row view's table receives the current array to
			// store in the column.
			ObjectPropertyDescriptor oraItem = owner as ObjectPropertyDescriptor;
			if (oraItem != null)
				oraItem.CommitToSource();
			DbDataRowView oraRow = owner as DbDataRowView;
			if (oraRow != null)
				((OracleDataTable)oraRow.GetRow().Table).GetColumnValueForDbFromListType(oraRow, values, property);
		}

		internal void EndSourceEdit()
		{
			ObjectPropertyDescriptor oraItem = owner as ObjectPropertyDescriptor;
			if (oraItem != null)
				oraItem.EndSourceEdit();
			DbDataRowView oraRow = owner as DbDataRowView;
			if (oraRow != null)
				((System.ComponentModel.IEditableObject)oraRow).EndEdit();
		}
		
		[SpecialName]
		private ArrayList GetItemCache()
		{
			if(itemCache == null)
				itemCache = new ArrayList();
			return itemCache;
		}

		[SpecialName]
		private ObjectPropertyDescriptor GetCachedItem(int index)
		{
			// Grows the cache with nulls up to index: with 2 entries and index 4, three nulls are
			// added, giving 5, and null is returned.
			if(index >= GetItemCache().Count)
			{
				do
				{
					itemCache.Add(null);
				} while(index >= itemCache.Count);
				return null;
			}
			else
				return (ObjectPropertyDescriptor)itemCache[index];
		}
	}

#endregion
}
