/*
 * Loads database objects on a background operation and gathers them into a sorted set of
 * TableDestinationViewModel items. For each entry in listContentTypes, GetObjects locks a
 * connection onto one shared command and asks the database for the objects under that key. It then
 * walks the result recursively, adding every object that passes the optional filter and has a
 * non-empty name. The entry's int value goes with each added item as its image index. Cancellation
 * is checked while collections are walked and also stops any command still executing. When the
 * work ends, the done event carries the finished set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Devart.SytaTor.Data;
using Devart.SytaTor.UI.ViewModel;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.UI.Presenters
{
	public class ObjectsDestinationProvider : AsyncOperation, IDisposable
	{
		private bool disposed;
		/// <summary>
		/// Set only while GetObjects runs, so that DoCancel can reach an executing query; it is
		/// cleared in the finally block.
		/// </summary>
		private IDbCommandExtension command;
		private OrderedSet<TableDestinationViewModel> dataSource;
		private IDatabase database;
		private Dictionary<string, int> listContentTypes;
		private bool forceLoadObjects;
		private Predicate<IDbObject> dataSourceFilter;
		private GetObjectNameDelegate objectNameGetter;

		public ObjectsDestinationProvider(IDatabase database, Dictionary<string, int> listContentTypes,
			bool forceLoadObjects, Predicate<IDbObject> dataSourceFilter, GetObjectNameDelegate objectNameGetter)
				: base(null)
		{
			this.database = database;
			this.listContentTypes = listContentTypes;
			this.forceLoadObjects = forceLoadObjects;
			this.dataSourceFilter = dataSourceFilter;
			this.objectNameGetter = objectNameGetter;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
					dataSource = null;
				disposed = true;
			}
		}

		protected override void DoWork()
		{
			GetObjects();
		}

		protected override void DoCancel()
		{
			base.DoCancel();
			// Read once into a local so the null check and the Cancel call act on the same
			// reference, even if GetObjects clears the field in the meantime.
			IDbCommandExtension current = command;
			if (current != null && current.IsExecuting)
				current.Cancel();
		}

		protected override void OnDone(Shell.AsyncOperationEventArgs e)
		{
			// The incoming arguments are ignored; the done event always carries the args from
			// CreateDoneArgs.
			base.OnDone(CreateDoneArgs());
		}

		private void GetObjects()
		{
			CreateDataSource();

			command = database.ConnectionSupport.CreateCommand(null);
			try
			{
				foreach (KeyValuePair<string, int> category in listContentTypes)
				{
					// The connection is opened and locked again for each category, and the finally
					// block unlocks it even when loading throws or is cancelled.
					database.ConnectionSupport.OpenFromAsyncOperation(this);
					command.Connection = database.ConnectionSupport.LockIDbConnection(null);
					try
					{
						IDbObjectCollection result = database.GetObjects(category.Key, command, this, forceLoadObjects);
						if (result != null)
							FillList(result, category.Value, database.SchemaType, command);
					}
					finally
					{
						database.ConnectionSupport.UnlockIDbConnection(command.Connection);
						command.Connection = null;
					}
				}
			}
			finally
			{
				command = null;
			}
		}


		protected virtual AsyncOperationEventArgs CreateDoneArgs()
		{
			return new AsyncOperationEventArgs(this, dataSource);
		}

		protected virtual void CreateDataSource()
		{
			dataSource = new OrderedSet<TableDestinationViewModel>(
				delegate(TableDestinationViewModel a, TableDestinationViewModel b)
				{
					// OrderedSet also uses this comparison for equality, so an item whose Key
					// compares equal to an existing one is not added a second time.
					return SortKey.Compare(a.Key, b.Key);
				}
			);
		}

		protected virtual void AddObject(int image, IDbObject dbObject)
		{
			string item = "";

			// A null filter accepts every object; objects for which the name getter returns null
			// or empty are skipped.
			if (dataSourceFilter == null || dataSourceFilter(dbObject))
			{
				item = objectNameGetter(dbObject);
				if (!String.IsNullOrEmpty(item))
					dataSource.Add(new TableDestinationViewModel(item, dbObject.FullName, image, dbObject));
			}
		}

		private void FillList(object item, int image, SchemaType schemaType, IDbCommandExtension command)
		{
			Guard.ArgumentNotNull(item, "item");

			IDbObject dbObject = item as IDbObject;

			IDbObjectCollection objectCollection = null;
			if (dbObject != null)
			{
				AddObject(image, dbObject);
				return;
			}

			objectCollection = item as IDbObjectCollection;

			if (objectCollection != null)
			{
				foreach (object o in objectCollection)
				{
					if (CancelRequested)
						throw new OperationCanceledException();
					// Nested collections are flattened into the same set, and every item keeps the
					// image index of its top-level category.
					FillList(o, image, schemaType, command);
				}

				var extendedColl = objectCollection as IDbObjectExtendedCollection;

				if (extendedColl != null)
					foreach (IDbObjectCollection coll in extendedColl.SubCollections)
					{
						((IContainerObject)coll).CreateChildren(null, command, false, schemaType, this);
						FillList(coll, image, schemaType, command);
					}
			}
			else
			{
				string s = item.GetType().ToString();
				// An item that is neither an object nor a collection aborts the whole load.
				throw new ArgumentException("Object type not supported" + s, s);
			}
		}
	}
}
