using System;
using Devart.Shell;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// Takes the errors of a repository fill or describe; true when it handled the error, so the work
  /// goes on.
  /// </summary>
  public interface IErrorHandler
  {
    bool ProcessException(Exception exception, ErrorCategory category);
  }
}
