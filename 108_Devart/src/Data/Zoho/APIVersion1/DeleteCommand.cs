using System.Data;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;

using Devart.Data;

using Devart.Data.Zoho;
using Devart.Data.Expressions;


namespace Devart.Data.Zoho.APIVersion1
{
  internal sealed class DeleteCommand : DeleteCommandBase<ZohoProvider, XmlRowWriter>
  {
    internal DeleteCommand(ZohoProvider connection, SqlDelete sqlDelete)
      : base(connection, sqlDelete)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlDelete sqlDelete)
    {
      return new DeleteCommandExecution(this.Connection, sqlDelete);
    }

    /// <summary>
    /// Sends one delete request per input row and reports one affected row each time.
    /// </summary>
    private sealed class DeleteCommandExecution : DeleteExecutionBase
    {
      internal DeleteCommandExecution(ZohoProvider connection, SqlDelete sqlDelete)
        : base(connection, sqlDelete)
      {
      }

      protected override XmlRowWriter GetCommand(SqlDelete s, IParameterCollection binding)
      {
        return new XmlRowWriter(Connection.GetSchemaCommand(), binding);
      }

      protected override IDataRecordReader DoMainWithParam(IParameterCollection reader)
      {
        // Column 0 of the bound row holds the record id passed to the delete call as a string.
        Connection.WriteDeleteRecords(((ModuleInfo)Table).ModuleName, (string)reader.GetColumn(0).GetValue());
        return new AffectedRows(1);
      }
    }
  }
}
