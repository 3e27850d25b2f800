/*
 * Supplies the summary view for a connection: the connection support is its own summary object
 * while its DataConnection is valid, and it has no parent. When the schema lists databases,
 * properties are built from a collection of the connection's child nodes. Otherwise the
 * connection's current database is described and its database controller supplies the connection
 * properties, and null is returned when that lookup finds nothing.
 */
using System.Collections;
using Devart.SytaTor.DbObjects;
using Devart.Shell;

namespace Devart.SytaTor
{
	/// <summary>
	/// Controller for connection summary views.
	/// </summary>
	public class ConnectionSummaryController : DbCollectionSummaryController
	{
		public ConnectionSummaryController(IIocContainer container) : base(container)
		{ 
		}

		/// <summary>
		/// Always returns <b>null</b> for database collections.
		/// </summary>
		public override ISummaryObject GetParent(ISummaryObject summaryObject)
		{
			return null;
		}

		public override int GetIconIndex(ISummaryObject summaryObject)
		{
			// Connection supports get a fixed icon index, and every other object uses the base
			// choice.
			if (summaryObject is IDataConnectionSupport)
				return 1203;
			return base.GetIconIndex(summaryObject);
		}

		protected override ISummaryProperties GetProperties(ISummaryObject summaryObject, bool forceRefresh, IAsyncOperation asyncOperation, OnStartInternalOperationHandler onStartInternalOperationHandler)
		{
			DataConnectionSupport connectionSupport = (DataConnectionSupport)summaryObject;

			// Waits while a hierarchy refresh is running, checking asyncOperation on each pass. A
			// cancel request throws OperationAbortedException, and without asyncOperation the loop
			// lasts until the refresh ends.
			while (connectionSupport.Hierarchy.IsRefreshing)
			{
				if (asyncOperation != null && asyncOperation.CancelRequested)
					throw new OperationAbortedException();
			}

			if (connectionSupport.SchemaType == SchemaType.Databases)
			{
				var nodes = new ArrayList();
				connectionSupport.CreateChildren(nodes, null, forceRefresh, connectionSupport.SchemaType, asyncOperation);

				DbObjectExtendedCollection collection = new DbObjectExtendedCollection(connectionSupport, GlossaryRes.Databases, null);

				// IDbObject children become collection items, and any other node is added as a
				// subcollection through an "as" cast.
				foreach (object node in nodes)
				{
					if (node is IDbObject)
						collection.Add((IDbObject)node);
					else
						collection.SubCollections.Add(node as IDbObjectCollection);
				}

				return base.GetProperties(collection, forceRefresh, asyncOperation, onStartInternalOperationHandler);
			}
			else
			{
				// For other schema types, the database named by connectionSupport.Database is
				// looked up.
				ISummaryObject database = connectionSupport.FindDatabase(connectionSupport.Database, null) as ISummaryObject;

				if (database != null)
				{
					((IDbObject)database).Describe(forceRefresh, null);

					// The controller is found by the runtime type of the database object.
					DbDatabaseSummaryController databaseController = (DbDatabaseSummaryController)ServiceManager.GetService<ISummaryWindowService>().GetController(database.GetType());
					if (databaseController != null)
						return databaseController.GetConnectionProperties(database, forceRefresh, asyncOperation, onStartInternalOperationHandler);
				}
			}
			return null;
		}

		protected override ISummaryObject CreateSummaryObject(IDataConnectionSupport connectionSupport, string mainObjectFullName, string mainObjectType, string subObjectFullName, string subObjectType)
		{
			if (connectionSupport.DataConnection.IsValid)
				return connectionSupport;
			return null;
		}
	}
}
