/*
 * Lists user-defined table types with their schema names, ordered by schema and then type name. It
 * creates one SqlTableTypeModel per row and attaches it to its schema by name.
 */
#region Using Directives

using System;
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

#endregion

namespace TableTypesQueries
{
  internal class TableTypes : ObjectReaderBase
  {
    public TableTypes()
      : base("TableType")
    {
    }

    public override string GetQuery(string databaseName)
    {
      if (CheckSqlServer2008())
      {
        return
@"SELECT
  t.name AS name,
  s.name AS schema_name
FROM
  sys.table_types AS t WITH(NOLOCK)
INNER JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON t.schema_id = s.schema_id
ORDER BY
  s.name,
  t.name";
      }

      // Only the CheckSqlServer2008 branch has a query, so every other server raises
      // NotSupportedException.
      throw new NotSupportedException();
    }

    public override void Read(IDataReader reader)
    {
      TableTypeModel tableType = new SqlTableTypeModel(new ObjectModelName(Context.NameConverter), GetNextFolderName());
      tableType.Name = reader.GetString(reader.GetOrdinal("name"));

      SetSchemaParent(tableType, reader.GetString(reader.GetOrdinal("schema_name")), null);
    }
  }
}
