using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using System.Data;

namespace Devart.SytaTor.Servers.Reader.SqlServer
{
  partial class SqlServerReaders
  {
    internal class ForeignKeyModelReader : ModelReaderTableChild
    {
      public ForeignKeyModelReader(string schema, string objectName)
        : base(DbObjectType.Table, "ForeignKeys", schema, objectName)
      {
      }

      public override string GetQuery(string objectName)
      {
        if (!SqlServerMetadataProvider2008)
          throw new NotSupportedException();

        return String.Format(Context.Template.Expand(@"SELECT
    s.name AS schema_name
  , o.name AS parent_name
  , fk.name
  , fk.is_system_named
  , fk.is_not_for_replication
  , fk.is_disabled
  , fk.is_not_trusted
  , rs.name AS referenced_schema
  , rt.name AS referenced_table
  , rc.name AS referenced_constraint
  , fk.delete_referential_action_desc
  , fk.update_referential_action_desc
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#endif#
FROM sys.foreign_keys fk WITH (NOLOCK)
  JOIN sys.objects o WITH (NOLOCK) ON o.object_id = fk.parent_object_id
  JOIN sys.schemas s WITH (NOLOCK) ON o.schema_id = s.schema_id
  JOIN sys.objects rt WITH (NOLOCK) ON rt.object_id = fk.referenced_object_id
  JOIN sys.schemas rs WITH (NOLOCK) ON rt.schema_id = rs.schema_id
  LEFT JOIN sys.indexes rc WITH (NOLOCK) ON rc.object_id = fk.referenced_object_id AND rc.index_id = fk.key_index_id
#if(is_2012&&!is_azure)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = fk.parent_object_id AND fsd.object_id = fk.object_id
#endif#
WHERE o.name = N{0} AND s.name = N{1}
ORDER BY s.name, parent_name, fk.name", new KeyValuePair<string, object>("is_azure", IsAzureServerType), new KeyValuePair<string, object>("is_2012", SqlServerMetadataProvider2012)), 
          EscapeLiteral(ObjectName), EscapeLiteral(SchemaName));
      }

      public override void Read(IDataReader reader)
      {
        var model = new SqlForeignKeyModel(new ObjectModelName(Context.NameConverter), CreateObjectReference());
        var schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
        var parentName = reader.GetString(reader.GetOrdinal("parent_name"));
        var referencedSchemaName = reader.GetString(reader.GetOrdinal("referenced_schema"));
        var referencedTableName = reader.GetString(reader.GetOrdinal("referenced_table"));
        model.TargetTable = CreateReference(referencedSchemaName, referencedTableName, DbObjectType.Table, "TargetObject");

        model.Name = reader.GetString(reader.GetOrdinal("name"));
        model.IsSystemNamed = reader.GetBoolean(reader.GetOrdinal("is_system_named"));
        
        String action = reader.GetString(reader.GetOrdinal("delete_referential_action_desc")).Replace('_', ' ');
        if (!String.IsNullOrEmpty(action))
          model.Actions["delete"] = action;
        action = reader.GetString(reader.GetOrdinal("update_referential_action_desc")).Replace('_', ' ');
        if (!String.IsNullOrEmpty(action))
          model.Actions["update"] = action;

        model.ReferencedConstraint = reader.GetNullable<string>("referenced_constraint", String.Empty);
        model.IsNotForReplication = reader.GetBoolean(reader.GetOrdinal("is_not_for_replication"));
        model.IsDisabled = reader.GetBoolean(reader.GetOrdinal("is_disabled"));
        model.IsNotTrusted = reader.GetBoolean(reader.GetOrdinal("is_not_trusted"));
        if (SqlServerMetadataProvider2012 && !IsAzureServerType)
          model.IsSystem = reader.GetNullable<bool>("is_system", false);

        AddModel(model, schemaName, parentName);
      }
    }
  }
}
