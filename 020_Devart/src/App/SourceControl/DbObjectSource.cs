/*
 * Loads database objects from a repository and turns them into a flat list of IDbObject. Execute
 * first fills the repository and then builds the list, so GetDbObjects returns null until Execute
 * has run. For each matching database root, it adds database-level members, then each schema and
 * that schema's members. An optional system-object predicate from the container filters out
 * objects, and every member added gets its Database set to its database.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Repository;
using Devart.SytaTor.SourceControl;
using Devart.Shell;
using Devart.Shell.Common;
using hfiht1jxG80V87xpca;

namespace App.SourceControl
{
    internal class DbObjectSource : IObjectLoader, IDisposable
    {
        private IIocContainer container;

        private IObjectRepository repository;

        /// <summary>
        /// Null until Execute runs, and replaced by a new list on each later Execute.
        /// </summary>
        private IList<IDbObject> dbObjects;

        private IServerInformation serverInformation;

        /// <summary>
        /// When null, every database root in the repository is loaded; otherwise only roots whose
        /// names match it.
        /// </summary>
        private string databaseName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DbObjectSource(IIocContainer container, IObjectRepository repository, IServerInformation serverInformation, string databaseName)
        {
            this.container = container;
            this.repository = repository;
            this.serverInformation = serverInformation;
            this.databaseName = databaseName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Disposes the repository once and sets it to null; Execute cannot be used after this.
            if (repository != null)
            {
                ((IDisposable)repository).Dispose();
                repository = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IDbObject> GetDbObjects()
        {
            return dbObjects;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(IProgress progress = null)
        {
            // The repository must be filled before the load below, because LoadDbObjects reads its
            // root objects.
            repository.Fill(progress);
            dbObjects = LoadDbObjects();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<IDbObject> LoadDbObjects()
        {
            Tracer.WriteInfoLine("Source Control ComparisonUtils.GetDbObjects is started");
            List<IDbObject> list = new List<IDbObject>();
            ISchemaObjectNameConverter nameConverter = container.Resolve<ISchemaObjectNameConverter>();
            IDbObjectTransformer transformer = container.Resolve<IDbObjectTransformer>();
            // A predicate that returns true for objects to drop; the Add methods also accept a
            // null predicate and then keep every object.
            Predicate<IDbObject> remover = container.Resolve<ISystemObjectRemover>().CreateSystemObjectRemover();
            foreach (IDbObjectModel rootObject in repository.GetRootObjects(DbObjectType.Database))
            {
                // The name comparison goes through the schema name converter with fixed options,
                // so the match follows that converter's rules and not plain string equality.
                if (databaseName == null || nameConverter.Compare(rootObject.Name, databaseName, (ValidateOptions)40) == 0)
                {
                    // The database object is only passed on as the owner of its members and is not
                    // itself added to the list.
                    IDbObject database = transformer.ToDbObjectFromModel(container, rootObject, serverInformation);
                    AddDatabaseMembers(rootObject, database, list, container, serverInformation, transformer, remover);
                    AddSchemaMembers(rootObject, database, list, container, serverInformation, transformer, remover);
                }
            }

            Tracer.WriteInfoLine("Source Control ComparisonUtils.GetDbObjects is done");
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddDatabaseMembers(IDbObjectModel databaseModel, IDbObject database, List<IDbObject> dbObjects, IIocContainer container, IServerInformation serverInformation, IDbObjectTransformer transformer, Predicate<IDbObject> removerPredicate)
        {
            // Only the kinds in this mask are taken from the database level; schema-scoped objects
            // are collected in AddSchemaMembers.
            DbObjectType mask = DbObjectType.Trigger | DbObjectType.Assembly | DbObjectType.FulltextCatalog | DbObjectType.MessageType | DbObjectType.Queue | DbObjectType.Contract | DbObjectType.Service | DbObjectType.Route | DbObjectType.RemoteServiceBinding | DbObjectType.EventNotification | DbObjectType.FulltextStoplist | DbObjectType.PartitionScheme | DbObjectType.PartitionFunction | DbObjectType.User | DbObjectType.ApplicationRole | DbObjectType.DatabaseRole | DbObjectType.SearchPropertyList | DbObjectType.BrokerPriority;
            foreach (IDbObjectModel member in databaseModel.Members.GetMembersByMask(mask))
            {
                IDbObject dbObject = transformer.ToDbObjectFromModel(container, member, serverInformation);
                if (removerPredicate == null || !removerPredicate(dbObject))
                {
                    ((DbObject)(object)dbObject).Database = database;
                    dbObjects.Add(dbObject);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSchemaMembers(IDbObjectModel databaseModel, IDbObject database, List<IDbObject> dbObjects, IIocContainer container, IServerInformation serverInformation, IDbObjectTransformer transformer, Predicate<IDbObject> removerPredicate)
        {
            foreach (IDbObjectModel schema in databaseModel.Members.GetMembersOfType(DbObjectType.Schema))
            {
                IDbObject dbObject = transformer.ToDbObjectFromModel(container, schema, serverInformation);
                // The schema itself is added without setting its Database, unlike its members and
                // the database-level members.
                if (removerPredicate == null || !removerPredicate(dbObject))
                {
                    dbObjects.Add(dbObject);
                }

                // XOR with All removes the ExtendedProperty and Trigger flags, so these two kinds
                // are skipped under schemas while every other type is taken.
                DbObjectType schemaMemberMask = DbObjectType.All ^ DbObjectType.ExtendedProperty ^ DbObjectType.Trigger;
                // Members are still walked when the schema itself was filtered out, so a member of
                // a dropped schema can still appear in the list.
                foreach (IDbObjectModel member in schema.Members.GetMembersByMask(schemaMemberMask))
                {
                    dbObject = transformer.ToDbObjectFromModel(container, member, serverInformation);
                    if (removerPredicate == null || !removerPredicate(dbObject))
                    {
                        ((DbObject)(object)dbObject).Database = database;
                        dbObjects.Add(dbObject);
                    }
                }
            }
        }
    }
}
