/*
 * Collects the database objects produced by the base ObjectsDestinationProvider into a dictionary
 * keyed by each object's FullName. The dictionary is then handed out as the parameter of the
 * completion event arguments. CreateDataSource must run before AddObject, because it creates the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using Devart.Data.SqlServer;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Presenters;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;
using Devart.SytaTor.SqlServer.ViewModels;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.SqlServer
{
	internal class SqlObjectsDestinationProvider : ObjectsDestinationProvider
	{
		#region Data

		private Dictionary<string, IDbObject> dbObjects;
		#endregion

        public SqlObjectsDestinationProvider(IDatabase database, Dictionary<string, int> listContentTypes, bool forceLoadObjects, Predicate<IDbObject> dataSourceFilter, GetObjectNameDelegate objectNameGetter)
            : base(database, listContentTypes, forceLoadObjects, dataSourceFilter, objectNameGetter)
        { }

        protected override void AddObject(int image, IDbObject dbObject)
        {
            // Dictionary.Add throws if two objects share the same FullName.
            dbObjects.Add(dbObject.FullName, dbObject);
        }

        protected override void CreateDataSource()
        {
            dbObjects = new Dictionary<string, IDbObject>();
        }

        protected override AsyncOperationEventArgs CreateDoneArgs()
        {
            // The presenter's Done handler casts this parameter back to the name-to-object
            // dictionary.
            return new AsyncOperationEventArgs(this, dbObjects);
        }
    }
}
