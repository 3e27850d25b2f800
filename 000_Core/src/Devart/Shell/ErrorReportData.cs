using System;
using System.Globalization;

namespace Devart.Shell
{
  /// <summary>
  /// The exception an error report is written for: the exception, the number that tells where it
  /// was caught (its place), and the id of the report (Guid.Empty when there is none).
  /// </summary>
  public class ErrorReportData
  {
    public ErrorReportData(Exception exception, int exceptionPlace, Guid exceptionId)
    {
      Exception = exception;
      ExceptionPlace = exceptionPlace;
      ExceptionId = exceptionId;
    }

    public Exception Exception { get; private set; }

    public int ExceptionPlace { get; private set; }

    public Guid ExceptionId { get; private set; }

    /// <summary>The place, the id and the exception with its stack, one to a line.</summary>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "Place: {0}{3}ExceptionId: {1}{3}{2}", ExceptionPlace, ExceptionId,
        Exception, Environment.NewLine);
    }
  }
}
