using System;
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using inrNc9y4MVf3h4Hjd8y;

namespace CheckConstraintQueries
{
    internal class CheckConstraintFetcher : m7AcdJq2bSI6ffbxPuY.NamedObjectFetcher
    {
        public CheckConstraintFetcher(DbObjectType type, string parentName, string schemaName)
            : base(type, "CheckContstraints_" + type.ToString(), parentName, schemaName, false, false)
        { }

        public override string GetQuery(string database)
        {
            return String.Format(FormatQuery(
@"SELECT
    s.name AS schema_name
  , o.name AS parent_name
  , c.name
  , c.is_system_named
  , c.is_not_for_replication
  , c.is_disabled
  , c.is_not_trusted
  , c.definition AS check_definition
  , col.name AS column_name
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#else#
  , null AS is_system
#endif#
FROM sys.check_constraints c WITH (NOLOCK)
  JOIN sys.schemas s WITH (NOLOCK) ON c.schema_id = s.schema_id
  JOIN sys.objects o WITH (NOLOCK) ON c.parent_object_id = o.object_id
  LEFT JOIN sys.columns col WITH (NOLOCK) ON col.object_id = c.parent_object_id AND col.column_id = c.parent_column_id
#if(is_2012&&!is_azure)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id
#endif#
WHERE
#if(is_backup)#
  RTRIM(o.type) IN ({0})
#else#
  o.type IN ({0})
#endif#
  AND o.name = N{1}
  AND s.name = N{2}
ORDER BY
  s.name, parent_name, c.name", new KeyValuePair<string, object>[] { Is2012Define(), IsAzureDefine(), IsBackupDefine() }),
                ObjectLoaderBase.GetObjectTypes(ObjectTypes), this.SQuoted(GetParentName()), this.SQuoted(GetSchemaName()));
        }

        public override void Read(IDataReader reader)
        {
            string schema_name = reader.GetString(reader.GetOrdinal("schema_name"));
            string parent_name = reader.GetString(reader.GetOrdinal("parent_name"));

            SqlCheckConstraintModel constraint = ReadCheckConstraint(reader);
            AddToTarget(constraint, schema_name, parent_name);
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
