/*
 * Routes loading to one of two mappers, picked by the connection's location type, Server or
 * Script. Each mapper is resolved from the container by name and stored in a dictionary.
 * LoadComplete raised by either inner mapper is re-raised to this object's subscribers. A
 * connection whose location type has no mapper loads nothing.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;



namespace G6
{

	internal class CompositeDbObjectMapper : IDbObjectMapper
	{
		private Dictionary<LocationType, IDbObjectMapper> mappers = new Dictionary<LocationType, IDbObjectMapper>();

		public CompositeDbObjectMapper(IIocContainer container)
		{
			this.AddMapper(LocationType.Server, container.Resolve<IDbObjectMapper>("ServerMapper", new object[0]));
			this.AddMapper(LocationType.Script, container.Resolve<IDbObjectMapper>("ScriptMapper", new object[0]));
			return;
		}

		public void Load(IDbObjectSourceConnection connection)
		{
			IDbObjectMapper dbObjectMapper;
			if (this.mappers.TryGetValue(connection.Location.Type, out dbObjectMapper))
			{
				dbObjectMapper.Load(connection);
			}
			return;
		}

		public void Load(IList<IDbObjectModel> models, params string[] properties)
		{
		}

		public void Save(IList<IDbObjectModel> models, IList<IDbObjectModel> originalModels = null)
		{
			throw new NotSupportedException();
		}

		public event EventHandler<DbObjectLoadArgs> LoadComplete;

		private void AddMapper(LocationType locationType, IDbObjectMapper mapper)
		{
			// Dictionary.Add throws on a repeated location type, so each type holds exactly one
			// mapper.
			this.mappers.Add(locationType, mapper);
			mapper.LoadComplete += this.OnMapperLoadComplete;
			return;
		}

		/// <summary>
		/// The inner mapper stays as sender, so a subscriber can tell which source finished
		/// loading.
		/// </summary>
		private void OnMapperLoadComplete(object sender, DbObjectLoadArgs args)
		{
			if (this.LoadComplete != null)
			{
				this.LoadComplete(sender, args);
			}
			return;
		}
	}
}
