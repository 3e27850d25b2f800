using System.Text;
using Devart.Shell;

namespace Devart.SytaTor
{
  public static partial class SytaTorUtils
  {
    /// <summary>
    /// Writes the connections of the connection service to an error report, one a line: its name,
    /// provider and the connection string as it is shown (without the password).
    /// </summary>
    public static void GenerateConnectionsInfo(StringBuilder builder)
    {
      IDataConnectionService connections = ServiceManager.TryGetService<IDataConnectionService>();
      if (connections == null || connections.Count == 0)
        return;
      builder.AppendLine("Connections:");
      for (int i = 0; i < connections.Count; i++)
      {
        IDataConnection connection = connections[i];
        builder.AppendFormat("{0} ({1}): {2}", connection.Name, connection.Provider, connection.DisplayConnectionString).AppendLine();
      }
    }
  }
}
