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
    internal class ForeignKeyColumnModelReader : ModelReaderBase
    {
      private IDescribeModelCollection keyCollection;
      private int fkid = 0;
      string schema;
      string objectName;

      public ForeignKeyColumnModelReader(string objectName, string schema) : base("ForeignKeyColumns") 
      {
        this.schema = schema;
        this.objectName = objectName;
      }

      public override void BeforeFetch()
      {
        base.BeforeFetch();
        keyCollection = Context.GetCollection(this, DbObjectType.Table | DbObjectType.ForeignKey);
      }

      public override string GetQuery(string objectName)
      {
        if (!SqlServerMetadataProvider2008)
          throw new NotSupportedException();

      return String.Format(Context.Template.Expand(@"SELECT
    s.name AS schema_name
  , o.name AS table_name
  , fk.name AS foreign_key
  , c.name AS column_name
  , rc.name AS referenced_column_name
FROM sys.foreign_key_columns fkc WITH(NOLOCK)
  JOIN sys.foreign_keys fk WITH (NOLOCK) ON fk.object_id = fkc.constraint_object_id
  JOIN sys.columns c WITH(NOLOCK) ON c.object_id = fkc.parent_object_id AND c.column_id = fkc.parent_column_id
  JOIN sys.columns rc WITH(NOLOCK) ON rc.object_id = fkc.referenced_object_id AND rc.column_id = fkc.referenced_column_id
  JOIN sys.objects o WITH(NOLOCK) ON c.object_id = o.object_id
  JOIN sys.schemas s WITH(NOLOCK) ON s.schema_id = o.schema_id
WHERE
#if(is_backup)#
  RTRIM(o.type) = 'U'
#else#
  o.type = 'U'
#endif#
  AND o.is_ms_shipped != 1
  AND o.name = N{0}
  AND s.name = N{1}
ORDER BY
  schema_name, table_name, foreign_key, fkc.constraint_column_id", new KeyValuePair<string, object>("is_backup", IsBackup)),
        EscapeLiteral(this.objectName), EscapeLiteral(this.schema));
      
      }

      public override void Read(IDataReader reader)
      {
        var schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
        var tableName = reader.GetString(reader.GetOrdinal("table_name"));
        var fKName = reader.GetString(reader.GetOrdinal("foreign_key"));
        var model = keyCollection.Find(schemaName, tableName, fKName, ref fkid) as SqlForeignKeyModel;
        if (model != null)
        {
          var columnName = reader.GetString(reader.GetOrdinal("column_name"));
          var referencedColumnName = reader.GetString(reader.GetOrdinal("referenced_column_name"));
          IDbObjectReference reference;
          reference = CreateReference(columnName, DbObjectType.Column, "FK_OwnColumn");
          reference.Parent = model.Parent;
          model.AddReference(reference);
          reference = CreateReference(referencedColumnName, DbObjectType.Column, "FK_ReferencesColumn");
          reference.Parent = model.TargetTable;
          model.AddReference(reference);
        }
      }
    }
  }
}
