using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.UI.Presenters;


namespace Devart.SytaTor.SqlServer.UI.Presenters
{
    /// <summary>
    /// Collects loaded objects in one dictionary keyed by full name; the table type is not used.
    /// </summary>
    class ObjectsDestinationProvider : Devart.SytaTor.UI.Presenters.ObjectsDestinationProvider
	{
		Dictionary<string, IDbObject> ownerTables;

		#region Constructors
	public ObjectsDestinationProvider(IDatabase dmlDatabase,
				Dictionary<string, int> tableTypes, bool systemObjects, 
                System.Predicate<IDbObject> exclusionPredicate, GetObjectNameDelegate objectQualifiedNameDelegate)
			: base(dmlDatabase,tableTypes,systemObjects,exclusionPredicate,objectQualifiedNameDelegate)
		{
		}
		#endregion

        #region Overrides
		// Overridden. Now the collection is a dictionary keyed by the full name.
		protected override void AddObject(int tableType, IDbObject dbObject)
		{
			// Dictionary.Add throws on a repeated full name. CreateDataSource must have run first.
			ownerTables.Add(dbObject.FullName, dbObject);
		}

		// Overridden. Now the collection is a dictionary keyed by the full name.
		protected override void CreateDataSource()
		{
			this.ownerTables = new Dictionary<string, IDbObject>();
		}

		// Simply creates event information.
		protected override AsyncOperationEventArgs CreateDoneArgs()
		{
			// Completion args carry the dictionary of objects loaded so far.
			return new AsyncOperationEventArgs(this, ownerTables);
		}

		#endregion
	}
}
