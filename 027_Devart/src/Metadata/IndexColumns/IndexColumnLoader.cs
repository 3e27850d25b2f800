/*
 * Loads the key, included and partitioning columns of the indexes on one parent object and
 * attaches them as column references to index models that were already loaded. The constructor
 * records the parent kind, which sets both the loader's object kinds and its name. GetQuery builds
 * a per-column query through sys.objects, or through sys.table_types for user table types. Read
 * puts each row's column into the right list of the matching index and records its sort direction.
 */
namespace Metadata.IndexColumns
{
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using NYFSDlq0ulxmo2R9oCt;

    internal class IndexColumnLoader : ChildObjectFetcher
    {
        /// <summary>
        /// The parent object kind, which selects the query variant and the type list placed in the
        /// query.
        /// </summary>
        private readonly DbObjectType parentType;

        /// <summary>
        /// The loader covers the parent kind combined with Index, and its name carries the parent
        /// kind; for example, DbObjectType.View gives the name IndexColumns_View.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IndexColumnLoader(DbObjectType parentType, string objectName, string schemaName)
            : base(parentType | DbObjectType.Index, "IndexColumns_" + parentType.ToString(), objectName, schemaName)
        {
            this.parentType = parentType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string parameter)
        {
            if (IsServer2005OrLater())
            {
                string schemaName = QuoteString(GetParentSchemaName());
                string objectName = QuoteString(GetParentObjectName());
                // User table types use their own query, which finds the type's indexes through
                // type_table_object_id in sys.table_types instead of matching a sys.objects row by
                // name.
                if (parentType != DbObjectType.UserTableType)
                {
                    // {0} takes the type list for the parent kind, {1} the object name and {2} the
                    // schema name. When the backup condition holds, o.type is trimmed before the
                    // IN test. Index_id 0, hypothetical indexes and column_id 0 are filtered out,
                    // and ordering by key_ordinal then index_column_id returns each index's
                    // columns in key order.
                    return string.Format(
                        ApplyQueryConditions(
                            "SELECT\r\n    schemas.name AS schema_name\r\n  , o.name AS object_name\r\n  , i.name AS index_n" +
                            "ame\r\n  , clmns.name AS column_name\r\n  , ic.is_descending_key AS is_descending\r\n  , CASE W" +
                            "HEN ic.partition_ordinal = 0 THEN 0 ELSE 1 END AS is_partitioning_column\r\n  , ic.is_included" +
                            "_column AS is_included_column\r\nFROM sys.objects o WITH(NOLOCK)\r\n  INNER JOIN (SELECT * FRO" +
                            "M sys.indexes WITH(NOLOCK) WHERE index_id > 0 AND is_hypothetical = 0) i ON i.object_id = o.o" +
                            "bject_id\r\n  INNER JOIN (SELECT * FROM sys.index_columns WITH(NOLOCK) WHERE column_id > 0) ic" +
                            " ON ic.index_id = CAST(i.index_id AS int) AND ic.object_id = i.object_id\r\n  INNER JOIN sys.c" +
                            "olumns clmns WITH(NOLOCK) ON clmns.object_id = ic.object_id AND clmns.column_id = ic.column_id" +
                            "\r\n  INNER JOIN sys.schemas schemas WITH(NOLOCK) ON o.schema_id = schemas.schema_id\r\nWHERE\r\n#" +
                            "if(is_backup)#\r\n  RTRIM(o.type) IN ({0})\r\n#else#\r\n  o.type IN ({0})\r\n#endif#\r\n  AND o.n" +
                            "ame = N{1}\r\n  AND schemas.name = N{2}\r\nORDER BY\r\n  schemas.name, o.name, i.name, i.index_" +
                            "id, ic.key_ordinal, ic.index_column_id",
                            new KeyValuePair<string, object>[] { GetBackupCondition() }), inrNc9y4MVf3h4Hjd8y.ObjectLoaderBase.GetTypeList(parentType), objectName,
                        schemaName);
                }

                return string.Format(
                    "SELECT\r\n    s.name AS schema_name\r\n  , t.name AS object_name\r\n  , i.name AS index_name\r" +
                    "\n  , clmns.name AS column_name\r\n  , ic.is_descending_key AS is_descending\r\n  , CASE WHEN ic.par" +
                    "tition_ordinal = 0 THEN 0 ELSE 1 END AS is_partitioning_column\r\n  , ic.is_included_column AS is_" +
                    "included_column\r\nFROM sys.table_types t WITH (NOLOCK)\r\n  INNER JOIN (SELECT * FROM sys.indexes WI" +
                    "TH (NOLOCK) WHERE index_id > 0 AND is_hypothetical = 0) i ON i.object_id = t.type_table_object_id\r" +
                    "\n  INNER JOIN (SELECT * FROM sys.index_columns WITH (NOLOCK) WHERE column_id > 0) ic ON ic.index_id" +
                    " = CAST(i.index_id AS int) AND ic.object_id = i.object_id\r\n  INNER JOIN sys.columns clmns WITH (N" +
                    "OLOCK) ON clmns.object_id = ic.object_id AND clmns.column_id = ic.column_id\r\n  INNER JOIN sys.sche" +
                    "mas s WITH (NOLOCK) ON t.schema_id = s.schema_id\r\nWHERE t.name = N{0} AND s.name = N{1}\r\nORDER B" +
                    "Y\r\n  s.name, t.name, i.name, i.index_id, ic.key_ordinal, ic.index_column_id",
                    objectName, schemaName);
            }

            // Servers before 2005 have no query, so asking for one throws.
            throw new System.NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            string objectName = reader.GetString(reader.GetOrdinal("object_name"));
            string indexName = reader.GetString(reader.GetOrdinal("index_name"));
            string columnName = reader.GetString(reader.GetOrdinal("column_name"));
            bool isDesc = reader.GetBoolean(reader.GetOrdinal("is_descending"));
            // The index is looked up under its parent object first, and as a schema-level index
            // only when that finds nothing.
            IDbObjectModel member = FindIndex(indexName, objectName, schemaName);
            if (member == null)
            {
                member = FindSchemaIndex(indexName, schemaName);
            }

            // Columns default to TargetColumns; a partitioning column is also added to
            // PartitionColumn and still falls through to TargetColumns.
            string targetList = "TargetColumns";
            if (IsServer2005OrLater())
            {
                if (reader.GetBoolean(reader.GetOrdinal("is_partitioning_column")))
                {
                    AddReference(member, columnName, DbObjectType.Column, "PartitionColumn");
                }
                else if (!(member is SqlColumnstoreIndexModel) && reader.GetBoolean(reader.GetOrdinal("is_included_column")))
                {
                    // On a rowstore index, is_included_column 1 sends the column to
                    // IncludedColumns and no sort order is set for it. Columnstore indexes keep
                    // such columns in TargetColumns.
                    targetList = "IncludedColumns";
                }
            }

            AddReference(member, columnName, DbObjectType.Column, targetList);
            // Sort direction is recorded only for TargetColumns entries on sortable indexes. It is
            // keyed by column name, so a repeated name overwrites the earlier direction.
            if (targetList == "TargetColumns" && member is ISortableObject sortableObject)
            {
                sortableObject.SortOrders[columnName] = isDesc ? SortDirection.Descending : SortDirection.Ascending;
            }
        }
    }
}
