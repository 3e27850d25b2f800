/*
 * Loads one SQL Server assembly, selected by name, into a SqlAssemblyModel. The query template has
 * a #if(is_2008)# block around the is_user_defined filter. It is passed to PrepareQuery together
 * with GetVersionArgument, and the assembly name is then formatted in as a Unicode literal. Read
 * converts permission_set itself and hands the rest of the row to the inherited Read overload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class AssemblyFetcher : DbObjectFetcher
  {
    private string assemblyName;

    public AssemblyFetcher(string name)
      : base("Assembly") => assemblyName = name;

    public override string GetQuery(string schema)
    {
      if (IsSupported())
        return string.Format(PrepareQuery("SELECT\r\n  a.assembly_id as object_id,\r\n  a.name,\r\n  a.permission_set,\r\n  p.name AS owner\r\nFROM sys.assemblies as a WITH (NOLOCK)\r\nLEFT JOIN sys.database_principals p WITH(NOLOCK) ON p.principal_id = a.principal_id\r\nWHERE a.name = N{0}\r\n#if(is_2008)#\r\n\tAND a.is_user_defined = 1\r\n#endif#\r\nORDER BY object_id", new KeyValuePair<string, object>[] { GetVersionArgument() }), (object) ToUnicodeLiteral(assemblyName));
      throw new NotSupportedException();
    }

    public override void Read(IDataReader reader)
    {
      SqlAssemblyModel assemblyModel = new SqlAssemblyModel(new ObjectModelName(Context.NameConverter), GetServerVersion());
      assemblyModel.Permission = this.ToPermission(reader.GetInt32(reader.GetOrdinal("permission_set")));
      this.Read(assemblyModel, reader);
    }

    /// <summary>
    /// Converts the permission_set code: 1 becomes Safe, 2 becomes ExternalAccess, and any other
    /// value, including unexpected ones, becomes Unsafe.
    /// </summary>
    private AssemblyPermission ToPermission(int value)
    {
      switch (value)
      {
        case 1:
          return AssemblyPermission.Safe;
        case 2:
          return AssemblyPermission.ExternalAccess;
        default:
          return AssemblyPermission.Unsafe;
      }
    }
  }
}
