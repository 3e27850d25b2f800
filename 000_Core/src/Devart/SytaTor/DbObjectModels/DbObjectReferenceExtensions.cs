using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// What a reference names with its parents.
  /// </summary>
  public static class DbObjectReferenceExtensions
  {
    /// <summary>The names of the reference and of its parents, the outermost first ([server, database, schema, name]).</summary>
    public static IList<string> GetFullName(this IDbObjectReference reference)
    {
      var names = new List<string>();
      for (IDbObjectReference r = reference; r != null; r = r.Parent)
        names.Insert(0, r.Name);
      return names;
    }
  }
}
