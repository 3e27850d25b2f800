using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>The shell's handling of unhandled exceptions, which the parts' error handlers join.</summary>
  [Guid("F5215222-E9C8-4AAF-B189-CAE3DCE50E6C")]
  public interface IErrorReportService
  {
    void AddErrorHandler(IErrorHandler handler);

    void RemoveErrorHandler(IErrorHandler handler);

    /// <summary>True when some error handler takes the exception for an expected failure to show as a message.</summary>
    bool IsMessageException(object sender, Exception ex);
  }
}
