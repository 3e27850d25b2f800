using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor;
using inrNc9y4MVf3h4Hjd8y;
using ServerRepository;

namespace ColumnQueries
{
    internal class ColumnFetcher : NYFSDlq0ulxmo2R9oCt.ChildObjectFetcher
    {
        public ColumnFetcher(DbObjectType type, string parentName, string schemaName)
            : base(type, "Columns_" + type.ToString(), parentName, schemaName)
        { }

        public override string GetQuery(string database)
        {
            string query;

            if (SupportSysCIs())
                query = FormatQuery(
@"SELECT
    schemas.name AS schema_name
  , o.name AS object_name
  , c.name AS column_name
  , c.precision AS type_precision
  , c.scale AS type_scale
  , CAST(CASE WHEN TYPE_NAME(c.system_type_id) IN ('nchar', 'nvarchar') AND c.max_length != -1 THEN c.max_length / 2 ELSE c.max_length END AS int) AS type_length
  , x.name AS xml_schema_collection
  , SCHEMA_NAME(x.schema_id) AS xml_schema_collection_schema
  , c.is_xml_document
  , c.is_filestream
  , c.is_nullable
  , c.is_rowguidcol
  , ISNULL(i.is_not_for_replication, 0) AS is_not_for_replication
  , c.is_identity
  , c.collation_name AS collation
  , ISNULL(TYPE_NAME(c.system_type_id), t.name) AS type_name
  , t.name AS user_type
  , s.name AS type_schema_name
  , CASE WHEN t.name = 'sysname' THEN 1 ELSE t.is_user_defined END AS is_user_defined
  , r.name AS rule_name
  , SCHEMA_NAME(r.schema_id) AS rule_schema_name
  , CASE WHEN dc.name IS NULL AND defaults.name IS NOT NULL THEN 1 ELSE 0 END AS is_bound_default
  , COALESCE(dc.name, defaults.name) AS default_name
  , SCHEMA_NAME(defaults.schema_id) AS default_schema_name
  , i.seed_value AS identity_seed
  , i.increment_value AS identity_increment
  , i.last_value AS current_identity_seed
  , c.is_computed
  , com.is_persisted
  , com.definition AS computed_text
  , ISNULL(ix.is_unique, 0) AS is_unique
  , ISNULL(ix.is_primary_key, 0) AS is_primary_key
#if(is_2008)#
  , c.is_sparse
  , c.is_column_set AS is_xml_column_set
#endif#
#if(is_2016)#
  , c.generated_always_type
#endif#
FROM sys.columns c WITH (NOLOCK)
  INNER JOIN sys.objects o WITH (NOLOCK) ON o.object_id = c.object_id
  INNER JOIN sys.schemas schemas WITH (NOLOCK) ON o.schema_id = schemas.schema_id
  LEFT JOIN sys.types t WITH (NOLOCK) ON c.user_type_id = t.user_type_id
  LEFT JOIN sys.xml_schema_collections x WITH (NOLOCK) ON c.xml_collection_id = x.xml_collection_id
  LEFT JOIN sys.objects r WITH (NOLOCK) ON r.object_id = c.rule_object_id
  LEFT JOIN sys.default_constraints dc WITH (NOLOCK) ON c.default_object_id = dc.object_id AND c.column_id = dc.parent_column_id
  LEFT JOIN sys.objects AS defaults WITH (NOLOCK) ON c.default_object_id = defaults.object_id AND defaults.parent_object_id = 0
  LEFT JOIN sys.computed_columns com WITH (NOLOCK) ON com.column_id = c.column_id AND com.object_id = c.object_id
  LEFT JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id
  LEFT JOIN sys.identity_columns i WITH (NOLOCK) ON i.object_id = c.object_id AND i.column_id = c.column_id
  LEFT JOIN (
    SELECT
        ic.object_id
      , ic.column_id
      , COUNT(i.is_unique) AS is_unique
      , COUNT(CASE WHEN i.is_primary_key = 1 THEN 1 END) AS is_primary_key
    FROM (SELECT * FROM sys.indexes WITH (NOLOCK) WHERE is_unique = 1 AND index_id > 0 AND is_hypothetical = 0) i
      INNER JOIN sys.index_columns ic WITH (NOLOCK) ON i.object_id = ic.object_id AND i.index_id = ic.index_id
    GROUP BY ic.object_id, ic.column_id
  ) ix ON ix.object_id = c.object_id AND ix.column_id = c.column_id
WHERE RTRIM(o.type) IN ({0}) AND o.is_ms_shipped = 0 AND o.name = N{1} AND schemas.name = N{2}
ORDER BY schemas.name, o.name, c.column_id", new KeyValuePair<string, object>[] { Is2008Define(), Is2016Define() });
            else
                query =
@"SELECT
  stbl.name AS schema_name,
  o.name AS object_name,
  result_objects.name AS column_name,
  result_objects.xprec AS type_precision,
  result_objects.scale AS type_scale,
  CAST(CASE WHEN baset.name IN ('char', 'varchar', 'binary', 'varbinary', 'nchar', 'nvarchar') THEN result_objects.prec ELSE result_objects.length END AS int) AS type_length,
  result_objects.isnullable AS is_nullable,
  result_objects.collation,
  CAST(result_objects.colstat & 2 AS bit) AS is_rowguidcol,
  CAST(result_objects.colstat & 8 AS bit) AS is_not_for_replication,
  CAST(result_objects.status & 128 AS bit) AS is_identity,
  COALESCE(baset.name, utypes.name) AS type_name,
  utypes.name AS user_type,
  s.name AS type_schema_name,
  CAST((CASE WHEN utypes.xusertype > 256 OR utypes.name = 'sysname' THEN 1 ELSE 0 END) AS bit) AS is_user_defined,
  result_objects.domain AS rule_object_id,
  rules.name AS rule_name,
  rule_schema.name AS rule_schema_name,
  CASE COLUMNPROPERTY(result_objects.id, result_objects.name, 'IsIdentity') WHEN 1 THEN IDENT_SEED(QUOTENAME(stbl.name) + '.' + QUOTENAME(o.name)) ELSE 0 END AS identity_seed,
  CASE COLUMNPROPERTY(result_objects.id, result_objects.name, 'IsIdentity') WHEN 1 THEN IDENT_INCR(QUOTENAME(stbl.name) + '.' + QUOTENAME(o.name)) ELSE 0 END AS identity_increment,
  result_objects.iscomputed AS is_computed,
  com.text AS computed_text,
  CASE WHEN indexes.is_unique = 0 OR indexes.is_unique IS NULL THEN 0 ELSE 1 END is_unique,
  CASE WHEN indexes.is_primary_key = 0 OR indexes.is_primary_key IS NULL THEN 0 ELSE 1 END is_primary_key
FROM dbo.syscolumns AS result_objects WITH(NOLOCK)
  INNER JOIN dbo.sysobjects AS o WITH(NOLOCK)
    ON o.id = result_objects.id
  INNER JOIN dbo.sysusers AS stbl WITH(NOLOCK)
    ON stbl.uid = o.uid
  LEFT JOIN dbo.sysobjects AS rules WITH (NOLOCK)
    ON rules.id = result_objects.domain
  LEFT JOIN dbo.sysusers AS rule_schema WITH (NOLOCK)
    ON rules.uid = rule_schema.uid
  LEFT OUTER JOIN dbo.systypes AS utypes WITH(NOLOCK)
    ON utypes.xusertype = result_objects.xusertype 
  LEFT OUTER JOIN dbo.systypes AS baset WITH(NOLOCK)
    ON baset.xusertype = result_objects.xtype AND baset.xusertype = baset.xtype
  LEFT OUTER JOIN dbo.syscomments AS com WITH(NOLOCK)
    ON com.id = result_objects.id AND com.number = result_objects.colid
  INNER JOIN dbo.sysusers AS s WITH(NOLOCK)
    ON utypes.uid = s.uid
  LEFT JOIN (
    SELECT i.id, ik.colid,
      COUNT(CASE WHEN i.status & 2 > 0 OR i.status & 4096 > 0 THEN 1 ELSE NULL END) is_unique,
      COUNT(CASE WHEN status & 2048 > 0 THEN 1 ELSE NULL END) is_primary_key
    FROM (SELECT * FROM dbo.sysindexes WITH(NOLOCK) WHERE status & 2 > 0 OR status & 2048 > 0 OR status & 4096 > 0) i
    JOIN dbo.sysindexkeys ik WITH(NOLOCK) ON ik.id = i.id AND ik.indid = i.indid
    GROUP BY i.id, ik.colid
  ) indexes
    ON indexes.id = result_objects.id AND indexes.colid = result_objects.colid
WHERE RTRIM(o.type) IN ({0}) AND OBJECTPROPERTY(result_objects.id, N'IsMSShipped') = 0 AND o.name = N{1} AND stbl.name = N{2}
ORDER BY stbl.name, o.name, result_objects.colid";

            return string.Format(query, ObjectLoaderBase.GetObjectTypes(ObjectTypes), this.SQuoted(GetParentName()), this.SQuoted(GetSchemaName()));
        }

        public override void Read(IDataReader reader)
        {
            SqlColumnModel dbObject = new SqlColumnModel(new ObjectModelName(this.Context.NameConverter), GetLocation());
            string schema_name = reader.GetString(reader.GetOrdinal("schema_name"));
            string object_name = reader.GetString(reader.GetOrdinal("object_name"));

            dbObject.ModelName.Parts.Add("Column", reader.GetString(reader.GetOrdinal("column_name")));
            dbObject.DataType = this.ReadDataType(reader, "user_type", true);
            dbObject.Nullable = reader.GetBoolean(reader.GetOrdinal("is_nullable"));
            dbObject.IsRowguidcol = reader.GetBoolean(reader.GetOrdinal("is_rowguidcol"));
            dbObject.IsIdentity = dbObject.IsAutoIncrement = reader.GetBoolean(reader.GetOrdinal("is_identity"));
            dbObject.IsPrimary = reader.GetBoolean(reader.GetOrdinal("is_primary_key"));
            dbObject.IsUnique = reader.GetBoolean(reader.GetOrdinal("is_unique"));
            if (dbObject.IsIdentity)
            {
                dbObject.IdentityIncrement = ServerReaderBase.ReadValue<long?>(reader, "identity_increment", null);
                dbObject.IdentitySeed = ServerReaderBase.ReadValue<long?>(reader, "identity_seed", null);
                dbObject.CurrentIdentitySeed = ServerReaderBase.ReadValue<decimal?>(reader, "current_identity_seed", null);
            }
            string ruleName = ServerReaderBase.ReadValue<string>(reader, "rule_name", String.Empty);
            if (!String.IsNullOrEmpty(ruleName))
            {
                string ruleSchema = reader.GetString(reader.GetOrdinal("rule_schema_name"));
                dbObject.Rule = GetObject(ruleSchema, ruleName, DbObjectType.Rule, "Rule");
            }
            if (SupportSysCIs())
            {
                string defaultName = ServerReaderBase.ReadValue<string>(reader, "default_name", String.Empty);
                if (!String.IsNullOrEmpty(defaultName))
                {
                    if (reader.GetBoolean(reader.GetOrdinal("is_bound_default")))
                    {
                        string defaultSchema = reader.GetString(reader.GetOrdinal("default_schema_name"));
                        dbObject.Default = GetObject(defaultSchema, defaultName, DbObjectType.Default, null);
                    }
                    else
                        dbObject.DefaultConstraint = CreateLocalReference(defaultName, DbObjectType.DefaultConstraint, null);
                }
            }
            dbObject.IsComputed = reader.GetBoolean(reader.GetOrdinal("is_computed"));
            if (dbObject.IsComputed)
                dbObject.ComputeExpression = ServerReaderBase.ReadValue<string>(reader, "computed_text", String.Empty);
            dbObject.NotForReplication = reader.GetBoolean(reader.GetOrdinal("is_not_for_replication"));
            dbObject.Collation = ServerReaderBase.ReadValue<string>(reader, "collation", String.Empty);

            if (SupportSysCIs())
            {
                dbObject.IsFilestream = reader.GetBoolean(reader.GetOrdinal("is_filestream"));
                dbObject.IsPersisted = ServerReaderBase.ReadValue<bool>(reader, "is_persisted", false);
                SqlDataTypeModel dataType = dbObject.DataType.Object as SqlDataTypeModel;
                if (dataType != null)
                    dataType.IsXmlDocument = reader.GetBoolean(reader.GetOrdinal("is_xml_document"));
            }
            if (SupportSqlSonoma())
            {
                dbObject.IsSparse = reader.GetBoolean(reader.GetOrdinal("is_sparse"));
                dbObject.IsColumnSet = reader.GetBoolean(reader.GetOrdinal("is_xml_column_set"));
            }
            if (SupportSql2016())
                dbObject.GeneratedAsRow = (TemporalColumnType)reader.GetInt32(reader.GetOrdinal("generated_always_type"));

            AddToTarget(dbObject, schema_name, object_name);
        }

        protected override IDbObjectModel ResolveDbObject(string name, string schemaName = null)
        {
            IDbObjectModel dbObject = base.ResolveDbObject(name, schemaName);
            if (dbObject != null && dbObject.Type == DbObjectType.TableValuedFunction)
                dbObject = ((SqlParameterModel)dbObject.Members.GetMembersOfType(DbObjectType.Parameter)[0]).DataType.Object;
            return dbObject;
        }
    }
}
