using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// API 2's "getdeleted" procedure (as API 1's GetDeletedProcedure): a table name and an optional
  /// since-time in, the ids of the table's deleted records out (ZohoConnection.GetDeletedIds).
  /// </summary>
  internal sealed class ZohoStoredProcedure : StoredProcedureExecutor<ZohoConnection>
  {
    internal ZohoStoredProcedure(ZohoConnection connection, SqlStoredProcedure procedure)
      : base(connection, procedure)
    {
    }

    protected override List<DbType> GetArgumentTypes(string procedureName)
    {
      if (procedureName.ToLowerInvariant() == "getdeleted")
        return new List<DbType> { DbType.String, DbType.DateTime };
      return null;
    }

    protected override IDataReaderCore BuildCommand(SqlStoredProcedure procedure)
    {
      if (procedure.Name.ToLowerInvariant() != "getdeleted")
        throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", procedure.Name));
      return new GetDeletedCommand(GetConnection(), GetMetadataSource(), procedure.Arguments.Select(a => ((SqlParameter)a).Name).ToArray());
    }

    private sealed class GetDeletedCommand : DbCommandBase
    {
      private ZohoConnection connection;
      private readonly IColumnCollection schema;
      private readonly string[] argumentNames;

      internal GetDeletedCommand(ZohoConnection connection, IColumnCollection schema, string[] argumentNames)
      {
        this.connection = connection;
        this.schema = schema;
        this.argumentNames = argumentNames;
      }

      public override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
      {
        TableMetadata table = (TableMetadata)schema.GetColumn((string)parameters[argumentNames[0]].Value);
        object since = parameters[argumentNames[1]].Value;
        string[] ids = connection.GetDeletedIds(table, since == null || since is DBNull ? (DateTime?)null : Convert.ToDateTime(since));
        ColumnInfoCollection columns = new ColumnInfoCollection();
        columns.Add(new ColumnInfo(table.Fields.Single(c => c.Primary)));
        columns.Seal();
        return new ArrayDataReader<string>(columns, 0, ids);
      }

      protected override void ReleaseResources(bool disposing)
      {
        if (disposing)
          connection = null;
      }
    }
  }
}
