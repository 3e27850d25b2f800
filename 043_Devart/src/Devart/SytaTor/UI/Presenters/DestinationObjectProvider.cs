/*
 * Loads the child objects of a database owner on a background task and wraps them in a resolved
 * presenter. That presenter inherits this one's database name and connection support when it
 * implements the matching interfaces. Every load reads the shared token source. Cancel stops loads
 * using the current source, and the next GetObjectsAsync replaces a cancelled source.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell;

namespace Devart.SytaTor.UI.Presenters
{
	public class DestinationObjectProvider :
		DatabaseDestinationPresenter,
		IDestinationObjectProvider
	{
		private Predicate<IDbObject> _dbObjectsFilter;
		private DbObjectType _objectTypes;

		/// <summary>
		/// One token source serves the current loads; a load started after Cancel replaces the
		/// cancelled source with a fresh one.
		/// </summary>
		protected CancellationTokenSource cancellation =
			new CancellationTokenSource();

		public DestinationObjectProvider(IIocContainer container)
			: base(container)
		{
			this.container = container;
			// Only tables are listed until a caller sets other types.
			ObjectTypes = DbObjectType.Table;
		}

		public Predicate<IDbObject> DbObjectsFilter
		{
			get { return _dbObjectsFilter; }
			set { _dbObjectsFilter = value; }
		}

		public DbObjectType ObjectTypes
		{
			get { return _objectTypes; }
			set { _objectTypes = value; }
		}

		public void Cancel()
		{
			cancellation.Cancel();
		}

		public Task<IDestinationObjectPresenter> GetObjectsAsync(IDbObject owner)
		{
			// Without a fresh source, every load after one Cancel would start already cancelled.
			if (cancellation.IsCancellationRequested)
				cancellation = new CancellationTokenSource();
			return Task.Factory.StartNew(
				() => GetWindowModel(owner));
		}

		protected virtual ObjectsDestinationProvider CreateDataSourceProvider(IDbObject owner)
		{
			return new ObjectsDestinationProvider(owner);
		}

		protected virtual string GetObjectName(IDbObject dbObject)
		{
			return dbObject.ToString();
		}

		protected virtual ObjectsDestinationProvider GetObjectsProvider(IDbObject owner)
		{
			var provider = CreateDataSourceProvider(owner);
			// A schema presenter opened on an owner whose ObjectType is "Database" lists schemas;
			// any other case lists ObjectTypes.
			provider.ContentTypes = this is IDestinationSchemaObjectPresenter && owner.ObjectType == "Database" ? DbObjectType.Schema : ObjectTypes;
			provider.DataSourceFilter = DbObjectsFilter;
			provider.GetObjectsMethod = GetObjectName;
			return provider;
		}

		protected virtual IDestinationObjectPresenter CreatePresenter(IList models)
		{
			return container.Resolve<IDestinationObjectPresenter>(models);
		}

		private IDestinationObjectPresenter GetWindowModel(IDbObject owner)
		{
			// The token is read when the task runs, not when it is queued, so a Cancel in between
			// still affects this load.
			IList models = GetObjectsProvider(owner).GetObjects(cancellation.Token);
			return CreateModel(models);
		}

		private IDestinationObjectPresenter CreateModel(IList models)
		{
			var windowModel = CreatePresenter(models);
			// Each copy is optional, so presenters that lack these interfaces are returned as
			// resolved.
			var dbConnection = windowModel as IDatabaseDestinationPresenter;
			if (dbConnection != null)
				dbConnection.DatabaseName = DatabaseName;
			var connectionPresenter = windowModel as IConnectionDestinationPresenter;
			if (connectionPresenter != null)
				connectionPresenter.ConnectionSupport = ConnectionSupport;
			return windowModel;
		}
	}
}
