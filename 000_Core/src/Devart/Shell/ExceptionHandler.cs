using System;

namespace Devart.Shell
{
  /// <summary>
  /// Handles or traces an exception that <paramref name="sender"/> met; the type of
  /// ServiceManager.HandleExceptionDelegate and TraceExceptionDelegate.
  /// </summary>
  public delegate void ExceptionHandler(object sender, Exception exception);
}
