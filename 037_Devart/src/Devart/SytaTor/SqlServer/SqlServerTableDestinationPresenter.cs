/*
 * Presenter for choosing a destination table. When the requested content types are exactly "Table"
 * and "View", it shows a TableAndViewsDestinationProvider list at once and, alongside it, starts a
 * SqlObjectsDestinationProvider. When that provider finishes, its Done handler stores the
 * name-to-object dictionary and attaches the objects to the matching list items. tableIndex holds
 * the image index of "Table" in that mode and 0 otherwise, and several overrides treat 0 as the
 * signal to fall back to the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.Data.SqlServer;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Resources;
using Devart.SytaTor.Resources.SqlServer;
using Devart.SytaTor.SqlServer.ViewModels;
using Devart.SytaTor.Utils;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Presenters;
using Devart.SytaTor.UI.ViewModel;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;
using Wintellect.PowerCollections;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.SqlServer
{
    public class SqlServerTableDestinationPresenter : TableDestinationPresenter
    {
        #region Constructor
        public SqlServerTableDestinationPresenter(IIocContainer container) : base(container)
        {
        }

		#endregion

        private IAsyncOperation dbObjectsDestinationProvider;
        private Dictionary<string, IDbObject> dbObjects;
        private int tableIndex;

        protected override IAsyncOperation CreateDataSourceProvider(IDatabase database, Dictionary<string, int> listContentTypes, bool forceLoadObjects, Predicate<IDbObject> dataSourceFilter)
        {
            // Clears results from any earlier load, so lookups never use objects from a previous
            // data source.
            dbObjects = null;
            // Requires exactly these two keys. For example, {"Table":3,"View":5} takes this
            // branch, while {"Table":3}, or a set with a third type, goes to the base provider.
            if (listContentTypes.ContainsKey("Table") && listContentTypes.ContainsKey("View") && listContentTypes.Count == 2)
            {
                dbObjectsDestinationProvider = new SqlObjectsDestinationProvider(database, listContentTypes, forceLoadObjects, dataSourceFilter, GetObjectName);
                dbObjectsDestinationProvider.Done += SqlObjectsDestinationProvider_Done;
                dbObjectsDestinationProvider.Start(false);

                // This is the image ID given to table items, and it is later compared with each
                // item's ImageID to tell tables from views.
                tableIndex = listContentTypes["Table"];
                return new TableAndViewsDestinationProvider(database, listContentTypes, forceLoadObjects, NameConverter);
            }

            tableIndex = 0;
            return base.CreateDataSourceProvider(database, listContentTypes, forceLoadObjects, dataSourceFilter); 
        }

        /// <summary>
        /// Returns item by index
        /// </summary>
        /// <param name="index">Item index</param>
        /// <returns></returns>
        public override IDbObject GetDbObject(int index)
        {
            if (dataSource == null)
                return null;
            OrderedSet<TablesAndViewsDestinationViewModel> tablesList = dataSource as OrderedSet<TablesAndViewsDestinationViewModel>;
            if (tablesList == null)
                return base.GetDbObject(index);
            TablesAndViewsDestinationViewModel item = tablesList[index];
            // Once an item holds an object, that object is returned on every later call.
            if (item.Value != null) 
                return item.Value as IDbObject;

            // The dictionary is consulted only after Done has cleared the provider reference. A
            // name that is not found yields null.
            if (dbObjectsDestinationProvider == null && dbObjects != null)
            {
                IDbObject dbObject = dbObjects.ContainsKey(item.Name) ? dbObjects[item.Name] : null;
                item.Value = dbObject;
                return dbObject;
            }

            // This path is taken while loading is still running or after it failed. For example,
            // with tableIndex 3, an item whose ImageID is 5 is created as a "View".
            string contentType = tableIndex == item.DisplayName.ImageID ? "Table" : "View";
            IDbObject obj = ConnectionSupport.CreateObjectByType(item.Name, true, true, false, "Database", contentType);
            item.Value = obj;
            return obj;
        }

        /// <summary>
        /// Finds index of item by its name
        /// </summary>
        /// <param name="name">Item name</param>
        /// <param name="fullName">Value that specifies whether the name is full</param>
        /// <returns></returns>
        public override int FindItemIndex(string name, bool fullName)
        {
            if (dataSource == null)
                return -1;
            OrderedSet<TablesAndViewsDestinationViewModel> tablesList = dataSource as OrderedSet<TablesAndViewsDestinationViewModel>;
            if (tablesList == null)
                return base.FindItemIndex(name, fullName);
            if (fullName)
                return tablesList.IndexOf(new TablesAndViewsDestinationViewModel(String.Empty, name, null, -1, null));
            else
            {
                int index = 0;
                foreach (TablesAndViewsDestinationViewModel table in tablesList)
                {
                    // A short name is compared with each displayed value using culture-sensitive
                    // CompareTo, and the position of the first match is returned.
                    if (table.DisplayName.Value.CompareTo(name) == 0)
                        return index;
                    index++;
                }
                return -1;
            }
        }
		
        /// <summary>
        /// Gets names of the hidden columns when constructing data table excluding the SchemaDataSource for the specified database object
        /// </summary>
        public override string[] ExcludeColumnNames 
        { 
            get
            {
                // In table-and-view mode, the RowCount column is hidden from the data table.
                if (tableIndex != 0)
                    return new string[] { "RowCount" };

                return base.ExcludeColumnNames; 
            } 
        }

        /// <summary>
        /// Gets formatted name as it is shown in the table destination control
        /// </summary>
        /// <param name="index">The index in the data source</param>
        /// <returns></returns>
        public override string GetItemName(int index)
        {
            if (dataSource is IEnumerable<TableDestinationViewModel>)
                return base.GetItemName(index);
            // A source that is neither a list of base view models nor this set yields an empty
            // name.
            OrderedSet<TablesAndViewsDestinationViewModel> tablesList = dataSource as OrderedSet<TablesAndViewsDestinationViewModel>;
            if (tablesList == null)
                return String.Empty;
            return tablesList[index].DisplayName.ToString();
        }
        
        /// <summary>
        /// Gets the formatted column caption
        /// </summary>
        /// <param name="index">The index in the data source table</param>
        /// <returns></returns>
        public override string GetColumnCaption(int index)
        {
            if (tableIndex == 0)
                return base.GetColumnCaption(index);
            // Column 1 holds the object names and column 2 the row count; any other index, such as
            // 0, gets an empty caption.
            switch (index)
            {
                case 1:
                    return UISR.TableDestinationControl_TablesAndViews;
                case 2:
                    return MsSqlSR.TableDestinationControl_RowCount;
                default:
                    return String.Empty;
            }
        }

        protected override void UpdateDataSource()
        {
            // Does nothing until both the list and the loaded dictionary exist. Items whose names
            // are not in the dictionary keep their current Value.
            if (dataSource == null || dbObjects == null)
                return;
            OrderedSet<TablesAndViewsDestinationViewModel> tablesList = dataSource as OrderedSet<TablesAndViewsDestinationViewModel>;
            if (tablesList == null)
                return;
            foreach (TablesAndViewsDestinationViewModel table in tablesList)
            {
                if (dbObjects.ContainsKey(table.Name))
                {
                    table.Value = dbObjects[table.Name];
                }
            }
        }

        private void SqlObjectsDestinationProvider_Done(object sender, AsyncOperationEventArgs e)
        {
            // The handler detaches itself on every call. A Done raised by an older provider,
            // replaced by a later CreateDataSourceProvider call, is ignored apart from being
            // disposed.
            e.AsyncOperation.Done -= SqlObjectsDestinationProvider_Done;
            if (e.AsyncOperation == dbObjectsDestinationProvider)
            {
                // A run that did not complete, or was cancelled, leaves dbObjects null, so
                // GetDbObject then falls back to creating objects from their names.
                dbObjects = e.AsyncOperation.HasCompleted && !e.AsyncOperation.CancelRequested ? e.Parameter as Dictionary<string, IDbObject> : null;
                dbObjectsDestinationProvider = null;
                UpdateDataSource();
            }

            ((IDisposable)e.AsyncOperation).Dispose();
        }
    }
}
