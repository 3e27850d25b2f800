/*
 * Loads the child objects of an owner database object and turns them into view models for a
 * destination list. Callers set ContentTypes, an optional DataSourceFilter and the naming delegate
 * GetObjectsMethod, then call GetObjects, which runs a hook, creates the result list and fills it.
 * To fill it, the owner's connection is opened and locked for the owner's database. Each requested
 * type's container collection is then walked depth-first, and an object is added when it passes
 * the filter and gets a non-empty name. The lock is released in a finally block, even when loading
 * fails or is cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Devart.ComponentModel;
using Devart.ComponentModel.MVVM;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.UI.ViewModel;
using Devart.SytaTor.UI;

namespace Devart.SytaTor.UI.Presenters
{
	public class ObjectsDestinationProvider
	{
		/// <summary>
		/// Maps each supported content type to the collection name looked up on the owner and the
		/// image index given to its models; ContentTypes should hold only these types, or the
		/// lookup throws.
		/// </summary>
		private static readonly Dictionary<DbObjectType, KeyValuePair<string, int>> _containerProperties = new Dictionary<DbObjectType, KeyValuePair<string, int>>
		{
			{
				DbObjectType.Schema,
				new KeyValuePair<string, int>("Schema", 1040)
			},
			{
				DbObjectType.Table,
				new KeyValuePair<string, int>("Table", 1009)
			},
			{
				DbObjectType.View,
				new KeyValuePair<string, int>("View", 1019)
			},
			{
				DbObjectType.Procedure,
				new KeyValuePair<string, int>("Procedure", 1024)
			},
			{
				DbObjectType.Function,
				new KeyValuePair<string, int>("Function", 1025)
			}
		};

		private DbObjectType contentTypes;

		private Predicate<IDbObject> _DataSourceFilter;

		/// <summary>
		/// Must be set before GetObjects runs; it is called for every object that passes the
		/// filter, and a null or empty result drops that object.
		/// </summary>
		private GetObjectNameDelegate _GetObjectsMethod;

		private IDbObject _Owner;

		public DbObjectType ContentTypes
		{
			get
			{
				return contentTypes;
			}
			set
			{
				contentTypes = value;
			}
		}

		public Predicate<IDbObject> DataSourceFilter
		{
			get
			{
				return _DataSourceFilter;
			}
			set
			{
				_DataSourceFilter = value;
			}
		}

		public GetObjectNameDelegate GetObjectsMethod
		{
			get
			{
				return _GetObjectsMethod;
			}
			set
			{
				_GetObjectsMethod = value;
			}
		}

		/// <summary>
		/// Requires Owner to implement IConnectionProvider; otherwise the cast throws.
		/// </summary>
		protected IDataConnectionSupport ConnectionSupport => ((IConnectionProvider)Owner).ConnectionSupport;

		protected IDbObject Owner
		{
			get
			{
				return _Owner;
			}
			private set
			{
				_Owner = value;
			}
		}

		public ObjectsDestinationProvider(IDbObject owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// Cancellation through the token raises OperationCanceledException between types and
		/// between items, so no partial list is returned.
		/// </summary>
		public IList GetObjects(CancellationToken token)
		{
			BeforeFetchingObjects(token);
			IList list = CreateResultList();
			GetObjectsInner(list, token);
			return list;
		}

		private void AddObjectToResult(IList models, int imageIndex, IDbObject dbObject)
		{
			string text = string.Empty;
			// A null filter accepts every object. The naming delegate runs only after the filter
			// passes, and its result becomes the display name, while the full name becomes the
			// model's name.
			if ((DataSourceFilter == null || DataSourceFilter(dbObject)) && !string.IsNullOrEmpty(text = GetObjectsMethod(dbObject)))
			{
				models.Add(CreateObjectModel(text, dbObject.FullName, imageIndex, dbObject));
			}
		}

		protected virtual void BeforeFetchingObjects(CancellationToken token)
		{
		}

		protected virtual IDestinationObjectViewModel CreateObjectModel(string displayName, string name, int image, IDbObject dbObject)
		{
			// The sort key is built from the full name with the invariant culture, so the order
			// does not depend on the user's culture.
			return new DestinationObjectViewModel(name, System.Globalization.CultureInfo.InvariantCulture.CompareInfo.GetSortKey(name), new ImagedValue(image, displayName), dbObject);
		}

		protected virtual IList CreateResultList()
		{
			return new List<IDestinationObjectViewModel>();
		}

		private void GetObjectsInner(IList models, CancellationToken token)
		{
			ConnectionSupport.Open();
			// The locker and the lock context are resolved from the container for the connection's
			// provider, and the lock targets the owner's database.
			IConnectionLocker locker = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<IConnectionLocker>("ReadUncommitedConnectionLocker", Array.Empty<object>());
			IIocContainer container = ServiceManager.GetContainer(ConnectionSupport.Provider);
			IDbConnectionExtension dbConnectionExtension = ConnectionSupport.LockConnection(container.Resolve<LockConnectionContext>(new object[] { container }).SetDatabase(DbObjectUtils.GetDatabaseName(Owner)).AddLocker(locker));
			try
			{
				using CancelableCommand cancelableCommand = new CancelableCommand(ConnectionSupport.CreateCommand(null), token);
				cancelableCommand.OriginalCommand.Connection = dbConnectionExtension;
				foreach (DbObjectType key in ContentTypes)
				{
					token.ThrowIfCancellationRequested();
					KeyValuePair<string, int> keyValuePair = _containerProperties[key];
					// Types whose collection is missing or is not an IContainerObject are skipped.
					if (!(GetCollectionProvider(Owner).GetCollection(keyValuePair.Key) is IContainerObject containerObject))
					{
						continue;
					}
					// The first call passes no target list and prefers separate calls; only the
					// second call collects the children, into list.
					containerObject.CreateChildren(null, cancelableCommand.OriginalCommand, preferSeparateCalls: true, ConnectionSupport.SchemaType, token);
					IList list = new ArrayList();
					containerObject.CreateChildren(list, cancelableCommand.OriginalCommand, preferSeparateCalls: false, ConnectionSupport.SchemaType, token);
					DfsAddChildrenToResult(models, list, keyValuePair.Value, ConnectionSupport.SchemaType, cancelableCommand.OriginalCommand, token);
				}
			}
			finally
			{
				ConnectionSupport.UnlockConnection(dbConnectionExtension);
			}
		}

		protected virtual IDbObjectCollectionProvider GetCollectionProvider(IDbObject dbObject)
		{
			return (IDbObjectCollectionProvider)dbObject;
		}

		/// <summary>
		/// Walks depth-first: a single IDbObject is added, a list is walked item by item, and a
		/// nested object collection is first expanded through CreateChildren with the shared
		/// command. Example: a list holding a table and a collection of two views adds the table
		/// and then both views, all with the same image index. Any other item type raises
		/// ArgumentException.
		/// </summary>
		private void DfsAddChildrenToResult(IList models, object item, int imageIndex, SchemaType schemaType, IDbCommandExtension command, CancellationToken token)
		{
			// A null item, including a null entry inside a list, throws here.
			Argument.VerifyNotNull(item, "item");
			if (item is IDbObject dbObject)
			{
				AddObjectToResult(models, imageIndex, dbObject);
				return;
			}
			if (!(item is IList list))
			{
				string text = item.GetType().ToString();
				throw new ArgumentException("Object type not supported" + text, text);
			}
			foreach (object item2 in list)
			{
				token.ThrowIfCancellationRequested();
				if (item2 is IDbObjectCollection dbObjectCollection)
				{
					ArrayList arrayList = new ArrayList(dbObjectCollection.Count);
					dbObjectCollection.CreateChildren(arrayList, command, preferSeparateCalls: false, schemaType, token);
					DfsAddChildrenToResult(models, arrayList, imageIndex, schemaType, command, token);
				}
				else
				{
					DfsAddChildrenToResult(models, item2, imageIndex, schemaType, command, token);
				}
			}
		}
	}
}
