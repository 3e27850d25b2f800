using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The QuickBooks provider's command (099 QuickBooksConnection2.CreateQuickBooksCommand,
  /// QuickBooksProviderFactory), on CommandBase as the Zoho command: its text is parsed and run by
  /// the connection.
  /// </summary>
  internal class QuickBooksCommand : CommandBase
  {
    private QuickBooksParameterCollection parameters;

    public QuickBooksCommand()
    {
    }

    public QuickBooksCommand(string commandText, QuickBooksConnection2 connection)
    {
      CommandText = commandText;
      DbConnection = connection;
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        if (parameters == null)
          parameters = new QuickBooksParameterCollection(this);
        return parameters;
      }
    }

    protected override DbParameter CreateDbParameter()
    {
      return new QuickBooksParameter();
    }

    protected override void ClearParameters()
    {
      if (parameters != null)
        parameters.Clear();
    }

    internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader records, CommandBehavior behavior)
    {
      return new QuickBooksDataReader(this, records, behavior);
    }

    protected override DbException ConvertException(Exception exception)
    {
      return exception as QuickBooksException ?? new QuickBooksException(exception.Message, exception);
    }
  }
}
