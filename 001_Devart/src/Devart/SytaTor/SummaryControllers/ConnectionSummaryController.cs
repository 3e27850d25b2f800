using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.SummaryControllers
{
    /// <summary>
    /// Represents the summary controller that populates the connection summary page.
    /// </summary>
    public class ConnectionSummaryController : DbCollectionSummaryController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ConnectionSummaryController" /> class.
        /// </summary>
        /// <param name="container">The container.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnectionSummaryController(IIocContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// Gets the parent of the summary object.
        /// </summary>
        /// <param name="summaryObject">The summary object.</param>
        /// <returns>The parent of the summary object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ISummaryObject GetParent(ISummaryObject summaryObject)
        {
            // A connection is the top of the summary hierarchy, so it never has a parent.
            return null;
        }

        /// <summary>
        /// Gets the index of the summary object icon.
        /// </summary>
        /// <param name="summaryObject">The summary object.</param>
        /// <returns>The index of the summary object icon.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetIconIndex(ISummaryObject summaryObject)
        {
            // Any object that supports a data connection gets the fixed connection icon. All other
            // objects use the base lookup.
            IDataConnectionSupport connectionSupport = summaryObject as IDataConnectionSupport;
            if (connectionSupport != null)
            {
                return 1203;
            }
            return base.GetIconIndex(summaryObject);
        }

        /// <summary>
        /// Gets the properties of the summary object.
        /// </summary>
        /// <param name="summaryObject">The summary object.</param>
        /// <param name="forceRefresh">Whether the data is to be read again.</param>
        /// <param name="asyncOperation">An instance of the AsyncOperation object.</param>
        /// <param name="onStartInternalOperationHandler">The handler to be invoked when the operation is going to start.</param>
        /// <returns>The properties of the summary object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ISummaryProperties GetProperties(ISummaryObject summaryObject, bool forceRefresh,
            IAsyncOperation asyncOperation, OnStartInternalOperationHandler onStartInternalOperationHandler)
        {
            DataConnectionSupport dataConnection = summaryObject as DataConnectionSupport;

            // Block until the hierarchy finishes refreshing, so children are not read mid-refresh.
            // Cancellation is checked on every pass and surfaces as OperationCanceledException.
            do
            {
                if ((asyncOperation != null) && asyncOperation.CancelRequested)
                    throw new OperationCanceledException();
            } while (dataConnection.Hierarchy.IsRefreshing);

            // In MetaData mode the page lists every database reachable through the connection.
            // Every other mode shows the connected database's own properties instead.
            if (dataConnection.SchemaType == SchemaType.MetaData)
            {
                ArrayList categoriesDescendant = new ArrayList();
                // The children are collected into a flat list. They are then regrouped under a
                // single "Databases" collection so the base controller can summarize them as one
                // collection.
                dataConnection.CreateChildren(categoriesDescendant, null, forceRefresh, dataConnection.SchemaType,
                    asyncOperation);
                DbObjectExtendedCollection outer = new DbObjectExtendedCollection(dataConnection, GlossaryRes.Databases,
                    (CreateObjectsDelegate) null);
                // Entries that are IDbObject become items of the collection. Every other entry is
                // attached as a sub-collection, so nested categories keep their grouping.
                for (int i = 0; i < categoriesDescendant.Count; ++i)
                {
                    object obj = categoriesDescendant[i];
                    IDbObject dbObject = obj as IDbObject;
                    if (dbObject != null)
                        outer.Add(dbObject);
                    else
                        outer.SubCollections.Add(obj as IDbObjectCollection);
                }
                return base.GetProperties(outer, forceRefresh, asyncOperation, onStartInternalOperationHandler);
            }
            // Look up the database named by the connection. If it is not found, or no controller
            // is registered for its type, the method returns null.
            ISummaryObject dbDatabase = dataConnection.FindDatabase(dataConnection.Database, null) as ISummaryObject;
            if (dbDatabase != null)
            {
                ((IDbObject) dbDatabase).Describe(forceRefresh, (IOptionGroup) null);
                // The controller registered for the database's runtime type produces the
                // properties, so the page matches the database's own summary.
                DbDatabaseSummaryController database = (DbDatabaseSummaryController)
                    ServiceManager.GetService<ISummaryWindowService>().GetController(dbDatabase.GetType());
                if (database != null)
                    return database.GetConnectionProperties(dbDatabase, forceRefresh, asyncOperation,
                        onStartInternalOperationHandler);
            }
            return (ISummaryProperties) null;
        }

        /// <summary>
        /// Creates the summary object.
        /// </summary>
        /// <param name="connectionSupport">The object that supports a data connection.</param>
        /// <param name="mainObjectFullName">The full name of the main object.</param>
        /// <param name="mainObjectType">The type of the main object.</param>
        /// <param name="subObjectFullName">The full name of the sub object.</param>
        /// <param name="subObjectType">The type of the sub object.</param>
        /// <returns>The created summary object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ISummaryObject CreateSummaryObject(
            IDataConnectionSupport connectionSupport,
            string mainObjectFullName,
            string mainObjectType,
            string subObjectFullName,
            string subObjectType)
        {
            // Only a connection whose DataConnection is valid becomes a summary object. Otherwise
            // null means there is nothing to show.
            if (connectionSupport.DataConnection.IsValid)
                return (ISummaryObject) connectionSupport;
            return (ISummaryObject) null;
        }
    }
}
