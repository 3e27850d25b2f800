/*
 * Builds the delete command for this API version. CreateSelectForStatement hands the parsed
 * statement to a nested execution object. That object's CreateResult makes an XmlRowWriter from
 * the connection's time zone and the parameter binding. Its ReadResult sends a delete request for
 * the target module, keyed by the first parameter's value, and then returns a ReaderRow built with
 * 1.
 */
using System.Data;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;

using Devart.Data;

using Devart.Data.Zoho;
using Devart.Data.Expressions;


namespace Devart.Data.Zoho.APIVersion1
{
  internal sealed class DeleteCommand : DeleteBuilderBase<ZohoProvider, XmlRowWriter>
  {
    internal DeleteCommand(ZohoProvider connection, SqlDelete sqlDelete)
      : base(connection, sqlDelete)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlDelete sqlDelete)
    {
      return new DeleteCommandExecution(this.GetConnection(), sqlDelete);
    }

    private sealed class DeleteCommandExecution : DeleteBuilderBase<ZohoProvider, XmlRowWriter>.TableResolver
    {
      internal DeleteCommandExecution(ZohoProvider connection, SqlDelete sqlDelete)
        : base(connection, sqlDelete)
      {
      }

      protected override XmlRowWriter CreateResult(SqlDelete s, IParameterCollection binding)
      {
        return new XmlRowWriter(GetConnection().TimeZone, binding);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection reader)
      {
        // TargetTable must be a ModuleInfo and the first parameter value must be a string,
        // otherwise these casts throw.
        GetConnection().WriteDeleteRecords(((ModuleInfo)TargetTable).ModuleName, (string)reader[0].Value);
        return new ReaderRow(1);
      }
    }
  }
}
