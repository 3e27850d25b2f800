using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace SqlServer.DefaultConstraints
{
    internal class DefaultConstraintLoader : ConstraintLoaderBase
    {
        public DefaultConstraintLoader(DbObjectType objectType, string objectName, string schemaName) 
            : base(objectType, "DefaultConstraints_" + objectType, objectName, schemaName, false, false)
        {
        }

        public override string GetQuery(string schemaObjectTypeSelection)
        {
            return string.Format(PreprocessQuery(@"SELECT
    s.name AS schema_name
  , o.name AS parent_name
  , c.name
  , c.is_system_named
  , c.definition AS default_definition
  , col.name AS column_name
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#else#
  , null AS is_system
#endif#
FROM sys.default_constraints c WITH (NOLOCK)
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
  AND o.name = N{1} AND s.name = N{2}
ORDER BY
  s.name, parent_name, c.name", new KeyValuePair<string, object>[] { CreateBackupCondition(), CreateSql2012Condition(), CreateAzureCondition() }), SqlLoaderBase.FormatObjectTypeList(ParentObjectTypes), Context.NameConverter.ValidateString(GetObjectName()), Context.NameConverter.ValidateString(GetSchemaName()));
        }

        public override void Read(IDataReader reader)
        {
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            string parentName = reader.GetString(reader.GetOrdinal("parent_name"));
            var model = ReadCommonProperties(reader);
            
            AddUdsMembers(model, schemaName, parentName);
            model.GetReference("DefaultConstraint_Column").Parent = model.Parent;
        }
    }
}
