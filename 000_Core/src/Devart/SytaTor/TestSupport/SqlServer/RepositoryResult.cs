using System;

namespace Devart.SytaTor.TestSupport.SqlServer
{
  /// <summary>
  /// The outcome of a script the test support ran on a database (installing or removing the test
  /// framework, creating a test class or test): whether it failed, with the message and the error.
  /// </summary>
  public class RepositoryResult
  {
    public RepositoryResult(bool isError, string errorText = null, Exception exception = null)
    {
      IsError = isError;
      ErrorText = errorText;
      Exception = exception;
    }

    public bool IsError { get; }

    public string ErrorText { get; }

    public Exception Exception { get; }
  }
}
