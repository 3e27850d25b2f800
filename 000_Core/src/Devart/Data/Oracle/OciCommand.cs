namespace Devart.Data.Oracle
{
  /// <summary>
  /// The session of the provider's OCI mode (through the Oracle client library), which no file held: a
  /// ConnectionContext2 as the direct mode's OracleSession is (ArrayCollection hands it on as one). Its
  /// users (OciNativeValueReader, ArrayCollection, TemporaryLobStream, ChangeNotificationSubscription)
  /// also call its environment, service context, native session and dependency, which stand on the OCI
  /// layer (OciApi, OciEnvironment, DependencyBinding) that no file holds either; nothing creates an OCI
  /// session (OracleConnection opens the direct mode), so no kind of it is written.
  /// </summary>
  internal abstract class OciCommand : ConnectionContext2
  {
    protected OciCommand(OracleProviderBase provider) : base(provider)
    {
    }
  }
}
