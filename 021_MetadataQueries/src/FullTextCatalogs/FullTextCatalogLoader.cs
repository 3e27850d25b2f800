/*
 * Loads full-text catalogs into SqlFullTextCatalogModel objects. Where Is2005 holds, the query
 * reads the catalog views and joins in filegroup and owner. Otherwise it reads
 * sysfulltextcatalogs, which yields only name and path. Read fills common fields through the
 * inherited Read(model, r) and then sets the catalog-specific ones.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace FullTextCatalogs
{
    using AuthorizableQueries;
    internal class FullTextCatalogLoader : AuthorizableQueryBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FullTextCatalogLoader()
             : base("FulltextCatalog")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string version)
        {
            if (Is2005())
                return
@"SELECT
  fc.[name],
  fc.is_accent_sensitivity_on AS accent_sensitivity,
  fc.[path],
  fc.is_default,
  p.name as owner,
  ds.[name] AS filegroup
FROM sys.fulltext_catalogs fc WITH (NOLOCK)
LEFT JOIN sys.data_spaces ds WITH (NOLOCK) ON fc.data_space_id = ds.data_space_id
LEFT JOIN sys.database_principals p WITH (NOLOCK) ON fc.principal_id = p.principal_id
ORDER BY fc.[name]";

            return
@"SELECT
  [name],
  [path]
FROM sysfulltextcatalogs AS fc WITH (NOLOCK)
ORDER BY fc.[name]";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader r)
        {
            var model = new SqlFullTextCatalogModel(new ObjectModelName(Context.NameConverter), GetModelContext());
            Read(model, r);
            // path may be NULL, and then InPath stays null.
            model.InPath = r.IsDBNull(r.GetOrdinal("path")) ? null : r.GetString(r.GetOrdinal("path"));

            // The older query has no accent_sensitivity, is_default or filegroup columns, so the
            // same Is2005 check that chose the query guards reading them. GetOrdinal on a missing
            // column would throw.
            if (Is2005())
            {
                model.AccentSensitivity = r.GetBoolean(r.GetOrdinal("accent_sensitivity"));
                model.IsDefault = r.GetBoolean(r.GetOrdinal("is_default"));
                model.FileGroup = r.IsDBNull(r.GetOrdinal("filegroup")) ? null : r.GetString(r.GetOrdinal("filegroup"));
            }
        }
    }
}
