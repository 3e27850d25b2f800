/*
 * Builds the insert command for this API version. A nested execution object creates an
 * XmlRowWriter from the time zone, the binding, the target table and the statement, which is
 * passed as SqlUpdateStatementBase and is null if it is not one. ReadResult serializes the bound
 * row with that writer and sends it as a create-record request to the target module. It then
 * passes the first returned id to Await.
 */
using System.Data.Common;
using System.Linq;
using System.Security;
using System.Security.Permissions;

using Devart.Data;

using Devart.Data.Zoho;
using Devart.Data.Expressions;


namespace Devart.Data.Zoho.APIVersion1
{
  internal sealed class InsertCommand : InsertCommandBase<ZohoProvider, XmlRowWriter>
  {
    internal InsertCommand(ZohoProvider connection, SqlInsert sqlInsert)
      : base(connection, sqlInsert)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlInsert sqlInsert)
    {
      return new InsertCommandExecution(this.GetConnection(), sqlInsert);
    }

    private sealed class InsertCommandExecution : InsertCommandBase<ZohoProvider, XmlRowWriter>.InsertStatementBase
    {
      internal InsertCommandExecution(ZohoProvider connection, SqlInsert sqlInsert)
        : base(connection, sqlInsert)
      {
      }

      protected override XmlRowWriter CreateResult(SqlInsert s, IParameterCollection binding)
      {
        return new XmlRowWriter(GetConnection().TimeZone, binding, TargetTable, s as SqlUpdateStatementBase);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection reader)
      {
        string data = Result.WriteRow(reader);
        string[] ids = GetConnection().WriteCreateRecord(((ModuleInfo)TargetTable).ModuleName, data);
        // First throws InvalidOperationException if the call returns an empty array, and only the
        // first id is used.
        return Await(ids.First());
      }
    }
  }
}
