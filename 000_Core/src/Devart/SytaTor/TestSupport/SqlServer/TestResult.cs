using System;

namespace Devart.SytaTor.TestSupport.SqlServer
{
  /// <summary>
  /// The outcome of one test run: its status, the message the framework gave (or the error that kept
  /// it from running) and how long it took, in milliseconds.
  /// </summary>
  public class TestResult
  {
    public TestResult(TestStatus status, string message, double duration)
    {
      Status = status;
      Message = message;
      Duration = duration;
    }

    public TestResult(Exception exception)
      : this(TestStatus.Error, exception.Message, 0d)
    {
      Exception = exception;
    }

    public TestStatus Status { get; }

    public string Message { get; }

    public double Duration { get; }

    public Exception Exception { get; }

    public string GetErrorMessage()
    {
      return Status == TestStatus.Succeded ? null : Message;
    }
  }
}
