using System;
using Devart.SytaTor;
using Devart.SytaTor.TestSupport.SqlServer;

namespace TestExecutedEvents
{
  /// <summary>
  /// Tells that a test of a batch has run (or was not reached), with its result.
  /// </summary>
  internal class TestExecutedEventArgs : EventArgs
  {
    public TestExecutedEventArgs(IDbObjectModel test, TestResult testResult)
    {
      Test = test;
      TestResult = testResult;
    }

    public IDbObjectModel Test { get; }

    public TestResult TestResult { get; }
  }
}
