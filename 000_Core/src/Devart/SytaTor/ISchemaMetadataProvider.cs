using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>A database's metadata that lists its schemas (the schema box of a table destination).</summary>
  public interface ISchemaMetadataProvider : IDatabaseMetadataProvider
  {
    /// <summary>The database's schemas by name, or null where they can't be read; refresh reads them again.</summary>
    IDictionary<string, string> GetSchemas(bool refresh);
  }
}
