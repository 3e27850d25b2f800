/*
 * Adapts an IBindingList to IFilteredComponent so filtering code can read its columns and hear
 * about changes, and defines event args naming one grid cell. The adapter hooks the list's
 * ListChanged event only while either of its two events has a handler. It reports list resets as
 * row filter changes and property-descriptor changes as properties changes.
 */
using System;
namespace BindingListFiltering {
    using System.ComponentModel;
    using DevExpress.LegacyFiltering; internal class BindingListFilterAdapter : IFilteredComponent {
        
        private System.ComponentModel.IBindingList bindingList;
        
        private System.EventHandler rowFilterChanged;
        
        private System.EventHandler propertiesChanged;
        
        /// <summary>
        /// A null list is accepted; the subscribe and unsubscribe helpers then skip the list hook.
        /// </summary>
        public BindingListFilterAdapter(IBindingList list) {
            bindingList = list;
        }
        
        public IBindingList GetBindingList() {
            return bindingList;
        }

        /// <summary>
        /// A reset means the whole list may differ, so it is reported as a row filter change.
        /// Added, deleted or changed descriptors alter the available columns. Other change types,
        /// such as item edits, are ignored.
        /// </summary>
        private void OnListChanged(object sender, ListChangedEventArgs args) {
            switch (args.ListChangedType) {
                case ListChangedType.Reset :
                    RaiseRowFilterChanged();
                    return;
                case ListChangedType.PropertyDescriptorAdded :
                case ListChangedType.PropertyDescriptorDeleted :
                case ListChangedType.PropertyDescriptorChanged :
                    RaisePropertiesChanged();
                    return;
            }
        }
        
        private void RaiseRowFilterChanged() {
            if (rowFilterChanged != null) {
                rowFilterChanged(this, System.EventArgs.Empty);
            }
        }
        
        private void RaisePropertiesChanged() {
            if (propertiesChanged != null) {
                propertiesChanged(this, System.EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// This runs before the new handler is stored, so both fields being null means this is the
        /// first subscriber across both events, and the list hook is added once.
        /// </summary>
        private void SubscribeToList() {
            if (GetBindingList() == null) {
                return;
            }
            if (rowFilterChanged == null && propertiesChanged == null) {
                GetBindingList().ListChanged += OnListChanged;
            }
        }
        
        /// <summary>
        /// This runs after the handler is removed, so both fields being null means the last
        /// subscriber of either event is gone, and the list hook is dropped.
        /// </summary>
        private void UnsubscribeFromList() {
            if (GetBindingList() == null) {
                return;
            }
            if (rowFilterChanged == null && propertiesChanged == null) {
                GetBindingList().ListChanged -= OnListChanged;
            }
        }
        event EventHandler IFilteredComponent.RowFilterChanged {
            
            add {
                SubscribeToList();
                rowFilterChanged += value;
            }
            
            remove {
                rowFilterChanged -= value;
                UnsubscribeFromList();
            }
        }
        
        event EventHandler IFilteredComponent.PropertiesChanged {
            
            add {
                SubscribeToList();
                propertiesChanged += value;
            }
            
            remove {
                propertiesChanged -= value;
                UnsubscribeFromList();
            }
        }
        
        /// <summary>
        /// A new column collection is built from the wrapped list on each call.
        /// </summary>
        FilterColumnCollection IFilteredComponent.CreateFilterColumnCollection() {
            return new DataColumnInfoFilterColumnCollection(GetBindingList());
        }
    }
}
namespace kFqsgANpY6jEwo2tIX {

    using System;
    using DevExpress.XtraGrid.Columns;

    /// <summary>
    /// Identifies one grid cell by its column and row handle, along with the object the event came
    /// from.
    /// </summary>
    internal class GridCellEventArgs : EventArgs {

        public object Source;

        public GridColumn Column;

        public int RowHandle;

        public GridCellEventArgs(object source, GridColumn column, int rowHandle) {
            Source = source;
            Column = column;
            RowHandle = rowHandle;
        }
    }
}
