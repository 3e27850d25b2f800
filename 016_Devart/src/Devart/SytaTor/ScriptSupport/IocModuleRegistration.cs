/*
 * Registers the script-based mappers, source connections and reference detector with the IoC
 * container builder. The two mappers and the two connections share an interface, so the string key
 * decides which one a caller gets.
 */
using Devart.Shell;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor.ScriptSupport
{
	[IocRegistration]
	public class IocModuleRegistration : IIocModuleRegistration
	{
		public void Register(IIocContainerBuilder builder)
		{
			builder.Register<ScriptObjectMapper, IObjectMapper>("ScriptMapper");
			builder.Register<ScriptObjectFolderMapper, IObjectMapper>("FolderMapper");
			builder.Register<ScriptSourceConnection, IDbObjectSourceConnection>("ScriptSource");
			builder.Register<ScriptFolderSourceConnection, IDbObjectSourceConnection>("FolderSource");
			builder.Register<Parsing.ReferenceDetector, IReferenceDetector>();
		}
	}
}
