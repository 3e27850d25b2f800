using System;

namespace Devart.Shell
{
  /// <summary>Thrown when an operation is asked to change or start again while it runs.</summary>
  public class AlreadyRunningException : InvalidOperationException
  {
    public AlreadyRunningException()
      : base("The operation is already running.")
    {
    }
  }
}
