/*
 * Loads database objects from an object repository into one flat list for source control. Fill
 * must run first: it fills the repository, then walks each database root whose name matches the
 * configured one, or every database when no name is given. For each database it converts the
 * models to objects and collects database-level members, schemas and their contents. A predicate
 * drops system objects, and each kept child is linked to its database object. When a decryptor is
 * registered, the collected objects are passed to it. DbObjects returns null until Fill has run,
 * and Dispose releases the repository.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SourceControl
{
	using IDbObjectTransformer = Devart.SytaTor.DbObjects.IDbObjectTransformer;

	internal class SourceControlRepository : ISourceControlRepository, IDisposable
	{
		private readonly IIocContainer _container;
		private IObjectRepository _repository;
		private IList<IDbObject> _dbObjects;

		private readonly IServerInformation _serverInformation;
		private readonly string _databaseName;

		public SourceControlRepository(IIocContainer container, IObjectRepository repository, IServerInformation serverInformation, string databaseName)
		{
			_container = container;
			_repository = repository;
			_serverInformation = serverInformation;
			_databaseName = databaseName;
		}

		public void Dispose()
		{
			if (_repository != null)
			{
				_repository.Dispose();
				_repository = null;
			}
		}

		public IEnumerable<IDbObject> DbObjects
		{
			get { return _dbObjects; }
		}

		public void Fill(IProgress progress = null)
		{
			_repository.Fill(progress);
			_dbObjects = GetDbObjects();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IList<IDbObject> GetDbObjects()
		{
			Tracer.WriteInfoLine(@"Source Control ComparisonUtils.GetDbObjects is started");

			List<IDbObject> result = new List<IDbObject>();
			
			var objectNameConverter = _container.Resolve<ISchemaObjectNameConverter>();
			IDbObjectTransformer dboTransformer = _container.Resolve<IDbObjectTransformer>();
			var systemObjectRemover = _container.Resolve<ISystemObjectRemover>().CreateSystemObjectRemover();
			foreach (var databaseModel in _repository.GetRootObjects(DbObjectType.Database))
			{
				// Names are matched through the schema name converter, so its rules decide what
				// counts as equal; a null name keeps every database.
				if (_databaseName != null && objectNameConverter.Compare(databaseModel.Name, _databaseName) != 0)
					continue;

				var database = dboTransformer.ToDbObjectFromModel(_container, databaseModel, _serverInformation);

				GetDatabaseMembers(databaseModel, database, result, _container, _serverInformation, dboTransformer, systemObjectRemover);
				GetSchemaMembers(databaseModel, database, result, _container, _serverInformation, dboTransformer, systemObjectRemover);

				// The decryptor gets the whole result list, which by now also holds objects from
				// databases processed earlier.
				if (_container.IsRegistered<ISourceObjectDecryptor>() && database.ConnectionSupport != null)
				{
					_container.Resolve<ISourceObjectDecryptor>().DecryptObjects(database.Name, result, database.ConnectionSupport);
				}
			}

			Tracer.WriteInfoLine(@"Source Control ComparisonUtils.GetDbObjects is done");
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetDatabaseMembers(IDbObjectModel databaseModel, IDbObject database, List<IDbObject> result, IIocContainer container, IServerInformation serverInformation, IDbObjectTransformer dboTransformer, Predicate<IDbObject> systemObjectRemover)
		{
			// Mask of the member types that are read straight from the database model, outside any
			// schema.
			DbObjectType DatabaseObjectTypes =
				DbObjectType.Trigger | DbObjectType.Assembly | DbObjectType.FulltextCatalog |
				DbObjectType.MessageType | DbObjectType.Queue | DbObjectType.Contract |
				DbObjectType.Service | DbObjectType.Route | DbObjectType.RemoteServiceBinding |
				DbObjectType.EventNotification | DbObjectType.FulltextStoplist | DbObjectType.PartitionScheme |
				DbObjectType.PartitionFunction | DbObjectType.User |
				DbObjectType.ApplicationRole | DbObjectType.DatabaseRole |
				DbObjectType.SearchPropertyList | DbObjectType.BrokerPriority |
				DbObjectType.ColumnMasterKey | DbObjectType.ColumnEncryptionKey;
			
			foreach (var dboModel in databaseModel.Members.GetMembersByMask(DatabaseObjectTypes))
			{
				var childDbObject = dboTransformer.ToDbObjectFromModel(container, dboModel, serverInformation);

				// A null remover keeps every object; an object the predicate returns true for is
				// skipped before it is linked to the database.
				if (systemObjectRemover != null && systemObjectRemover(childDbObject))
					continue;

				((DbObject)childDbObject).Database = database;
				result.Add(childDbObject);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetSchemaMembers(IDbObjectModel databaseModel, IDbObject database, List<IDbObject> result, IIocContainer container, IServerInformation serverInformation, IDbObjectTransformer dboTransformer, Predicate<IDbObject> systemObjectRemover)
		{
			foreach (var child in databaseModel.Members.GetMembersOfType(DbObjectType.Schema))
			{
				var schemaDbObject = dboTransformer.ToDbObjectFromModel(container, child, serverInformation);

				// A removed schema is still walked, so its children that are not system objects
				// stay in the result.
				if (systemObjectRemover == null || !systemObjectRemover(schemaDbObject))
					result.Add(schemaDbObject);

				// Starts from All and flips off extended properties, triggers, unique keys,
				// indexes and columns. Schema-level reads therefore skip triggers, which the
				// database-level mask includes.
				DbObjectType SchemaObjectTypes =
					DbObjectType.All ^ DbObjectType.ExtendedProperty ^ DbObjectType.Trigger ^
					DbObjectType.UniqueKey ^ DbObjectType.Index ^ DbObjectType.Column;
				foreach (var dboModel in child.Members.GetMembersByMask(SchemaObjectTypes))
				{
					var childDbObject = dboTransformer.ToDbObjectFromModel(container, dboModel, serverInformation);

					if (systemObjectRemover != null && systemObjectRemover(childDbObject))
						continue;

					((DbObject)childDbObject).Database = database;
					result.Add(childDbObject);
				}
			}
		}
	}
}
