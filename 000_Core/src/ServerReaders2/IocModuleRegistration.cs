using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Describe;

namespace ServerReaders2
{
  /// <summary>
  /// Puts 021's server reader provider in the SQL Server provider's container under the names the source control
  /// resolves it by: "SourceControlServerReaderProvider" (the readers of a linked database's describe) and
  /// "ServerReaderProvider" (the server model its folder source starts from); and the remover of system objects that
  /// the source control's repository asks the same container for; and a link's options, which its document resolves there.
  /// </summary>
  [IocRegistration(ContainerId = Constants.SqlProviderIdString)]
  public class IocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.Register<ServerReaderProvider, IServerReaderProvider>("SourceControlServerReaderProvider");
      builder.Register<ServerReaderProvider, IServerReaderProvider>("ServerReaderProvider");
      builder.Register<Devart.SytaTor.SourceControl.SqlServer.SystemObjectRemover, Devart.SytaTor.SourceControl.ISystemObjectRemover>();
      builder.Register<Devart.SytaTor.SourceControl.SqlServer.SqlSourceControlOptions, Devart.SytaTor.SourceControl.ISourceControlOptions>();
    }
  }
}
