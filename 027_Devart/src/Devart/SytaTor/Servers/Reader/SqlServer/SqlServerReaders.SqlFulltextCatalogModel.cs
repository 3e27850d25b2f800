/*
 * Fetches one full-text catalog by the name given to the constructor and maps it to a
 * SqlFullTextCatalogModel. Older metadata offers only the name and path. With
 * SqlServerMetadataProvider2008 the query also returns accent sensitivity, the default flag, the
 * owner and the filegroup, and Read reads those extra columns only under the same flag.
 */
using System;
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Servers.Reader.SqlServer
{
  partial class SqlServerReaders
  {
    internal class FulltextCatalogModelReader : ModelReaderBaseEmpty
    {
      string fullTextCatalogName;

      public FulltextCatalogModelReader(string fullTextCatalogName)
        : base("FulltextCatalog")
      {
        this.fullTextCatalogName = fullTextCatalogName;
      }

      /// <summary>
      /// The catalog name comes from the constructor field, not from the objectName argument.
      /// </summary>
      public override string GetQuery(string objectName)
      {
        String query = @"SELECT
  [name],
  [path]
FROM sysfulltextcatalogs AS fc WITH (NOLOCK)
WHERE fc.[name] = N{0}
ORDER BY fc.[name]";

        // Filegroup and owner come from LEFT JOINs, so either can be NULL.
        if (SqlServerMetadataProvider2008)
          query = @"SELECT
  fc.[name],
  fc.is_accent_sensitivity_on AS accent_sensitivity,
  fc.[path],
  fc.is_default,
  p.name as owner,
  ds.[name] AS filegroup
FROM sys.fulltext_catalogs fc WITH (NOLOCK)
LEFT JOIN sys.data_spaces ds WITH (NOLOCK) ON fc.data_space_id = ds.data_space_id
LEFT JOIN sys.database_principals p WITH (NOLOCK) ON fc.principal_id = p.principal_id
WHERE fc.[name] = N{0}
ORDER BY fc.[name]";

        return String.Format(
          query,
          EscapeLiteral(fullTextCatalogName));
      }

      public override void Read(IDataReader reader)
      {
        var model = new SqlFullTextCatalogModel(new ObjectModelName(Context.NameConverter), CreateObjectReference());
        Read(model, reader);
        // A NULL path becomes a null InPath instead of an exception from GetString.
        model.InPath = reader.IsDBNull(reader.GetOrdinal("path")) ? null : reader.GetString(reader.GetOrdinal("path"));
        // These columns exist only in the 2008 query. Reading them under the same flag avoids
        // GetOrdinal failing on the legacy result set.
        if (SqlServerMetadataProvider2008)
        {
          model.AccentSensitivity =  reader.GetBoolean(reader.GetOrdinal("accent_sensitivity"));
          model.IsDefault = reader.GetBoolean(reader.GetOrdinal("is_default"));
          model.FileGroup = reader.IsDBNull(reader.GetOrdinal("filegroup")) ? null : reader.GetString(reader.GetOrdinal("filegroup"));
        }
      }
    }
  }
}
