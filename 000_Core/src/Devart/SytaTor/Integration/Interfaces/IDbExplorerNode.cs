namespace Devart.SytaTor.Integration.Interfaces
{
  /// <summary>
  /// A node of the host's (SSMS) object explorer as the add-ins (024, 029, 030) read it: the server instance, the
  /// database, and the connection behind it. The host hands it in (selected node, drag and drop).
  /// </summary>
  public interface IDbExplorerNode
  {
    string InstanceName { get; }

    string DatabaseName { get; }

    bool IsDatabaseNode { get; }

    string ConnectionString { get; }

    string User { get; }

    string Password { get; }
  }
}
