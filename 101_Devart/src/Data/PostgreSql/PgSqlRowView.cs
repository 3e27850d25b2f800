/*
 * Exposes a composite or scalar cell value to data binding as a one-item list whose properties are
 * the composite's columns. PgSqlRowView wraps the value and links to its parent: either a list
 * view above it, or an IEditableObject plus the descriptor of the field it came from.
 * PgSqlNestedDescriptor creates such child views for Row-typed columns, and PgSqlFieldDescriptor
 * routes reads and writes to the view. Edits go into a copy held in newValue and are merged on
 * EndEdit. The parents are then walked up to a DataRowView, whose table receives the top value
 * through GetCellValue and whose edit is ended; if that throws, the value is reloaded from the
 * original row version.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using Devart.Common;


namespace Devart.Data.PostgreSql
{
    /// <summary>
    /// Describes one column, or the whole value for a scalar. The component is expected to be a
    /// PgSqlRowView, which resolves the name against its current value.
    /// </summary>
    internal class PgSqlFieldDescriptor: PropertyDescriptor

    {
        private Type propertyType;
        private string name;
        public PgSqlFieldDescriptor(Type type, string name):

            base(name, null)


        {
            this.name = name;
            propertyType = type;
        }

        public override bool CanResetValue(object component)
        {
            DefaultValueAttribute defaultValueAttribute = (DefaultValueAttribute)Attributes[typeof(DefaultValueAttribute)];
            if (defaultValueAttribute == null)
                return false;
            // Reset is offered only when a DefaultValue attribute exists and the current value
            // differs from that default.
            return !defaultValueAttribute.Value.Equals(GetValue(component));
        }

        /// <summary>
        /// Components other than PgSqlRowView read as null.
        /// </summary>
        public override object GetValue(object component)
        {
            PgSqlRowView objectView = component as PgSqlRowView;
            if (objectView != null)
                return objectView.GetValue(this);
            return null;
        }

        /// <summary>
        /// Unlike GetValue, the cast throws InvalidCastException for a component of any other type.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            PgSqlRowView objectView = (PgSqlRowView)component;

            if (objectView != null)
                objectView.SetValue(this, value);
        }

        /// <summary>
        /// Without a DefaultValue attribute the value is left unchanged; otherwise the default is
        /// written through SetValue, which starts an edit.
        /// </summary>
        public override void ResetValue(object component)
        {
            DefaultValueAttribute defaultValueAttribute = (DefaultValueAttribute)Attributes[typeof(DefaultValueAttribute)];
            
            if (defaultValueAttribute != null)
                SetValue(component, defaultValueAttribute.Value);
        }

        /// <summary>
        /// The constructor passes no attributes of its own, so this depends only on attributes the
        /// base class reports.
        /// </summary>
        public override bool IsReadOnly
        { get { return Attributes.Contains(ReadOnlyAttribute.Yes); } }

        public override Type PropertyType { get { return propertyType; } }

        public override Type ComponentType { get { return typeof(object); } }

        public override bool ShouldSerializeValue(object component) { return false; }
    }

    /// <summary>
    /// Presents exactly one item: Count is 1, IndexOf gives 0 and Contains is always true, while
    /// Add, Insert, Remove and Clear change nothing.
    /// </summary>
    internal class PgSqlRowView : IBindingList, IList, ICollection, IEnumerable, ITypedList, IEditableObject
    {
        /// <summary>
        /// value is the stored object; newValue is the edit copy used while inEditMode is true.
        /// </summary>
        private object value;
        private object newValue;
        /// <summary>
        /// parentList is set for an item view created by the indexer. parentRowView and
        /// propertyDescriptor are set for a view of a field inside a parent row.
        /// </summary>
        private IList parentList;
        private IEditableObject parentRowView;
        private bool inEditMode;
        private PropertyDescriptor propertyDescriptor;
        private PgSqlRowView currentPgSqlRowView;
        /// <summary>
        /// Set by BeginEdit; the edit copy is made only when the first SetValue sees this flag.
        /// </summary>
        private bool cachedBeginEdit;

        private event ListChangedEventHandler onListChanged;

        public PgSqlRowView(object value, IList parentList)
        {
            this.value = value;
            this.parentList = parentList;
            parentRowView = null;
            inEditMode = false;
        }

        /// <summary>
        /// Builds a view of a field inside a parent row; propertyDescriptor.Name is later used to
        /// find this value in the parent's row.
        /// </summary>
        public PgSqlRowView(object value, IEditableObject parentRowView, PropertyDescriptor propertyDescriptor)
            : this(value, (IList)null)
        {
            this.parentRowView = parentRowView;
            this.propertyDescriptor = propertyDescriptor;
        }

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
        }

        int ICollection.Count
        {
            get { return 1; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return null; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return null;
        }

        #endregion

        #region IBindingList Members

        bool IBindingList.AllowEdit
        {
            get { return true; }
        }

        bool IBindingList.AllowNew
        {
            get { return false; }
        }

        bool IBindingList.AllowRemove
        {
            get { return false; }
        }

        bool IBindingList.IsSorted
        {
            get { return false; }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { return ListSortDirection.Ascending; }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { return null; }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return false; }
        }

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
            add { onListChanged += value; }
            remove { onListChanged -= value; }
        }

        /// <summary>
        /// Exceptions thrown by handlers are caught and discarded, so a failing subscriber cannot
        /// abort EndEdit or CancelEdit.
        /// </summary>
        protected void OnListChanged(ListChangedEventArgs e)
        {
            try
            {
                if (onListChanged != null)
                    onListChanged(this, e);
            }
            catch
            {
            }
        }

        #endregion

        #region IList Members

        bool IList.IsFixedSize
        {
            get { return true; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// The getter reuses the cached item view while it still wraps this value with this view as
        /// its parent, and makes a new one otherwise; every index yields the same item. The setter
        /// adopts the given view and takes its Value, and throws for other object types.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                if (currentPgSqlRowView == null || currentPgSqlRowView.value != value || currentPgSqlRowView.parentList != this)
                    currentPgSqlRowView = new PgSqlRowView(value, this);
                return currentPgSqlRowView;
            }
            set
            {
                currentPgSqlRowView = (PgSqlRowView)value;
                this.value = currentPgSqlRowView.Value;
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

        #endregion

        /// <summary>
        /// Follows listAccessors from startIndex through the columns they name. A Row-typed column
        /// recurses into its composite type, and once the accessors run out all columns of the
        /// reached type are listed. A non-Row column replaces the collection with that single
        /// field. For example, [address] lists address's columns, while [address, city] gives only
        /// city.
        /// </summary>
        internal static void GetProperties(PropertyDescriptorCollection propertyDescriptors, PgSqlCompositeType objectType, PropertyDescriptor[] listAccessors, int startIndex)
        {
            if (listAccessors == null || listAccessors.Length == 0 || startIndex >= listAccessors.Length)
            {
                GetProperties(propertyDescriptors, objectType);
                return;
            }

            PgSqlColumn property = objectType.Columns[listAccessors[startIndex].Name];
            PgSqlType type = property.PgType;

            if (type == PgSqlType.Row)
            {
                GetProperties(propertyDescriptors, property.CompositeType, listAccessors, startIndex + 1);
                return;
            }

            propertyDescriptors.Clear();
            PropertyDescriptor pgSqlPropertyDescriptor = new PgSqlFieldDescriptor(PgSqlUtils.PgSqlTypeToType((int)property.PgType, property.IsArray), property.ColumnName);
            propertyDescriptors.Add(pgSqlPropertyDescriptor);
        }

        /// <summary>
        /// Lists every column in order. Row-typed columns are wrapped in PgSqlNestedDescriptor, so
        /// their values come back as child PgSqlRowView objects.
        /// </summary>
        internal static void GetProperties(PropertyDescriptorCollection propertyDescriptors, PgSqlCompositeType pgSqlType)
        {
            ColumnCollection properties = pgSqlType.Columns;

            propertyDescriptors.Clear();

            for (int i = 0; i < properties.Count; i++)
            {
                PgSqlType columnType = properties[i].PgType;
                PropertyDescriptor pgSqlPropertyDescriptor;
                if (columnType == PgSqlType.Row)
                    pgSqlPropertyDescriptor = new PgSqlNestedDescriptor(new PgSqlFieldDescriptor(PgSqlUtils.PgSqlTypeToType((int)properties[i].PgType, properties[i].IsArray), properties[i].ColumnName));
                else
                    pgSqlPropertyDescriptor = new PgSqlFieldDescriptor(PgSqlUtils.PgSqlTypeToType((int)properties[i].PgType, properties[i].IsArray), properties[i].ColumnName);
                propertyDescriptors.Add(pgSqlPropertyDescriptor);
            }
        }

        /// <summary>
        /// A composite value gets one descriptor per column at the accessor path; any other value
        /// gets a single descriptor named after its type.
        /// </summary>
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
            if (value is PgSqlRow)
                GetProperties(result, ((PgSqlRow)value).Descriptor, listAccessors, 0);
            else
                result.Add(new PgSqlFieldDescriptor(value.GetType(), value.GetType().ToString()));
            return result;
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            if (value is PgSqlRow)
                return ((PgSqlRow)value).Descriptor.FullName;
            return value.GetType().ToString();
        }

        /// <summary>
        /// Reloads value from the top down. The call climbs to the view bound to a DataRowView,
        /// which reads its cell in the given version, and each level below takes its column from
        /// the refreshed parent row by propertyDescriptor.Name. An item view simply takes its
        /// parent's result. Returns null when no DataRowView is reached or a parent value is not a
        /// row.
        /// </summary>
        internal object RefreshObjectTree(DataRowVersion version)
        {
            PgSqlRowView dataView = parentList as PgSqlRowView;
            if (dataView != null)
            {
                return value = dataView.RefreshObjectTree(version);
            }
            dataView = parentRowView as PgSqlRowView;
            if (dataView != null)
            {
                PgSqlRow row = dataView.RefreshObjectTree(version) as PgSqlRow;
                if (row != null)
                {
                    return value = row[row.Descriptor.Columns[propertyDescriptor.Name]];
                }
                return null;
            }
            DataRowView rowView = parentRowView as DataRowView;
            if (rowView != null)
            {
                return value = rowView.Row[propertyDescriptor.Name, version];
            }
            return null;
        }

        /// <summary>
        /// Climbs the parents; only the top view passes its own value and field descriptor to the
        /// table's GetCellValue, and nested levels just forward the call.
        /// </summary>
        internal void MakeModifiedObjectTree()
        {
            PgSqlRowView dataView = parentList as PgSqlRowView;
            if (dataView == null)
                dataView = parentRowView as PgSqlRowView;
            if (dataView != null)
            {
                dataView.MakeModifiedObjectTree();
                return;
            }
            
            DataRowView rowView = parentRowView as DataRowView;
            if (rowView != null)
                ((PgSqlDataTable)rowView.Row.Table).GetCellValue(rowView, value, propertyDescriptor);
        }

        /// <summary>
        /// Climbs to the top in the same way and ends the edit on the DataRowView there; a view
        /// with no parent does nothing.
        /// </summary>
        internal void PostChanges()
        {
            PgSqlRowView dataView = parentList as PgSqlRowView;
            if (dataView == null)
                dataView = parentRowView as PgSqlRowView;
            if (dataView != null)
            {
                dataView.PostChanges();
                return;
            }
            DataRowView rowView = parentRowView as DataRowView;
            if (rowView != null)
                ((IEditableObject)rowView).EndEdit();
        }

        #region IEditableObject Members

        /// <summary>
        /// Only records the request. No copy is taken until a value is written, so an edit without
        /// writes leaves newValue untouched.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            cachedBeginEdit = true;
        }

        /// <summary>
        /// Clears the fields of a PgSqlRow copy and discards the copy, then raises ItemChanged with
        /// index -1 even when no edit was open.
        /// </summary>
        void IEditableObject.CancelEdit()
        {
            inEditMode = false;

            if (newValue != null && newValue is PgSqlRow)
                ((PgSqlRow)newValue).ClearValues();
            newValue = null;

            cachedBeginEdit = false;

            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
        }

        /// <summary>
        /// Changes are merged and posted only if a write happened; BeginEdit with no SetValue just
        /// clears the pending flag. If ApplyEditCache throws, inEditMode stays true and no event is
        /// raised.
        /// </summary>
        void IEditableObject.EndEdit()
        {
            if (inEditMode)
            {
                ApplyEditCache();
                inEditMode = false;
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
            }
            cachedBeginEdit = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes go to the edit copy while editing, so GetValue shows uncommitted
        /// changes.
        /// </summary>
        public object Value
        {
            get
            {
                if (inEditMode)
                    return newValue;
                else
                    return value;
            }
            set
            {
                if (inEditMode)
                    newValue = value;
                else
                    this.value = value;
            }
        }

        public IList DataView
        {
            get { return parentList; }
        }

        #endregion

        /// <summary>
        /// The first write starts editing and, if BeginEdit is pending, makes the copy. A composite
        /// copy has only the named column set; for anything else the whole copy is replaced by the
        /// value.
        /// </summary>
        internal void SetValue(PgSqlFieldDescriptor propertyDescriptor, object value)
        {
            if (!inEditMode)
                inEditMode = true;
            if (cachedBeginEdit)
            {
                cachedBeginEdit = false;
                MakeEditCache();
            }

            PgSqlRow objectEx = newValue as PgSqlRow;
            if (objectEx != null)
                objectEx[propertyDescriptor.Name] = value;
            else
                newValue = value;
        }

        /// <summary>
        /// A composite gets a fresh PgSqlRow with the same descriptor, and only columns without a
        /// CompositeType are copied into it, so nested composite columns are not copied. ICloneable
        /// values are cloned; others are shared by reference.
        /// </summary>
        private void MakeEditCache()
        {
            PgSqlRow objectEx = value as PgSqlRow;
            if (objectEx != null)
            {
                PgSqlRow objExNew = new PgSqlRow(objectEx.Descriptor);
                newValue = objExNew;
                ColumnCollection attributes = objectEx.Descriptor.Columns;
                for (int i = 0; i < attributes.Count; i++)
                {
                    PgSqlColumn attribute = attributes[i];
                    if (attribute.CompositeType == null)
                        objExNew[attribute] = objectEx[attribute];
                }
            }
            else if (value is ICloneable)
                newValue = ((ICloneable)value).Clone();
            else
                newValue = value;
        }

        /// <summary>
        /// The data row is updated and refreshed before the edit copy is merged back, so the merge
        /// lands on the current stored value; a scalar value is written to the row after the merge.
        /// </summary>
        private void ApplyEditCache()
        {
            MakeModifiedObjectTree();
            RefreshObjectTree(DataRowVersion.Default);
            // Only columns without a CompositeType are written back, which matches what
            // MakeEditCache copied.
            PgSqlRow objectEx = value as PgSqlRow;
            if (objectEx != null)
            {
                PgSqlRow objExNew = (PgSqlRow)newValue;
                ColumnCollection attributes = objectEx.Descriptor.Columns;
                for (int i = 0; i < attributes.Count; i++)
                {
                    PgSqlColumn attribute = attributes[i];
                    if (attribute.CompositeType == null)
                        objectEx[attribute] = objExNew[attribute];
                }
            }
            else if (newValue is ICloneable)
                value = ((ICloneable)newValue).Clone();
            else
                value = newValue;
            if (objectEx == null)
                MakeModifiedObjectTree();

            try
            {
                PostChanges();
            }
            catch
            {
                RefreshObjectTree(DataRowVersion.Original);
                throw;
            }
        }

        /// <summary>
        /// Reads through Value, so fields come from the copy during an edit. A scalar view returns
        /// the whole value for any descriptor.
        /// </summary>
        internal object GetValue(PgSqlFieldDescriptor propertyDescriptor)
        {
            PgSqlRow objectEx = Value as PgSqlRow;
            if (objectEx != null)
                return objectEx[propertyDescriptor.Name];
            else
                return Value;
        }

        public override string ToString()
        {
            if (value != null)
                return value.ToString();
            return base.ToString();
        }
    }

    /// <summary>
    /// Wraps the descriptor of a Row-typed column and delegates to it, changing only how composite
    /// values cross between the inner descriptor and its callers.
    /// </summary>
    internal class PgSqlNestedDescriptor : PropertyDescriptor
    {
        internal PropertyDescriptor innerDescriptor;
        public PgSqlNestedDescriptor(PropertyDescriptor descriptor):

            base(descriptor.Name, null)
        { innerDescriptor = descriptor; }

        public override bool CanResetValue(object component)
        {
            return innerDescriptor.CanResetValue(component);
        }

        /// <summary>
        /// A composite result is wrapped in a new PgSqlRowView whose parent is the component, cast
        /// to IEditableObject, and whose descriptor is this one. RefreshObjectTree,
        /// MakeModifiedObjectTree and PostChanges later climb that link.
        /// </summary>
        public override object GetValue(object component)
        {
            object value = innerDescriptor.GetValue(component);
            if (value is PgSqlRow)
                return new PgSqlRowView((PgSqlRow)value, (IEditableObject)component, this);
            return value;
        }

        /// <summary>
        /// Unwraps a PgSqlRowView to its Value, so the inner descriptor stores the row itself
        /// rather than the view.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            PgSqlRowView dataView = value as PgSqlRowView;
            if (dataView != null)
                innerDescriptor.SetValue(component, dataView.Value);
            else
                innerDescriptor.SetValue(component, value);
        }

        public override void ResetValue(object component)
        {
            innerDescriptor.ResetValue(component);
        }

        public override bool IsReadOnly
        { get { return innerDescriptor.IsReadOnly; } }

        /// <summary>
        /// Reported as PgSqlRowView because GetValue returns that wrapper for composite values.
        /// </summary>
        public override Type PropertyType { get { return typeof(PgSqlRowView); } }

        public override Type ComponentType { get { return innerDescriptor.ComponentType; } }

        public override bool ShouldSerializeValue(object component) { return innerDescriptor.ShouldSerializeValue(component); }
    }
}
