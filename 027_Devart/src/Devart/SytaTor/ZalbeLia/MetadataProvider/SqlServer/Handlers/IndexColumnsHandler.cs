using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.ZalbeLia.MetadataProvider.SqlServer.Handlers
{
  class IndexColumnsHandler : BackupSupportHandler
  {
    private readonly DbObjectType objectType;
    public IndexColumnsHandler(DbObjectType type, string name, string schemaName)
      : base(type | DbObjectType.Index, "IndexColumns_" + type.ToString(), name, schemaName)
    {
      objectType = type;
    }

    public override string GetQuery(string catalogName)
    {
      if(IsYukon())
      {
        string nameForQuery = QuoteString(GetName());
        string schemaForQuery = QuoteString(GetSchemaName());
        if(objectType != DbObjectType.UserTableType)
        {
          return string.Format(ApplyConditions(@"SELECT
    schemas.name AS schema_name
  , o.name AS object_name
  , i.name AS index_name
  , clmns.name AS column_name
  , ic.is_descending_key AS is_descending
  , CASE WHEN ic.partition_ordinal = 0 THEN 0 ELSE 1 END AS is_partitioning_column
  , ic.is_included_column AS is_included_column
FROM sys.objects o WITH(NOLOCK)
  INNER JOIN (SELECT * FROM sys.indexes WITH(NOLOCK) WHERE index_id > 0 AND is_hypothetical = 0) i ON i.object_id = o.object_id
  INNER JOIN (SELECT * FROM sys.index_columns WITH(NOLOCK) WHERE column_id > 0) ic ON ic.index_id = CAST(i.index_id AS int) AND ic.object_id = i.object_id
  INNER JOIN sys.columns clmns WITH(NOLOCK) ON clmns.object_id = ic.object_id AND clmns.column_id = ic.column_id
  INNER JOIN sys.schemas schemas WITH(NOLOCK) ON o.schema_id = schemas.schema_id
WHERE
#if(is_backup)#
  RTRIM(o.type) IN ({0})
#else#
  o.type IN ({0})
#endif#
  AND o.name = N{1}
  AND schemas.name = N{2}
ORDER BY
  schemas.name, o.name, i.name, i.index_id, ic.key_ordinal, ic.index_column_id", new KeyValuePair<string, object>[] { GetIsBackupCondition() }),
            ObjectTypeHelper.GetDbQueryString(objectType), nameForQuery, schemaForQuery);
        }
        return string.Format(
@"SELECT
    s.name AS schema_name
  , t.name AS object_name
  , i.name AS index_name
  , clmns.name AS column_name
  , ic.is_descending_key AS is_descending
  , CASE WHEN ic.partition_ordinal = 0 THEN 0 ELSE 1 END AS is_partitioning_column
  , ic.is_included_column AS is_included_column
FROM sys.table_types t WITH (NOLOCK)
  INNER JOIN (SELECT * FROM sys.indexes WITH (NOLOCK) WHERE index_id > 0 AND is_hypothetical = 0) i ON i.object_id = t.type_table_object_id
  INNER JOIN (SELECT * FROM sys.index_columns WITH (NOLOCK) WHERE column_id > 0) ic ON ic.index_id = CAST(i.index_id AS int) AND ic.object_id = i.object_id
  INNER JOIN sys.columns clmns WITH (NOLOCK) ON clmns.object_id = ic.object_id AND clmns.column_id = ic.column_id
  INNER JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id
WHERE t.name = N{0} AND s.name = N{1}
ORDER BY
  s.name, t.name, i.name, i.index_id, ic.key_ordinal, ic.index_column_id", nameForQuery, schemaForQuery);
      }
      throw new NotSupportedException();
    }

    public override void Read(IDataReader dr)
    {
      string schemaName = dr.GetString(dr.GetOrdinal("schema_name"));
      string objectName = dr.GetString(dr.GetOrdinal("object_name"));
      string indexName = dr.GetString(dr.GetOrdinal("index_name"));
      string columnName = dr.GetString(dr.GetOrdinal("column_name"));
      bool isDescending = dr.GetBoolean(dr.GetOrdinal("is_descending"));

      var inModel = GetIndexModel(indexName, objectName, schemaName);
      if(inModel == null)
      {
        inModel = CreateIndexModel(indexName, schemaName);
      }
      string refProperty = "TargetColumns";
      if(IsYukon())
      {
        if(dr.GetBoolean(dr.GetOrdinal("is_partitioning_column")))
        {
          CreateReference(inModel, columnName, DbObjectType.Column, "PartitionColumn");
        }
        else if(!(inModel is SqlColumnstoreIndexModel) && dr.GetBoolean(dr.GetOrdinal("is_included_column")))
        {
          refProperty = "IncludedColumns";
        }
      }
      CreateReference(inModel, columnName, DbObjectType.Column, refProperty);
      if(refProperty == "TargetColumns")
      {
        //it is index. Setting IsDescending flag:
        ISortableObject sortable = inModel as ISortableObject;
        if(sortable != null)
        {
          sortable.SortOrders[columnName] = isDescending ? SortDirection.Descending : SortDirection.Ascending;
        }
      }
    }
  }
}
