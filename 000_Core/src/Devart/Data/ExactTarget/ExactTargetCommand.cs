using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget provider's command (ExactTargetConnection2.CreateTypedCommand, the provider
  /// factory), on 080's CommandBase as the other cloud providers' commands: its text is parsed and
  /// run through the connection's statements, its rows read through ExactTargetResultReader.
  /// </summary>
  internal class ExactTargetCommand : CommandBase
  {
    private ExactTargetParameterCollection parameters;

    public ExactTargetCommand()
    {
    }

    public ExactTargetCommand(string commandText, ExactTargetConnection2 connection)
    {
      CommandText = commandText;
      DbConnection = connection;
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        if (parameters == null)
          parameters = new ExactTargetParameterCollection(this);
        return parameters;
      }
    }

    protected override DbParameter CreateDbParameter()
    {
      return new ExactTargetParameter();
    }

    protected override void ClearParameters()
    {
      if (parameters != null)
        parameters.Clear();
    }

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader records, CommandBehavior behavior)
    {
      return new ExactTargetResultReader(this, records, behavior);
    }

    protected override DbException ConvertException(Exception exception)
    {
      return exception as ExactTargetException ?? new ExactTargetException(exception.Message, exception);
    }
  }
}
