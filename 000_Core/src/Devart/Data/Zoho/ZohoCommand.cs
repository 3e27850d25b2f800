using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The Zoho provider's command (108 ZohoConnection2.CreateZohoCommand, ZohoProviderFactory), on
  /// CommandBase as FreshBooksCommand: its text is parsed and run by the connection's API.
  /// </summary>
  internal class ZohoCommand : CommandBase
  {
    private ZohoParameterCollection parameters;

    public ZohoCommand()
    {
    }

    public ZohoCommand(string commandText, ZohoConnection2 connection)
    {
      CommandText = commandText;
      DbConnection = connection;
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        if (parameters == null)
          parameters = new ZohoParameterCollection(this);
        return parameters;
      }
    }

    protected override DbParameter CreateDbParameter()
    {
      return new ZohoParameter();
    }

    protected override void ClearParameters()
    {
      if (parameters != null)
        parameters.Clear();
    }

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader records, CommandBehavior behavior)
    {
      return new ZohoDataReader(this, records, behavior);
    }

    protected override DbException ConvertException(Exception exception)
    {
      return exception as ZohoException ?? new ZohoException(exception.Message, exception);
    }
  }
}
