/*
 * Presents a single Oracle value as a one-item bindable list whose item is a view of the same
 * value, with typed item properties built from the object type's attributes when the value is a
 * LoaderStringValue. Edits go through IEditableObject: after BeginEdit, the first SetPropertyValue
 * copies Value into editValue, EndEdit applies that copy back and CancelEdit discards it. Each
 * view is linked either to a parent list (an array view or another object view) or to an owner and
 * owning property (an object view or a DbDataRowView). CommitToSource, EndSourceEdit and
 * GetValueForVersion walk that chain up to the data row.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Data.SqlTypes;
using Devart.Common;

namespace Devart.Data.Oracle
{
	internal class ObjectPropertyDescriptor : IBindingList, IList, ICollection, IEnumerable, ITypedList, IEditableObject, INullable
	{
		/// <summary>
		/// The committed value; while an edit is open, reads go to editValue instead (see
		/// GetCurrentValue).
		/// </summary>
		internal object Value;

		private OracleTypeInfo typeInfo;

		/// <summary>
		/// Working copy during an edit; CancelEdit and EndEdit reset it to null.
		/// </summary>
		private object editValue;

		/// <summary>
		/// The two constructors set either parentList or owner, never both; the chain-walking
		/// methods check parentList first.
		/// </summary>
		private IList parentList;

		private IEditableObject owner;

		/// <summary>
		/// True for an item being added to an array view; EndEdit then commits it through the
		/// array's pending item instead of applying an edit.
		/// </summary>
		private bool isNew;

		private bool isEdited;

		private event ListChangedEventHandler listChanged;

		private PropertyDescriptor ownerProperty;

		private ObjectPropertyDescriptor itemView;

		/// <summary>
		/// Set by BeginEdit so that the first SetPropertyValue copies Value before changing
		/// anything, leaving Value untouched until EndEdit.
		/// </summary>
		private bool copyPending;

		/// <summary>
		/// Index of this item in its array view, which ApplyEdit uses to store the item back; -1 by
		/// default.
		/// </summary>
		internal int Position = -1;

		public ObjectPropertyDescriptor(object value, OracleTypeInfo info, bool newItem, IList list)
		{
			Value = value;
			typeInfo = info;
			parentList = list;
			isNew = newItem;
			owner = null;
			isEdited = false;
		}

		public ObjectPropertyDescriptor(object value, OracleTypeInfo info, IEditableObject ownerObject, PropertyDescriptor property)
			: this(value, info, false, null)
		{
			owner = ownerObject;
			ownerProperty = property;
		}

		void ICollection.CopyTo(Array array, int index)
		{
		}

		/// <summary>
		/// The view holds exactly one item, so Count is 1, IndexOf returns 0 and Contains returns
		/// true, while adding and removing do nothing.
		/// </summary>
		int ICollection.Count => 1;

		bool ICollection.IsSynchronized => false;

		object ICollection.SyncRoot => null;

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ArrayList { ((IList)this)[0] }.GetEnumerator();
		}

		bool IBindingList.AllowEdit => true;

		bool IBindingList.AllowNew => false;

		bool IBindingList.AllowRemove => false;

		bool IBindingList.IsSorted => false;

		ListSortDirection IBindingList.SortDirection
		{
			get
			{
				return ListSortDirection.Ascending;
			}
		}

		PropertyDescriptor IBindingList.SortProperty => null;

		bool IBindingList.SupportsChangeNotification => true;

		bool IBindingList.SupportsSearching => false;

		bool IBindingList.SupportsSorting => false;

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
		}

		object IBindingList.AddNew()
		{
			return null;
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return -1;
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		void IBindingList.RemoveSort()
		{
		}

		event ListChangedEventHandler IBindingList.ListChanged
		{
			add
			{
				listChanged += value;
			}
			remove
			{
				listChanged -= value;
			}
		}

		/// <summary>
		/// Any exception thrown by a handler is caught and ignored, so the edit that raised the
		/// event still completes.
		/// </summary>
		protected void OnListChanged(ListChangedEventArgs e)
		{
			try
			{
				if (this.listChanged != null)
				{
					this.listChanged(this, e);
				}
			}
			catch
			{
			}
		}

		bool IList.IsFixedSize => true;

		bool IList.IsReadOnly => false;

		object IList.this[int index]
		{
			get
			{
				// The cached item view is reused only while it wraps the same Value and belongs to
				// this list; once Value is replaced, a new view is built.
				if (itemView == null || itemView.Value != Value || itemView.parentList != this)
				{
					itemView = new ObjectPropertyDescriptor(Value, typeInfo, false, this);
				}
				return itemView;
			}
			set
			{
				// Assigning the item takes the assigned view's current value, which is its edit
				// copy if it is in the middle of an edit.
				itemView = (ObjectPropertyDescriptor)value;
				Value = itemView.GetCurrentValue();
			}
		}

		int IList.Add(object value)
		{
			return -1;
		}

		void IList.Clear()
		{
		}

		bool IList.Contains(object value)
		{
			return true;
		}

		int IList.IndexOf(object value)
		{
			return 0;
		}

		void IList.Insert(int index, object value)
		{
		}

		void IList.Remove(object value)
		{
		}

		void IList.RemoveAt(int index)
		{
		}

		internal static void AddItemProperties(PropertyDescriptorCollection properties, OracleTypeInfo info, PropertyDescriptor[] listAccessors, int index)
		{
			// When the accessor path is used up, the properties are the attributes of info itself.
			// Otherwise the next accessor names an attribute and recursion descends into its type:
			// for accessors ADDR then CITY, with ADDR an object attribute, index 1 looks up CITY
			// inside ADDR's type.
			if (listAccessors == null || listAccessors.Length == 0 || index >= listAccessors.Length)
			{
				AddColumnProperties(properties, info);
				return;
			}
			ObjectAttribute attribute = info.GetAttributes()[listAccessors[index].Name];
			switch (attribute.GetDbType())
			{
			case OracleDbType.Array:
			case OracleDbType.Table:
				ArrayPropertyDescriptor.FillItemProperties(properties, attribute.ObjectType, listAccessors, index + 1);
				break;
			case OracleDbType.Object:
				AddItemProperties(properties, attribute.ObjectType, listAccessors, index + 1);
				break;
			default:
				// A scalar attribute has no item properties, so the result is empty.
				properties.Clear();
				break;
			}
		}

		internal static void AddColumnProperties(PropertyDescriptorCollection properties, OracleTypeInfo info)
		{
			ObjectAttributeCollection attributes = info.GetAttributes();
			properties.Clear();
			for (int i = 0; i < attributes.Count; i++)
			{
				PropertyDescriptor value;
				OracleDbType oracleDbType = attributes[i].GetDbType();
				// Array, object and table attributes get a nested wrapper so their values bind as
				// child lists; scalar attributes bind directly through a fallback descriptor typed
				// by their CLR type.
				if (oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Object || oracleDbType == OracleDbType.Table)
				{
					value = new NestedPropertyDescriptor(new FallbackPropertyDescriptor(OracleIdentifierUtils.GetObjectClrType(attributes[i].GetDbType()), attributes[i].GetName()), attributes[i].GetObjectType());
				}
				else
				{
					value = new FallbackPropertyDescriptor(OracleIdentifierUtils.GetClrType(attributes[i].GetDbType(), false), attributes[i].GetName());
				}
				properties.Add(value);
			}
		}

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptorCollection propertyDescriptorCollection = new PropertyDescriptorCollection(null);
			if (Value is LoaderStringValue)
			{
				AddItemProperties(propertyDescriptorCollection, typeInfo, listAccessors, 0);
			}
			else
			{
				// A value that is not an object is exposed as one property named after its CLR
				// type's full name.
				propertyDescriptorCollection.Add(new FallbackPropertyDescriptor(Value.GetType(), Value.GetType().ToString()));
			}
			return propertyDescriptorCollection;
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			if (Value is LoaderStringValue)
			{
				return typeInfo.GetName();
			}
			return Value.GetType().ToString();
		}

		internal object GetValueForVersion(DataRowVersion version)
		{
			// Each branch refreshes Value from the requested row version by walking up to the
			// source. For an array item, the item's index in the current rows picks the element in
			// that version's rows, so an item at index 2 takes element 2 of the versioned array;
			// an item not found keeps its Value.
			ArrayPropertyDescriptor arrayList = this.parentList as ArrayPropertyDescriptor;
			if (arrayList != null)
			{
				OracleArray rows = arrayList.GetRows();
				OracleArray versionRows = arrayList.ResolveRowValue(version) as OracleArray;
				int num = rows.IndexOf(Value);
				if (num >= 0)
				{
					Value = versionRows[num];
				}
				return Value;
			}
			ObjectPropertyDescriptor parent = this.parentList as ObjectPropertyDescriptor;
			if (parent != null)
			{
				// An item view of an object view takes the parent's whole versioned value.
				Value = parent.GetValueForVersion(version);
				return Value;
			}
			ObjectPropertyDescriptor ownerObject = this.owner as ObjectPropertyDescriptor;
			if (ownerObject != null)
			{
				LoaderStringValue ownerValue = ownerObject.GetValueForVersion(version) as LoaderStringValue;
				if (ownerValue != null)
				{
					// A property view of an object reads its attribute, named by ownerProperty,
					// from the owner's versioned object; an owner value that is not an object
					// yields null.
					this.Value = ownerValue.GetValue(ownerValue.GetAttributes()[ownerProperty.Name]);
					return this.Value;
				}
				return null;
			}
			DbDataRowView rowView = this.owner as DbDataRowView;
			if (rowView != null)
			{
				// At the top of the chain, the value is read from the DataRow column named by
				// ownerProperty for the requested version.
				Value = rowView.GetRow()[ownerProperty.Name, version];
				return Value;
			}
			return null;
		}

		/// <summary>
		/// Hands the value up the chain: an array parent updates its source, an object parent or
		/// owner commits in turn, and at row level the OracleDataTable conversion is called with
		/// Value and the owning property.
		/// </summary>
		internal void CommitToSource()
		{
			ArrayPropertyDescriptor arrayList = parentList as ArrayPropertyDescriptor;
			if (arrayList != null)
			{
				arrayList.UpdateSource();
				return;
			}
			ObjectPropertyDescriptor parent = parentList as ObjectPropertyDescriptor;
			if (parent == null)
			{
				parent = (owner as ObjectPropertyDescriptor);
			}
			if (parent != null)
			{
				parent.CommitToSource();
				return;
			}
			DbDataRowView rowView = owner as DbDataRowView;
			if (rowView != null)
			{
				((OracleDataTable)rowView.GetRow().Table).GetColumnValueForDbFromListType(rowView, Value, ownerProperty);
			}
		}

		/// <summary>
		/// Ends the edit at the top of the same chain: array parents end their own source edit,
		/// object parents recurse, and a row view receives EndEdit.
		/// </summary>
		internal void EndSourceEdit()
		{
			ArrayPropertyDescriptor arrayList = this.parentList as ArrayPropertyDescriptor;
			if (arrayList != null)
			{
				arrayList.EndSourceEdit();
				return;
			}
			ObjectPropertyDescriptor parent = this.parentList as ObjectPropertyDescriptor;
			if (parent == null)
			{
				parent = (this.owner as ObjectPropertyDescriptor);
			}
			if (parent != null)
			{
				parent.EndSourceEdit();
				return;
			}
			DbDataRowView rowView = this.owner as DbDataRowView;
			if (rowView != null)
			{
				((IEditableObject)rowView).EndEdit();
			}
		}

		void IEditableObject.BeginEdit()
		{
			// Once an object edit copy exists, a repeated BeginEdit does not schedule a new copy,
			// so the changes already made are kept.
			if (!(editValue is LoaderStringValue))
			{
				copyPending = true;
			}
		}

		void IEditableObject.CancelEdit()
		{
			isEdited = false;
			ArrayPropertyDescriptor arrayList = parentList as ArrayPropertyDescriptor;
			// An item that was still being added is handed back to the array to clear as its
			// pending item.
			if (arrayList != null && isNew)
			{
				arrayList.ClearPendingItem(null);
			}
			editValue = null;
			isNew = false;
			copyPending = false;
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
		}

		void IEditableObject.EndEdit()
		{
			ArrayPropertyDescriptor arrayList = parentList as ArrayPropertyDescriptor;
			if (isNew)
			{
				// A new item is committed only while it is still the array's pending item.
				if (arrayList != null && arrayList.GetPendingItem() == this)
				{
					arrayList.CommitNewItem();
					// GetCurrentValue runs while isEdited is still set, so the edit copy becomes
					// the committed value.
					Value = GetCurrentValue();
					isEdited = false;
					isNew = false;
				}
			}
			else if (isEdited)
			{
				// ApplyEdit runs before isEdited is cleared; it commits up the chain and reloads
				// Value before copying the edit into it.
				ApplyEdit();
				isEdited = false;
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
			}
			editValue = null;
			copyPending = false;
		}

		public object GetCurrentValue()
		{
			if (isEdited)
			{
				return editValue;
			}
			return Value;
		}

		public void SetCurrentValue(object value)
		{
			if (isEdited)
			{
				editValue = value;
			}
			else
			{
				Value = value;
			}
		}

		public IList GetParentList()
		{
			return parentList;
		}

		internal bool GetIsNested()
		{
			return isNew;
		}

		internal void SetPropertyValue(FallbackPropertyDescriptor property, object value)
		{
			// The first property write opens an edit. Without a prior BeginEdit no copy is made,
			// so editValue starts out null.
			if (!isEdited)
			{
				isEdited = true;
			}
			if (copyPending)
			{
				copyPending = false;
				CreateEditCopy();
			}
			// For an object, only the named attribute is set on the copy; any other value replaces
			// editValue as a whole.
			if (editValue is LoaderStringValue objectValue)
			{
				objectValue.SetAttributeValue(property.Name, value);
			}
			else
			{
				editValue = value;
			}
		}

		/// <summary>
		/// An object gets a new LoaderStringValue of the same type with each attribute's raw value
		/// copied over; ICloneable values are cloned, and anything else is shared as is.
		/// </summary>
		private void CreateEditCopy()
		{
			if (Value is LoaderStringValue original)
			{
				LoaderStringValue copy = new LoaderStringValue(typeInfo);
				editValue = copy;
				ObjectAttributeCollection attributes = typeInfo.GetAttributes();
				for (int i = 0; i < attributes.Count; i++)
				{
					ObjectAttribute attribute = attributes[i];
					// All attributes are copied; nested attributes share their values with the
					// original.
					copy.SetRawValue(attribute, original.GetRawValue(attribute));
				}
			}
			else if (Value is ICloneable)
			{
				editValue = ((ICloneable)Value).Clone();
			}
			else
			{
				editValue = Value;
			}
		}

		private void ApplyEdit()
		{
			// The source is committed and Value reloaded from the Default version first, so the
			// edit is written into the object the row currently holds.
			CommitToSource();
			GetValueForVersion(DataRowVersion.Default);
			if (Value is LoaderStringValue target)
			{
				// editValue must be the object copy made by CreateEditCopy. An object is updated
				// in place attribute by attribute and returns here; other values replace Value and
				// are stored back at Position inside an array view.
				LoaderStringValue source = (LoaderStringValue)editValue;
				ObjectAttributeCollection attributes = typeInfo.GetAttributes();
				for (int i = 0; i < attributes.Count; i++)
				{
					ObjectAttribute attribute = attributes[i];
					target.SetRawValue(attribute, source.GetRawValue(attribute));
				}
				return;
			}
			else if (editValue is ICloneable)
			{
				Value = ((ICloneable)editValue).Clone();
			}
			else
			{
				Value = editValue;
			}
			if (GetParentList() is ArrayPropertyDescriptor arrayList)
			{
				((IList)arrayList)[Position] = this;
			}
		}

		internal object GetPropertyValue(FallbackPropertyDescriptor property)
		{
			// A null object reads as DBNull for every attribute. A null object-, table- or
			// array-typed attribute is replaced by an empty instance of its type and stored back,
			// so later reads return that same instance.
			if (GetCurrentValue() is LoaderStringValue objectValue)
			{
				if (objectValue.IsNull)
				{
					return DBNull.Value;
				}
				object obj = objectValue.GetAttributeValue(property.Name);
				if (obj == DBNull.Value)
				{
					if (property.PropertyType == typeof(LoaderStringValue))
					{
						obj = new LoaderStringValue(objectValue.GetAttributes()[property.Name].ObjectType);
					}
					else if (property.PropertyType == typeof(OracleNestedTable))
					{
						obj = new OracleNestedTable(objectValue.GetAttributes()[property.Name].ObjectType);
					}
					else if (property.PropertyType == typeof(OracleArray))
					{
						obj = new OracleArray(objectValue.GetAttributes()[property.Name].ObjectType);
					}
					objectValue.SetAttributeValue(property.Name, obj);
				}
				return obj;
			}
			return GetCurrentValue();
		}

		/// <summary>
		/// null and DBNull count as null; otherwise only an INullable value that reports IsNull
		/// does.
		/// </summary>
		public bool IsNull
		{
			get
			{
				object obj = GetCurrentValue();
				if (obj != null && obj != DBNull.Value)
				{
					return obj is INullable && ((INullable)obj).IsNull;
				}
				return true;
			}
		}
	}
}
