using System;
using Devart.Shell;

namespace Devart.SytaTor.Utils
{
  /// <summary>Makes the name of a database connection fit for the connection list.</summary>
  public static class ConnectionNameUtils
  {
    /// <summary>
    /// The name trimmed, with the characters that a connection name may not hold (line breaks,
    /// tabs, '\' and '/', which separate the levels of a connection path) replaced by '_'. With
    /// unique set (a new connection), a number in brackets is added while another connection of
    /// the list holds the name.
    /// </summary>
    public static string Validate(string name, bool unique = false)
    {
      string result = (name ?? string.Empty).Trim();
      foreach (char c in new[] { '\r', '\n', '\t', '\\', '/' })
        result = result.Replace(c, '_');
      if (!unique)
        return result;
      IDataConnectionService connections = ServiceManager.TryGetService<IDataConnectionService>();
      string candidate = result;
      for (int n = 2; connections != null && IsTaken(connections, candidate); n++)
        candidate = result + " (" + n + ")";
      return candidate;
    }

    /// <summary>The connection's name as a dialog's title adds it (" - name"); empty without a connection.</summary>
    public static string GetDisplayName(IDataConnectionSupport connection)
    {
      return connection == null || string.IsNullOrEmpty(connection.Name) ? string.Empty : " - " + connection.Name;
    }

    private static bool IsTaken(IDataConnectionService connections, string name)
    {
      foreach (IDataConnection connection in connections)
        if (connection != null && string.Equals(connection.Name, name, StringComparison.CurrentCultureIgnoreCase))
          return true;
      return false;
    }
  }
}
