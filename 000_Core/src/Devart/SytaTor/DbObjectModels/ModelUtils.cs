using System;
using System.Linq;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// Rules on the names of the object model's objects.
  /// </summary>
  public static class ModelUtils
  {
    private static readonly string[] systemPrincipals = { "dbo", "guest", "sys", "INFORMATION_SCHEMA" };

    /// <summary>
    /// True for the principals that every SQL Server database holds (dbo, guest, sys,
    /// INFORMATION_SCHEMA) and for the server's certificate principals, named ##...##.
    /// </summary>
    public static bool IsSystemNamedPrincipal(string name)
    {
      if (string.IsNullOrEmpty(name))
        return false;
      return systemPrincipals.Contains(name, StringComparer.OrdinalIgnoreCase)
        || (name.Length > 4 && name.StartsWith("##") && name.EndsWith("##"));
    }
  }
}
