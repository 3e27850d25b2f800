/*
 * Reports Marketo API failures as a DbException, keeping the error codes, when there are any, in
 * MarketoErrors beside the message.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Devart.Data.Marketo.Types;
using System.Text;

namespace Devart.Data.Marketo
{
  [Serializable]
  internal sealed class MarketoException : DbException
  {
    public MarketoErrorCode[] MarketoErrors { get; private set; }

    internal MarketoException(string message) : base(message)
    {
      MarketoErrors = null;
    }

    internal MarketoException(string message, MarketoErrorCode errorCode) : base(message)
    {
      MarketoErrors = new[] { errorCode };
    }

    internal MarketoException(string message, Exception innerException)
      : base(message, innerException) { }

    /// <summary>
    /// errors is enumerated twice, once for the message and once for the codes. When it is null,
    /// the message is empty and MarketoErrors stays null.
    /// </summary>
    internal MarketoException(IEnumerable<Error> errors)
      : base(FormatMarketoError(errors))
    {
      if (errors != null)
        MarketoErrors = errors.Select(x => x.code).ToArray();
    }

    /// <summary>
    /// Each error becomes one "[code] message" entry ending in "\n\r"; null or empty input gives an
    /// empty string.
    /// </summary>
    private static string FormatMarketoError(IEnumerable<Error> errors)
    {
      StringBuilder stringBuilder = new StringBuilder();
      if (errors != null)
        foreach (var error in errors)
          stringBuilder.AppendFormat("[{0}] {1}\n\r", error.code, error.message);
      return stringBuilder.ToString();
    }
  }
}
