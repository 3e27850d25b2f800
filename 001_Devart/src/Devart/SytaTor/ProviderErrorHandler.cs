/*
 * Classifies exceptions for an IDE error handler: which ones count as ordinary messages, whether
 * they are shown, and an optional custom text. Showing depends on the IDE type, or on whether the
 * sender or the exception's inner chain traces to this assembly or to any assembly whose name
 * starts with "Devart.". Fatal checks, message tracking and report text add nothing.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Ionic.Zip;

namespace Devart.SytaTor
{
  public class ProviderErrorHandler : IErrorHandler
  {
    private bool IsFromThisAssembly(object o)
    {
      return IsFromThisAssembly(GetType().Assembly.FullName, o);
    }

    /// <summary>
    /// A Type is matched by assembly-name prefix; an Exception walks its inner chain until a
    /// frame's reflected type matches; null or any other object gives false.
    /// </summary>
    private static bool IsFromThisAssembly(string assemblyName, object o)
    {
      if (o == null)
        return false;

      Exception exception;
      Type type = o as Type;
      if (type != null)
      {
        // The "Devart." fallback widens the match to every assembly with that prefix.
        if (assemblyName == null)
          assemblyName = "Devart.";

        return type.Assembly.FullName.StartsWith(assemblyName);
      }
      else
        for (exception = o as Exception; exception != null; exception = exception.InnerException)
        {
          // An outer exception thrown elsewhere still matches if an inner one was thrown by a
          // matching type.
          if (exception.TargetSite != null && IsFromThisAssembly(assemblyName, exception.TargetSite.ReflectedType))
            return true;
        }

      return false;
    }

    private static bool IsFromThisAssembly(string assemblyName, object o1, Exception e)
    {
      return IsFromThisAssembly(assemblyName, o1) || IsFromThisAssembly(assemblyName, e);
    }

    public bool ShouldTrackMessages(Control control)
    {
        return false;
    }

    public bool HandleException(object sender, Exception ex)
    {
      return ex is ExecuteLargeScriptException;
    }
    
    #region IErrorHandler interface implementation

    public virtual bool IsMessageException(object sender, Exception ex)
    {
      return
      (
        ex is DbException ||
        ex is DbProviderException ||
        ex is ZipException ||
        ex is System.TimeoutException ||
        ex is DBConcurrencyException
      );
    }

    public bool ShouldShowMessageException(object sender, Exception ex)
    {
      // Inside VS every exception is shown; otherwise only database or zip errors, or those traced
      // to a matching assembly.
      return ServiceManager.Shell.IdeType == IdeType.VS
        || (ex is DbException
          || ex is ZipException
          || IsFromThisAssembly(sender)
          || IsFromThisAssembly(ex)
          || IsFromThisAssembly(null, sender, ex)
          );
    }

    public virtual string GetCustomMessage(Exception ex)
    {
      // Only provider exceptions get a prefix; returning null keeps the default message.
      if (ex is Common.DbProviderException)
        return ProviderSR.ConnectionErrorOccurred + Environment.NewLine + ex.Message;

      return null;
    }

    public bool IsFatalException(object sender, Exception ex)
    {
      return false;
    }

    public void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, IProductInfo productInfo, ErrorReportData errorReportData)
    {
    }

    #endregion
  }
}
