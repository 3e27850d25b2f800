/*
 * Registers the repository, the server object mapper, the server source connection (keyed
 * "ServerSource") and the UID generator against the interfaces other code resolves.
 */
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Describe;
using Devart.SytaTor.Repository.Describe;
using Devart.Shell;

namespace Devart.SytaTor.Repository
{
	[IocRegistration]
	public class IocModuleRegistration : IIocModuleRegistration
	{
		#region IIocModuleRegistration Members

		public void Register(IIocContainerBuilder parent)
		{
			// The repository's constructor also resolves IDbObjectBinder and
			// ISchemaObjectNameConverter from the container.
			parent.Register<DbObjectRepository, IObjectRepository>();
			parent.Register<ServerObjectMapper, IServerObjectMapper>();		
			parent.Register<ServerObjectSourceConnection, IDbObjectSourceConnection>("ServerSource");
			parent.Register<DbObjectUIDGenerator, IDbObjectUIDGenerator>(); // the UIDs the repository keys its objects by
		}
		#endregion
	}
}
