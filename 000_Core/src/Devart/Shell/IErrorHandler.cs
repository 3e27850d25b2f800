using System;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A part's say in how the shell treats an unhandled exception: whether it is suppressed, only
  /// shown as a message, fatal, which message is shown, which windows' messages are watched, and
  /// the part's sections of the error report.
  /// </summary>
  public interface IErrorHandler
  {
    /// <summary>True when the exception is ignored altogether.</summary>
    bool ShouldSuppressException(object sender, Exception ex);

    /// <summary>True when the exception is an expected failure shown as a plain message, not reported.</summary>
    bool IsMessageException(object sender, Exception ex);

    bool ShouldShowMessageException(object sender, Exception ex);

    bool IsFatalException(object sender, Exception ex);

    /// <summary>The message shown for the exception, or null for its own.</summary>
    string GetCustomMessage(Exception ex);

    bool ShouldTrackMessages(Control control);

    /// <summary>The product the exception belongs to, when it is the handler's; else null.</summary>
    IProductInfo GetProductInfo(object sender, Exception ex);

    /// <summary>Appends the handler's text of a report section; exceptionPlace tells where the exception was caught.</summary>
    void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, Exception exception,
      IProductInfo productInfo, int exceptionPlace);
  }
}
