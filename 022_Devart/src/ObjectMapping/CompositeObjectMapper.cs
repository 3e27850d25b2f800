using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;

namespace ObjectMapping
{
    /// <summary>
    /// Implements <see cref="IDbObjectMapper"/> for different types of <see cref="IDbObjectSourceConnection"/>
    /// </summary>
    internal class CompositeObjectMapper : IDbObjectMapper
    {
        /// <summary>
        /// Holds one mapper per location type; a connection whose type has no entry is ignored by
        /// Load.
        /// </summary>
        private readonly Dictionary<LocationType, IDbObjectMapper> _mappers = new Dictionary<LocationType, IDbObjectMapper>();

        public CompositeObjectMapper(IIocContainer container)
        {
            // Registration is done in the constructor, so both named mappers must already be
            // resolvable from the container when this mapper is created.
            RegisterMapper(LocationType.Server, container.Resolve<IDbObjectMapper>("ServerMapper"));
            RegisterMapper(LocationType.Script, container.Resolve<IDbObjectMapper>("ScriptMapper"));
        }

        /// <summary>
        /// Loads objects by connection instance with predefined parameters
        /// </summary>
        /// <param name="connection">Connection</param>
        public void Load(IDbObjectSourceConnection connection)
        {
            IDbObjectMapper mapper;
            // A location type with no registered mapper is skipped without raising an error, and
            // no LoadComplete event follows.
            if (_mappers.TryGetValue(connection.Location.Type, out mapper))
            {
                mapper.Load(connection);
            }
        }

        /// <summary>
        /// Loads objects
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="properties">Defines properties of objects for mapping. If empty, then all properties are mapped</param>
        public void Load(IList<IDbObjectModel> objects, params string[] properties)
        {
        }

        /// <summary>
        /// Saves objects
        /// </summary>
        /// <param name="originalObjects">Original objects</param>
        /// <param name="modifiedObjects">Modified objects</param>
        public void Save(IList<IDbObjectModel> originalObjects,
            IList<IDbObjectModel> modifiedObjects = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Is called when object has been loaded
        /// </summary>
        public event EventHandler<DbObjectLoadArgs> LoadComplete;

        /// <summary>
        /// Dictionary.Add throws on a duplicate type, so each location type can be registered only
        /// once.
        /// </summary>
        private void RegisterMapper(LocationType type, IDbObjectMapper mapper)
        {
            _mappers.Add(type, mapper);
            // Forwards the inner mapper's sender unchanged, so handlers see the server or script
            // mapper as the sender, not this composite.
            mapper.LoadComplete += (s, e) => { if (LoadComplete != null) LoadComplete(s, e); };
        }
    }
}
