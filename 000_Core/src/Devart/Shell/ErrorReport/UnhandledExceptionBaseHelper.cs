using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell.Utils;

namespace Devart.Shell.ErrorReport
{
  /// <summary>
  /// The shell's error report service: it catches the application's unhandled exceptions and those
  /// passed to ServiceManager.HandleException, asks the registered error handlers whether an
  /// exception is suppressed, a plain message or fatal, and shows the error report (or the message).
  /// Shells derive from it to change how the report is shown (console mode) or to deal with an
  /// exception before it is reported (PreProcessException).
  /// </summary>
  public class UnhandledExceptionBaseHelper : IErrorReportService
  {
    /// <summary>Exception place: passed to ServiceManager.HandleException.</summary>
    protected const int HandledExceptionPlace = 0;

    /// <summary>Exception place: unhandled in the application domain.</summary>
    protected const int AppDomainExceptionPlace = 1;

    /// <summary>Exception place: unhandled on a Windows Forms thread.</summary>
    protected const int ThreadExceptionPlace = 2;

    private readonly List<IErrorHandler> errorHandlers = new List<IErrorHandler>();
    private bool initialized;
    private bool reportingEnabled = true;
    private int reporting;

    /// <summary>Set once a fatal error has been reported; later exceptions are only traced.</summary>
    protected bool fatalErrorReported;

    /// <summary>The registered error handlers in registration order.</summary>
    public IList<IErrorHandler> ErrorHandlers
    {
      get { return errorHandlers; }
    }

    /// <summary>Whether exceptions are reported to the user; otherwise they are only traced.</summary>
    public bool ReportingEnabled
    {
      get { return reportingEnabled; }
    }

    /// <summary>
    /// Hooks the unhandled-exception events of the application domain and of Windows Forms, and
    /// makes this service the one that ServiceManager.HandleException and TraceException call.
    /// </summary>
    protected void Init()
    {
      if (initialized)
        return;
      initialized = true;
      AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
      try
      {
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
      }
      catch (InvalidOperationException)
      {
        // Windows already exist: the mode can no longer change, the event still comes.
      }
      Application.ThreadException += OnThreadException;
      ServiceManager.HandleExceptionDelegate = HandleException;
      ServiceManager.TraceExceptionDelegate = TraceException;
    }

    /// <summary>
    /// Turns reporting to the user on or off; when off (a test host, or after the main window has
    /// closed) exceptions are only traced.
    /// </summary>
    public void Initialize(bool enableReporting)
    {
      Init();
      reportingEnabled = enableReporting;
    }

    /// <summary>Unhooks the events hooked by Init.</summary>
    public void Terminate()
    {
      if (!initialized)
        return;
      initialized = false;
      AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
      Application.ThreadException -= OnThreadException;
      if (ServiceManager.HandleExceptionDelegate == (ExceptionHandler)HandleException)
        ServiceManager.HandleExceptionDelegate = null;
      if (ServiceManager.TraceExceptionDelegate == (ExceptionHandler)TraceException)
        ServiceManager.TraceExceptionDelegate = null;
    }

    public void AddErrorHandler(IErrorHandler handler)
    {
      if (handler == null)
        throw new ArgumentNullException("handler");
      lock (errorHandlers)
        if (!errorHandlers.Contains(handler))
          errorHandlers.Add(handler);
    }

    public void RemoveErrorHandler(IErrorHandler handler)
    {
      lock (errorHandlers)
        errorHandlers.Remove(handler);
    }

    public bool IsMessageException(object sender, Exception ex)
    {
      foreach (IErrorHandler handler in GetHandlers())
        if (handler.IsMessageException(sender, ex))
          return true;
      return false;
    }

    /// <summary>Reports an exception that the code caught and handed on.</summary>
    public void HandleException(object sender, Exception exception)
    {
      ProcessException(sender, exception, false, HandledExceptionPlace, null);
    }

