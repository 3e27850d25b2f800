using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell.ErrorReport
{
  /// <summary>
  /// Base of a product's error handler. By default the handler claims the exceptions and
  /// controls that belong to its own assembly (CheckMembership): it gives its shell's product
  /// information for them and tracks the window messages of its controls. MessageException is
  /// a message exception, shown as a message; out of memory, stack overflow and access
  /// violations are fatal. A derived handler writes its sections of the error report, each
  /// headed by DelimiterTop + title + DelimiterBottom.
  /// </summary>
  public abstract class ErrorHandlerBase : IErrorHandler
  {
    /// <summary>Put before a section's title (a blank line, then the rule).</summary>
    public static readonly string DelimiterTop = Environment.NewLine + "========== ";

    /// <summary>Put after a section's title.</summary>
    public static readonly string DelimiterBottom = " ==========" + Environment.NewLine;

    protected readonly IShell shell;

    protected ErrorHandlerBase(IShell shell)
    {
      this.shell = shell;
    }

    #region IErrorHandler

    public virtual bool ShouldSuppressException(object sender, Exception ex)
    {
      return false;
    }

    public virtual bool IsMessageException(object sender, Exception ex)
    {
      return ex is MessageException;
    }

    public virtual bool ShouldShowMessageException(object sender, Exception ex)
    {
      return IsMessageException(sender, ex);
    }

    public virtual bool IsFatalException(object sender, Exception ex)
    {
      return ex is OutOfMemoryException || ex is StackOverflowException || ex is AccessViolationException;
    }

    /// <summary>The message to show instead of the exception's own; null keeps its own.</summary>
    public virtual string GetCustomMessage(Exception ex)
    {
      return null;
    }

    public virtual bool ShouldTrackMessages(Control control)
    {
      return CheckMembership(GetType().Assembly, control);
    }

    /// <summary>The shell's product when the exception or its sender belongs to the handler's assembly; else null.</summary>
    public virtual IProductInfo GetProductInfo(object sender, Exception ex)
    {
      if (shell == null)
        return null;
      Assembly own = GetType().Assembly;
      if (CheckMembership(own, ex) || CheckMembership(own, sender))
        return shell.ProductInfo;
      return null;
    }

    public abstract void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, Exception exception,
      IProductInfo productInfo, int exceptionPlace);

    #endregion

    /// <summary>
    /// Whether the object comes from the assembly (the shell's own assembly when null): an
    /// exception when a method of its stack (or of an inner exception's) is declared there, a
    /// control when it or one of its parents is of a type from there, any other object by its
    /// type.
    /// </summary>
    public static bool CheckMembership(Assembly assembly, object obj)
    {
      if (obj == null)
        return false;
      if (assembly == null)
        assembly = typeof(ErrorHandlerBase).Assembly;

      Exception exception = obj as Exception;
      if (exception != null)
      {
        for (Exception e = exception; e != null; e = e.InnerException)
        {
          if (e.GetType().Assembly == assembly)
            return true;
          StackFrame[] frames = new StackTrace(e, false).GetFrames();
          if (frames == null)
            continue;
          foreach (StackFrame frame in frames)
          {
            MethodBase method = frame.GetMethod();
            if (method != null && method.DeclaringType != null && method.DeclaringType.Assembly == assembly)
              return true;
          }
        }
        return false;
      }

      Control control = obj as Control;
      if (control != null)
      {
        for (Control c = control; c != null; c = c.Parent)
        {
          if (c.GetType().Assembly == assembly)
            return true;
        }
        return false;
      }

      return obj.GetType().Assembly == assembly;
    }
  }
}
