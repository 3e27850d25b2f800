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

    /// <summary>The name of the database a model stands in: the first database among its parents, or null.</summary>
    public static string GetDatabaseName(IDbObjectModel model)
    {
      for (IDbObjectReference parent = model.Parent; parent != null; parent = parent.Parent)
        if (parent.Type == DbObjectType.Database)
          return parent.Name;
      return null;
    }

    /// <summary>
    /// The LCID of a language named in English ("English": 1033, "French": 1036, or a culture's full name
    /// such as "English (United Kingdom)"), or 0 for a name that no culture has.
    /// </summary>
    public static int GetLanguageIdByName(string name)
    {
      var cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures);
      var culture = cultures.FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
      if (culture == null || culture.LCID == 0x1000)
        return 0;
      // A language without a country stands for its default sublanguage (SUBLANG_DEFAULT, 1 << 10).
      return culture.IsNeutralCulture ? culture.LCID | 0x400 : culture.LCID;
    }
  }
}
