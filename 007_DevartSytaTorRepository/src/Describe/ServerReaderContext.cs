/*
 * Holds the shared state of one describe pass: the readers, root models keyed by object type,
 * collections that readers publish under their names for readers that depend on them, and the
 * resulting models. ServerObjectMapper fills a context before the readers run and returns its
 * Models afterwards, and AddReader links each reader back to the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;

namespace Devart.SytaTor.Repository.Describe
{
    public class ServerReaderContext : IServerReaderContext
    {
        private List<IServerReader> readers;
        private Dictionary<DbObjectType, IDbObjectModel> rootModels;
        /// <summary>
        /// Keyed first by reader name, then by object type; SetCollection fills it and
        /// GetCollection searches it.
        /// </summary>
        private Dictionary<string, IDictionary<DbObjectType, IDescribeModelCollection>> modelCollections;
        private List<IDbObjectModel> models;

        public ServerReaderContext(IIocContainer container)
        {
            readers = new List<IServerReader>();
            rootModels = new Dictionary<DbObjectType, IDbObjectModel>();
            modelCollections = new Dictionary<string, IDictionary<DbObjectType, IDescribeModelCollection>>();
            models = new List<IDbObjectModel>();
            NameConverter = container.Resolve<ISchemaObjectNameConverter>();
            UidGenerator = container.Resolve<IDbObjectUIDGenerator>();
            // The source and type helpers are optional and stay null when not registered, while
            // the name converter and UID generator are always resolved.
            SourceHelper = container.IsRegistered<ISourceHelper>() ? container.Resolve<ISourceHelper>() : null;
            TypeHelper = container.IsRegistered<IDataTypeHelper>() ? container.Resolve<IDataTypeHelper>() : null;
        }

        #region Public Properties

        public ModelLoadUpInfo Info { get; internal set; }

        public IServerInformation ServerInfo { get; set; }

        public ISchemaObjectNameConverter NameConverter { get; private set; }

        public string DefaultDatabase { get; set; }

        public IDbObjectUIDGenerator UidGenerator { get; private set; }

        public ISourceHelper SourceHelper { get; private set; }

        public IDataTypeHelper TypeHelper { get; private set; }

        public IPropertiesCache PropertiesCache { get; set; }

        public IDbObjectModel Parent { get { return Info.Model; } }

        /// <summary>
        /// Returns a read-only wrapper; readers are added through AddReader so that their Context
        /// is set.
        /// </summary>
        public IList<IServerReader> Readers { get { return readers.AsReadOnly(); } }

        public IList<IDbObjectModel> Models { get { return models; } }
        #endregion

        #region Public Methods

        public void AddModel(IDbObjectModel model)
        {
            // The UID is generated before the model is stored, so every model added this way has
            // one.
            model.UID = UidGenerator.Generate(model, null);
            models.Add(model);
        }

        public void AddReader(IServerReader reader)
        {
            readers.Add(reader);
            reader.Context = this;
        }

        public string GetDatabaseName()
        {
            IDbObjectModel db = GetRootModel(DbObjectType.Database);
            return db == null ? DefaultDatabase : db.Name;
        }

        public void SetRootModel(IDbObjectModel model)
        {
            // A later call for the same type replaces the earlier root.
            this.rootModels[model.Type] = model;
        }

        public IDbObjectModel GetRootModel(DbObjectType type)
        {
            IDbObjectModel model;
            return rootModels.TryGetValue(type, out model) ? model : null;
        }

        public void SetCollection(IServerReader reader, 
            IDictionary<DbObjectType, IDescribeModelCollection> collection)
        {
            // The first collection stored for a reader name is kept, and later ones are ignored.
            if (!modelCollections.ContainsKey(reader.Name))
                modelCollections[reader.Name] = collection;
        }

        public IDescribeModelCollection GetCollection(IServerReader reader, DbObjectType type)
        {
            foreach (var pair in modelCollections)
            {
                IDescribeModelCollection coll;
                // Searches only collections of readers named in this reader's DependsOn and
                // returns the first match found while enumerating the dictionary, so DependsOn
                // order does not decide between two dependencies that hold the same type.
                if (reader.DependsOn.Contains(pair.Key) && pair.Value.TryGetValue(type, out coll))
                    return coll;
            }
            return null;
        }
        #endregion Public Methods
    }
}
