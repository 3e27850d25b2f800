using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace FullTextIndexColumns
{
    internal class FullTextIndexColumnLoader : ExtendedPropertyReaderBase
    {
        readonly DbObjectType parentObjectType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FullTextIndexColumnLoader(DbObjectType parentType)
            : base(parentType | DbObjectType.Index, "FulltextIndexColumns_" + parentType)
        {
            parentObjectType = parentType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string version)
        {
            if (IsAzure())
                throw new System.NotSupportedException();

            return string.Format(
Is2005() ? FormatQuery(
@"SELECT
  SCHEMA_NAME(objects.schema_id) AS schema_name,
  objects.name AS parent_name,
  fullTextColumns.[name] AS column_name,
  index_columns.language_id AS language,
#if(is_2012)#
  index_columns.statistical_semantics,
#endif#
  columns.[name] AS type_column_name
FROM sys.fulltext_index_columns AS index_columns WITH (NOLOCK)
JOIN sys.columns AS fullTextColumns WITH (NOLOCK)
  ON index_columns.column_id = fullTextColumns.column_id AND index_columns.[object_id] = fullTextColumns.[object_id]
JOIN sys.objects AS objects WITH (NOLOCK)
  ON fullTextColumns.[object_id] = objects.[object_id]
LEFT JOIN sys.columns AS columns WITH (NOLOCK)
  ON columns.column_id = index_columns.type_column_id
  AND columns.[object_id] = fullTextColumns.[object_id]
JOIN sys.schemas AS schemas ON schemas.schema_id = objects.schema_id
WHERE
#if(is_backup)#
  RTRIM(objects.type) IN ({0})
#else#
  objects.type IN ({0})
#endif#
ORDER BY schemas.name, objects.name",
                new[] { GetParentNameParameter(), GetTableNameParameter() }) :
@"SELECT
  USER_NAME(tbl.uid) AS schema_name,
  tbl.name AS parent_name,
  cols.name AS column_name,
  cols.[language],
  type_cols.name AS type_column_name
FROM sysindexes AS si WITH (NOLOCK)
JOIN sysobjects AS tbl WITH (NOLOCK) ON si.id = tbl.id
JOIN dbo.syscolumns AS cols WITH (NOLOCK)
    ON COLUMNPROPERTY(si.id, cols.name, 'IsFulltextIndexed') <> 0 AND cols.id = si.id
LEFT JOIN dbo.syscolumns AS type_cols WITH (NOLOCK)
    ON COLUMNPROPERTY(si.id, type_cols.name, 'IsTypeForFullTextBlob') <> 0 AND type_cols.id = si.id
WHERE
  INDEXPROPERTY(si.id, si.name, 'IsFulltextKey') <> 0
  AND tbl.type = {0}
ORDER BY schema_name, tbl.name",
                CollectionQueryBase.GetTypeCodes(parentObjectType));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader r)
        {
            string schema = r.GetString(r.GetOrdinal("schema_name"));
            string name = r.GetString(r.GetOrdinal("parent_name"));
            string key = name;

            var parent = FindParentModel(key, name, schema);
            if (parent == null)
            {
                parent = FindSchemaModel(key, schema);
            }

            var model = (SqlFullTextIndexModel)parent;

            string columnName = r.GetString(r.GetOrdinal("column_name"));
            string typeColumnName = r.IsDBNull(r.GetOrdinal("type_column_name")) ? null : r.GetString(r.GetOrdinal("type_column_name"));
            string language = System.Convert.ToString(r.GetValue(r.GetOrdinal("language")), System.Globalization.CultureInfo.InvariantCulture);
            bool semantics = false;

            if (Is2012())
            {
                semantics = System.Convert.ToInt32(r.GetValue(r.GetOrdinal("statistical_semantics"))) != 0;
            }

            var columnRef = CreateChildReference(parent, columnName, DbObjectType.Column, "TargetColumns");
            IDbObjectReference typeColumnRef = null;
            if (!string.IsNullOrEmpty(typeColumnName))
            {
                typeColumnRef = CreateChildReference(parent, typeColumnName, DbObjectType.Column, "TargetTypeColumns");
            }

            var details = new FullTextIndexColumnDetails(columnRef, typeColumnRef, language, semantics);
            model.ColumnsDetails.Add(details);
        }
    }
}
