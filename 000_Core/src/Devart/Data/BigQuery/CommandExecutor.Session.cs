using System;
using System.Data.Common;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The BigQuery REST connection's two ConnectionBase steps that no file holds, written from ConnectionBase's
  /// callers: Disconnect drops the client and its authenticator (as ResetConnection does), WrapException gives
  /// errors as BigQueryException.
  /// </summary>
  internal partial class CommandExecutor
  {
    protected override void Disconnect()
    {
      authenticator = null;
      restClient = null;
    }

    protected override DbException WrapException(Exception exception)
    {
      BigQueryException bigQueryException = exception as BigQueryException;
      return bigQueryException ?? new BigQueryException(exception.Message, exception);
    }
  }
}
