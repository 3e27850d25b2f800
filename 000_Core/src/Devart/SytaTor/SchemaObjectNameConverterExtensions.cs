using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The short forms of ISchemaObjectNameConverter.Compare that the object model calls.
  /// </summary>
  public static class SchemaObjectNameConverterExtensions
  {
    public static int Compare(this ISchemaObjectNameConverter converter, string name1, string name2)
    {
      return converter.Compare(name1, name2, ValidateOptions.Comparison);
    }

    public static int Compare(this ISchemaObjectNameConverter converter, string name1, string name2, bool ignoreCase)
    {
      return converter.Compare(name1, name2, ignoreCase ? ValidateOptions.Comparison | ValidateOptions.IgnoreCase : ValidateOptions.Comparison);
    }

    /// <summary>Compares the names with their quotes taken off.</summary>
    public static int CompareUnquoted(this ISchemaObjectNameConverter converter, string name1, string name2)
    {
      return converter.Compare(converter.ClearQuotes(name1), converter.ClearQuotes(name2), ValidateOptions.Comparison);
    }
  }
}
