using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The owning (public) connection that the provider factory creates internal connections for:
  /// root of DbConnectionBase/DBPooling/CRConnection. It holds the parsed options of its
  /// connection string and the internal connection it has open.
  /// </summary>
  internal abstract class ConnectionContext : DbConnection
  {
    private ConnectionStringOptions options;
    private SchemaRequest internalConnection;

    internal ConnectionStringOptions GetOptions()
    {
      return options;
    }

    internal void SetOptions(ConnectionStringOptions value)
    {
      options = value;
    }

    internal SchemaRequest GetInternalConnection()
    {
      return internalConnection;
    }

    internal void SetInternalConnection(SchemaRequest value)
    {
      internalConnection = value;
    }
  }
}
