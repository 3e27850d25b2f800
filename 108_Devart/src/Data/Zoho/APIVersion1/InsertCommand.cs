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
      return new InsertCommandExecution(this.Connection, sqlInsert);
    }

    private sealed class InsertCommandExecution : InsertExecutionBase
    {
      internal InsertCommandExecution(ZohoProvider connection, SqlInsert sqlInsert)
        : base(connection, sqlInsert)
      {
      }

      protected override XmlRowWriter GetCommand(SqlInsert s, IParameterCollection binding)
      {
        return new XmlRowWriter(Connection.GetSchemaCommand(), binding, Table, s as SqlUpdateStatementBase);
      }

      /// <summary>
      /// Serialises the bound row, creates one record in the module and stores the first returned
      /// id as the last inserted id.
      /// </summary>
      protected override IDataRecordReader DoMainWithParam(IParameterCollection reader)
      {
        string data = Command.WriteRow(reader);
        string[] ids = Connection.WriteCreateRecord(((ModuleInfo)Table).ModuleName, data);
        return SetLastInsertedId(ids.First());
      }
    }
  }
}
