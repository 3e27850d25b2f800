using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor.UI.ViewModel;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.UI.Presenters
{
	/// <summary>
	/// Defines table destination presenter.
	/// </summary>
	public class TableDestinationPresenter : DatabaseDestinationPresenter, ITableDestinationPresenter
	{
		private IAsyncOperation dataSourceProvider;
		private bool subscribed;
		private string columnCaption;
		protected object dataSource;

		/// <summary>
		/// Initializes a new instance of the <see cref="TableDestinationPresenter"/> class.
		/// </summary>
		public TableDestinationPresenter(IIocContainer container) : base(container)
		{
		}

		/// <summary>
		/// Gets a value indicating whether presenter is busy.
		/// </summary>
		public bool IsBusy
		{
			get { return dataSourceProvider != null; }
		}

		/// <summary>
		/// Gets new database object name.
		/// </summary>
		/// <param name="tableName">Object name.</param>
		public virtual string GetNewObjectName(string tableName)
		{
			// The database name is used as the qualifier, and both parts are quoted when they are
			// keywords or hold invalid characters.
			string schemaName = DatabaseName;
			string objectName = tableName;
			return NameConverter.Build(
				NameConverter.Validate(schemaName, ValidateOptions.QuotedString
					| ValidateOptions.KeywordQuoted | ValidateOptions.HaveInvalidCharsQuoted),
				NameConverter.Validate(objectName, ValidateOptions.QuotedString
					| ValidateOptions.KeywordQuoted | ValidateOptions.HaveInvalidCharsQuoted));
		}

		/// <summary>
		/// Gets database object by index.
		/// </summary>
		/// <param name="index">Object index.</param>
		/// <returns>A database object.</returns>
		public virtual IDbObject GetDbObject(int index)
		{
			if (dataSource == null)
				return null;
			return ((dataSource as IEnumerable<TableDestinationViewModel>).ElementAt(index).Value as IDbObject);
		}

		/// <summary>
		/// Cancels the operation.
		/// </summary>
		public void Cancel()
		{
			if (dataSourceProvider != null)
			{
				dataSourceProvider.Cancel();
				dataSourceProvider.TryDispose();
				dataSourceProvider = null;
			}
		}

		/// <summary>
		/// Finds item index by database object.
		/// </summary>
		/// <param name="dbObject">Database object.</param>
		/// <returns>Index of item.</returns>
		public virtual int FindItemIndex(IDbObject dbObject)
		{
			return FindItemIndex(dbObject.FullName, true);
		}

		/// <summary>
		/// Finds item index by name.
		/// </summary>
		/// <param name="name">Item name</param>
		/// <returns>Index of item.</returns>
		public virtual int FindItemIndex(string name, bool fullName)
		{
			// Only an OrderedSet supports this lookup; any other data source reports not found.
			var viewModelCollection = dataSource as OrderedSet<TableDestinationViewModel>;
			if (viewModelCollection == null)
				return -1;
			if (fullName)
				return viewModelCollection.IndexOf(new TableDestinationViewModel(string.Empty, name, 0, null));
			var i = 0;
			foreach(var viewModel in viewModelCollection)
			{
				// Ordinal, culture-sensitive comparison of display text; the first match wins and
				// duplicates are never reported.
				if (viewModel.DisplayName.Value.CompareTo(name) == 0)
					return i;
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Creates a new database object.
		/// </summary>
		/// <param name="tableName">A object name to check.</param>
		public IDbTable СreateTable(string tableName)
		{
			string fixedName = NameConverter.NormalizeObjectName(tableName);
			string newTableName = GetNewObjectName(fixedName);
			// Rejects a name already in the loaded list; when nothing has loaded yet, the check
			// always passes.
			if (FindItemIndex(newTableName, true) >= 0)
				throw new MessageException(string.Format(CultureInfo.CurrentCulture, 
					DbErrorsRes.ObjectExists, GlossaryRes.Table, fixedName));
			IDbTable newTable = null;
			// Returns null without a connection, database or name; callers must handle that.
			if (ConnectionSupport != null && !String.IsNullOrEmpty(DatabaseName) && !String.IsNullOrEmpty(tableName))
			{
				newTable = ConnectionSupport.CreateObjectByType(newTableName, true, false, false, null,
						new string[] { "Table" })
					as IDbTable;
				// A validation failure is swallowed on purpose: the object's state after the check
				// decides the outcome.
				if (newTable.ObjectState != DbObjectState.Declared)
				{
					try
					{
						newTable.CheckObjectValid();
					}
					catch (MessageException)
					{
					}
				}
				// A table still only declared does not exist in the database, so it is dropped
				// from the object manager and flagged as not created.
				if (newTable.ObjectState == DbObjectState.Declared)
				{
					ConnectionSupport.DbObjectManager.RemoveObject(newTable);
					newTable.IsNotCreated = true;
				}
			}
			return newTable;
		}

		/// <summary>
		/// Start new asynchronous task to get data source.
		/// </summary>
		/// <param name="database">A database object.</param>
		/// <param name="listContentTypes">A list of database content types.</param>
		/// <param name="forceLoadObjects">True to force load database objects.</param>
		/// <param name="dataSourceFilter">Filter to apply to data source.</param>
		/// <returns>Task that returns a data source.</returns>
		public Task<object> GetDataSourceAsync(IDatabase database,
			Dictionary<string, int> listContentTypes, bool forceLoadObjects, Predicate<IDbObject> dataSourceFilter)
		{
			// Cleared first so readers see no stale list while a new load is in flight and a
			// cancelled load yields null.
			dataSource = null;
			return Task.Factory.StartNew<object>(() =>
			{
				// Created on the worker thread; IsBusy turns true only once this assignment runs,
				// not when the task is queued.
				dataSourceProvider = CreateDataSourceProvider(database, listContentTypes, forceLoadObjects, dataSourceFilter);
				Subscribe(dataSourceProvider, true);
				try
				{
					((Devart.Shell.Common.AsyncOperation.AsyncOperation)dataSourceProvider).Start(true);
				}
				catch (Exception exception)
				{
					// A failed start is reported and the provider is released, so the loop below
					// ends without waiting for Done.
					ServiceManager.HandleExceptionThreadSafe(this, exception);
					var failedProvider = dataSourceProvider;
					if (failedProvider != null)
					{
						Subscribe(failedProvider, false);
						failedProvider.TryDispose();
					}
					dataSourceProvider = null;
				}
				// Polls every 500 ms until the Done handler, a failed start or Cancel clears the
				// provider, so the task ends when loading finishes, fails or is cancelled; a
				// failed or canceled load returns null because the field was reset first.
				while (dataSourceProvider != null)
				{
					Thread.Sleep(500);
				}
				return dataSource;
			});
		}

		public virtual string[] ExcludeColumnNames
		{
			get { return null; }
		}

		public virtual string GetColumnCaption(int index)
		{
			return columnCaption;
		}

		public virtual string GetItemName(int index)
		{
			var collection = dataSource as IEnumerable<TableDestinationViewModel>;
			if (collection == null)
				return String.Empty;
			return collection.ElementAt(index).DisplayName.ToString();
		}

		protected string GetCaption(Dictionary<string, int> listContentTypes)
		{
			// Each caption needs an exact set of keys; any other mix, including an empty set,
			// gives an empty caption.
			if (listContentTypes.ContainsKey("Table") && listContentTypes.Count == 1)
				return UISR.TableDestinationControl_Tables;
			if (listContentTypes.ContainsKey("View") && listContentTypes.Count == 1)
				return UISR.TableDestinationControl_Views;
			if (listContentTypes.ContainsKey("Table") && listContentTypes.ContainsKey("View") && listContentTypes.Count == 2)
				return UISR.TableDestinationControl_TablesAndViews;
			if (listContentTypes.ContainsKey("Procedure") && listContentTypes.ContainsKey("Function") && listContentTypes.Count == 2)
				return UISR.TableDestinationControl_ProceduresAndFunctions;
			return String.Empty;
		}

		protected virtual IAsyncOperation CreateDataSourceProvider(IDatabase database,
			Dictionary<string, int> listContentTypes, bool forceLoadObjects, Predicate<IDbObject> dataSourceFilter)
		{
			columnCaption = GetCaption(listContentTypes);
			return new ObjectsDestinationProvider(database,
				listContentTypes, forceLoadObjects, dataSourceFilter, GetObjectName);
		}

		protected virtual string GetObjectName(IDbObject dbObject)
		{
			return dbObject.ToString();
		}

		protected virtual void UpdateDataSource()
		{
		}

		private void Subscribe(IAsyncOperation operation, bool subscribe)
		{
			if (subscribe)
			{
				((Devart.Shell.Common.AsyncOperation.AsyncOperation)operation).Done += ObjectsDestinationProvider_Done;
				subscribed = true;
			}
			else
			{
				// The flag keeps a second unsubscribe from running when Done has already detached
				// the handler.
				if (subscribed)
				{
					((Devart.Shell.Common.AsyncOperation.AsyncOperation)operation).Done -= ObjectsDestinationProvider_Done;
					subscribed = false;
				}
			}
		}

		private void ObjectsDestinationProvider_Done(object sender, AsyncOperationEventArgs e)
		{
			Subscribe(e.AsyncOperation, false);
			// Results from a provider that was cancelled or replaced are ignored, so an older load
			// cannot overwrite a newer one.
			if (e.AsyncOperation == dataSourceProvider)
			{
				// The provider is cleared after the result is stored, so the polling task wakes to
				// a filled data source.
				dataSource = e.Parameter;
				dataSourceProvider = null;
				UpdateDataSource();
			}
			((IDisposable)e.AsyncOperation).Dispose();
		}
	}
}
