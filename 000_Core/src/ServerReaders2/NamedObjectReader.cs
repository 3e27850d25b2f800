using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SourceControl.SqlServer;
using MetadataQueries.Base;

namespace ServerReaders2
{
  /// <summary>
  /// 021's reader of the described database's schemas (Queries.Schemas2005, before 2005 Queries.Schemas2000), each
  /// with its owner: the named containers that the readers of tables, views, functions, users and the other objects
  /// under a schema depend on (a database always has one, so they are not skipped).
  /// </summary>
  internal class NamedObjectReader : DatabaseChildQuery
  {
    public NamedObjectReader()
      : base("Schemas")
    {
    }

    public override string GetQuery(string database)
    {
      return Is2005() ? Queries.Schemas2005 : Queries.Schemas2000;
    }

    public override void Read(IDataReader reader)
    {
      SqlSchemaModel schema = new SqlSchemaModel(GetLocation());
      string owner = Is2005() ? DataReaderHelper.GetValueOrDefault<string>(reader, "principal_name", null) : null;
      if (!string.IsNullOrEmpty(owner))
        schema.Owner = CreateReferenceByName(owner, DbObjectType.User | DbObjectType.DatabaseRole | DbObjectType.ApplicationRole, null);
      Read(schema, reader);
    }
  }
}
