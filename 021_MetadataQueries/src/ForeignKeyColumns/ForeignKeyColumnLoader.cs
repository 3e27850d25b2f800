using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace ForeignKeyColumns
{
    internal class ForeignKeyColumnLoader : CollectionQueryBase
    {
        int lastIndex;
        IDescribeModelCollection foreignKeys = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ForeignKeyColumnLoader()
             : base("ForeignKeyColumns")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();

            foreignKeys = Context.GetCollection(this, DbObjectType.Table | DbObjectType.ForeignKey);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string version)
        {
            if (!Is2005())
                throw new NotSupportedException();

            return FormatQuery(
@"SELECT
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
ORDER BY
  schema_name, table_name, foreign_key, fkc.constraint_column_id",
            new[] { GetTableNameParameter() });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader r)
        {
            string schema = r.GetString(r.GetOrdinal("schema_name"));
            string tableName = r.GetString(r.GetOrdinal("table_name"));
            string name = r.GetString(r.GetOrdinal("foreign_key"));

            var model = DataReaderHelper.FindModel(foreignKeys, schema, tableName, name, ref lastIndex) as SqlForeignKeyModel;
            if (model != null)
            {
                string ownColumn = r.GetString(r.GetOrdinal("column_name"));
                string referencedColumn = r.GetString(r.GetOrdinal("referenced_column_name"));
                var reference = CreateReference(ownColumn, DbObjectType.Column, "FK_OwnColumn");
                reference.Parent = model.Parent;
                model.AddReference(reference);
                reference = CreateReference(referencedColumn, DbObjectType.Column, "FK_ReferencesColumn");
                reference.Parent = model.TargetTable;
                model.AddReference(reference);
            }
        }
    }
}
