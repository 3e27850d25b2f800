/*
 * Attaches columns to index models that are already in the loading context, reading one row per
 * index column from a catalog query. The constructor registers the reader for one owner type.
 * GetQuery picks the query text, and Read takes one row and adds a column reference to the
 * matching index, with its role and, for key columns, its sort direction. Both queries order by
 * key_ordinal and then index_column_id, so each index's columns arrive in key order.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

namespace SqlServerIndexes {
  internal class IndexColumnsLoader : ExtendedPropertyReaderBase {
    private readonly DbObjectType targetType;

    /// <summary>
    /// The base receives objectType OR'ed with DbObjectType.Index and a name such as
    /// IndexColumns_UserTableType, so each owner type gets its own reader name. targetType keeps
    /// the plain owner type, which chooses the query.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IndexColumnsLoader(DbObjectType objectType): base(objectType | DbObjectType.Index, "IndexColumns_" + objectType) {
      this.targetType = objectType;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string schemaName) {
      // Table types are reached through sys.table_types joined on type_table_object_id. Any other
      // owner type reads sys.objects filtered by the type code(s) from GetSqlValueOfType, placed
      // into {0}, and the is_backup directive switches that filter to RTRIM(o.type). Both queries
      // drop index_id 0 rows and hypothetical indexes.
      if (this.IsVersion9OrLater())
        return string.Format(this.PrepareQuery(this.targetType == DbObjectType.UserTableType ? "SELECT\r\n    s.name AS schema_name\r\n  , t.name AS object_name\r\n  , i.name AS index_name\r\n  , clmns.name AS column_name\r\n  , ic.is_descending_key AS is_descending\r\n  , CASE WHEN ic.partition_ordinal = 0 THEN 0 ELSE 1 END AS is_partitioning_column\r\n  , ic.is_included_column AS is_included_column\r\nFROM sys.table_types t WITH (NOLOCK)\r\n  INNER JOIN (SELECT * FROM sys.indexes WITH (NOLOCK) WHERE index_id > 0 AND is_hypothetical = 0) i ON i.object_id = t.type_table_object_id\r\n  INNER JOIN (SELECT * FROM sys.index_columns WITH (NOLOCK) WHERE column_id > 0) ic ON ic.index_id = CAST(i.index_id AS int) AND ic.object_id = i.object_id\r\n  INNER JOIN sys.columns clmns WITH (NOLOCK) ON clmns.object_id = ic.object_id AND clmns.column_id = ic.column_id\r\n  INNER JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id\r\nORDER BY\r\n  s.name, t.name, i.name, i.index_id, ic.key_ordinal, ic.index_column_id" : "SELECT\r\n    schemas.name AS schema_name\r\n  , o.name AS object_name\r\n  , i.name AS index_name\r\n  , clmns.name AS column_name\r\n  , ic.is_descending_key AS is_descending\r\n  , CASE WHEN ic.partition_ordinal = 0 THEN 0 ELSE 1 END AS is_partitioning_column\r\n  , ic.is_included_column AS is_included_column\r\nFROM sys.objects o WITH(NOLOCK)\r\n  INNER JOIN (SELECT * FROM sys.indexes WITH(NOLOCK) WHERE index_id > 0 AND is_hypothetical = 0) i ON i.object_id = o.object_id\r\n  INNER JOIN (SELECT * FROM sys.index_columns WITH(NOLOCK) WHERE column_id > 0) ic ON ic.index_id = CAST(i.index_id AS int) AND ic.object_id = i.object_id\r\n  INNER JOIN sys.columns clmns WITH(NOLOCK) ON clmns.object_id = ic.object_id AND clmns.column_id = ic.column_id\r\n  INNER JOIN sys.schemas schemas WITH(NOLOCK) ON o.schema_id = schemas.schema_id\r\nWHERE\r\n#if(is_backup)#\r\n  RTRIM(o.type) IN ({0})\r\n#else#\r\n  o.type IN ({0})\r\n#endif#\r\nORDER BY\r\n  schemas.name, o.name, i.name, i.index_id, ic.key_ordinal, ic.index_column_id", new KeyValuePair<string, object>[] { this.GetIsBackupDirective() }), (object) CollectionQueryBase.GetSqlValueOfType(this.targetType));
      // Servers for which IsVersion9OrLater is false get no query from this reader.
      throw new NotSupportedException();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader dataReader) {
      string schemaName = dataReader.GetString(dataReader.GetOrdinal("schema_name"));
      string objectName = dataReader.GetString(dataReader.GetOrdinal("object_name"));
      string indexName = dataReader.GetString(dataReader.GetOrdinal("index_name"));
      string columnName = dataReader.GetString(dataReader.GetOrdinal("column_name"));
      bool isDescending = dataReader.GetBoolean(dataReader.GetOrdinal("is_descending"));
      // The index is matched first by index, table and schema name; if that returns null, by index
      // and schema name alone.
      IDbObjectModel target = this.FindIndexModelByTableName(indexName, objectName, schemaName);
      if (target == null)
        target = this.FindIndexModelByTableName(indexName, schemaName);
      string reference = "TargetColumns";
      if (this.IsVersion9OrLater()) {
        // A partitioning column gets a PartitionColumn reference and also a TargetColumns
        // reference, because reference is left unchanged. Included columns of a columnstore index
        // stay in TargetColumns instead of IncludedColumns.
        if (dataReader.GetBoolean(dataReader.GetOrdinal("is_partitioning_column")))
          this.AddReference(target, columnName, DbObjectType.Column, "PartitionColumn");
        else if (!(target is SqlColumnstoreIndexModel) && dataReader.GetBoolean(dataReader.GetOrdinal("is_included_column")))
          reference = "IncludedColumns";
      }
      this.AddReference(target, columnName, DbObjectType.Column, reference);
      // A sort direction is stored only for TargetColumns on sortable targets. For example, a row
      // with is_descending = 1 for column Price sets SortOrders["Price"] to Desc.
      if (!(reference == "TargetColumns") || !(target is ISortableObject))
        return;
      (target as ISortableObject).SortOrders[columnName] = !isDescending ? SortDirection.Asc : SortDirection.Desc;
    }
  }
}
