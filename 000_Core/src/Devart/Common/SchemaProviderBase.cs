using System.Data;
using System.Data.Common;
using System.IO;

namespace Devart.Common
{
  /// <summary>
  /// Base of the providers' metadata (GetSchema) providers (SQLiteMetaDataProvider). The
  /// provider's metadata description comes as a stream with the provider's name and version;
  /// the base knows no collection and answers null for every one, the provider's override
  /// builds the tables.
  /// </summary>
  internal class SchemaProviderBase
  {
    public SchemaProviderBase(Stream stream, string providerName, string version)
    {
    }

    /// <summary>The table of collection collectionName filtered by restrictions, or null.</summary>
    public virtual DataTable GetSchema(DbConnection connection, SchemaRequest request, string collectionName, string[] restrictions)
    {
      return null;
    }
  }
}