    /// <summary>Writes the exception to the trace log only.</summary>
    public void TraceException(object sender, Exception exception)
    {
      if (exception == null)
        return;
      Tracer.WriteErrorLine("{0}: {1}", sender != null ? sender.GetType().FullName : "null", exception);
    }

    /// <summary>
    /// Deals with an unhandled exception before it is reported; true when it is dealt with and
    /// must not be reported.
    /// </summary>
    protected virtual bool PreProcessException(object sender, UnhandledExceptionEventArgs e)
    {
      return false;
    }

    /// <summary>
    /// Shows the exception: as a message box when <paramref name="showMessage"/> is set, else as
    /// the error report dialog.
    /// </summary>
    protected virtual void ShowErrorReport(object sender, Exception ex, bool terminating, bool fatal, bool showMessage,
      int exceptionPlace, string additionalStack)
    {
      if (showMessage)
      {
        string message = GetCustomMessage(ex) ?? ex.Message;
        IMessageService messages = ServiceManager.TryGetService<IMessageService>();
        if (messages != null)
          messages.ShowError(null, message);
        else
          MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      new UnexpectedError(ex, sender, terminating, fatal, exceptionPlace, additionalStack).ShowReportForm();
    }

    /// <summary>Writes the error to the console; without showMessage it also saves the report file.</summary>
    protected static void ShowErrorReportInConsoleMode(object sender, Exception ex, bool terminating, bool fatal, bool showMessage,
      int exceptionPlace, IProductInfo productInfo, string additionalStack)
    {
      UnhandledExceptionCommandLineHelper.ShowErrorReportInConsoleMode(sender, ex, terminating, fatal, showMessage, exceptionPlace,
        productInfo, additionalStack);
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      if (PreProcessException(sender, e))
        return;
      Exception exception = e.ExceptionObject as Exception;
      if (exception == null)
      {
        Tracer.WriteErrorLine("Unhandled non-exception object: {0}", e.ExceptionObject);
        return;
      }
      ProcessException(sender, exception, e.IsTerminating, AppDomainExceptionPlace, null);
    }

    private void OnThreadException(object sender, ThreadExceptionEventArgs e)
    {
      if (PreProcessException(sender, new UnhandledExceptionEventArgs(e.Exception, false)))
        return;
      ProcessException(sender, e.Exception, false, ThreadExceptionPlace, null);
    }

    private void ProcessException(object sender, Exception exception, bool terminating, int exceptionPlace, string additionalStack)
    {
      if (exception == null)
        return;
      TraceException(sender, exception);
      // A cancellation (the user's No or Cancel, thrown so that the caller stops) is no error to report.
      if (!reportingEnabled || fatalErrorReported || exception is OperationCanceledException)
        return;
      // An exception raised while a report is being shown is traced only, so that a failing
      // report dialog cannot open reports without end.
      if (Interlocked.CompareExchange(ref reporting, 1, 0) != 0)
        return;
      try
      {
        List<IErrorHandler> handlers = GetHandlers();
        bool showMessage = false;
        bool fatal = terminating;
        foreach (IErrorHandler handler in handlers)
        {
          if (handler.ShouldSuppressException(sender, exception))
            return;
          if (handler.IsMessageException(sender, exception) || handler.ShouldShowMessageException(sender, exception))
            showMessage = true;
          if (handler.IsFatalException(sender, exception))
            fatal = true;
        }
        if (fatal)
        {
          showMessage = false;
          fatalErrorReported = true;
        }
        ShowErrorReport(sender, exception, terminating, fatal, showMessage, exceptionPlace, additionalStack);
      }
      catch (Exception reportException)
      {
        TraceException(this, reportException);
      }
      finally
      {
        Interlocked.Exchange(ref reporting, 0);
      }
    }

    private string GetCustomMessage(Exception ex)
    {
      foreach (IErrorHandler handler in GetHandlers())
      {
        string message = handler.GetCustomMessage(ex);
        if (message != null)
          return message;
      }
      return null;
    }

    private List<IErrorHandler> GetHandlers()
    {
      lock (errorHandlers)
        return new List<IErrorHandler>(errorHandlers);
    }
  }
}
