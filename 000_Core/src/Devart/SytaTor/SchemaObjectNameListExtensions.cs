using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>The name converter's ClearQuotes over the parts of a qualified name.</summary>
  public static class SchemaObjectNameListExtensions
  {
    /// <summary>Takes the quotes off each part in place, and answers the same list.</summary>
    public static IList<string> ClearQuotes(this ISchemaObjectNameConverter converter, IList<string> names)
    {
      if (names != null)
        for (int i = 0; i < names.Count; i++)
          names[i] = converter.ClearQuotes(names[i]);
      return names;
    }
  }
}
