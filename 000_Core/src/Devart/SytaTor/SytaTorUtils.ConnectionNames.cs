using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Names of the connections of the connection list: no two connections hold the same name (compared without case).
  /// </summary>
  public static partial class SytaTorUtils
  {
    /// <summary>Whether no connection of the list other than the given one holds its name.</summary>
    public static bool IsUniqueConnectionName(IDataConnection connection)
    {
      return !IsConnectionNameTaken(connection, connection.Name);
    }

    /// <summary>The name, or while another connection than the given one (null: any) holds it, the name with a number in brackets.</summary>
    public static string MakeUniqueName(IDataConnection connection, string name)
    {
      string candidate = name ?? string.Empty;
      for (int n = 2; IsConnectionNameTaken(connection, candidate); n++)
        candidate = name + " (" + n + ")";
      return candidate;
    }

    private static bool IsConnectionNameTaken(IDataConnection connection, string name)
    {
      IDataConnectionService connections = ServiceManager.TryGetService<IDataConnectionService>();
      if (connections == null)
        return false;
      foreach (IDataConnection other in connections)
        if (other != null && other != connection && string.Equals(other.Name, name, StringComparison.CurrentCultureIgnoreCase))
          return true;
      return false;
    }
  }
}
