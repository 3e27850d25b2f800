using System;
using Devart.SytaTor;

namespace TestExecutingEvents
{
  /// <summary>
  /// Tells that a test of a batch starts running.
  /// </summary>
  internal class TestExecutingEventArgs : EventArgs
  {
    public TestExecutingEventArgs(IDbObjectModel test)
    {
      Test = test;
    }

    public IDbObjectModel Test { get; }
  }
}
