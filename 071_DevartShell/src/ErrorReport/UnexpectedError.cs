/*
 * Builds a text report for an exception or a system-info request, writes it to one file in the
 * user's application data folder, and lets the user view it and mail it. The constructor picks
 * product information from the registered error handlers, generates the report at once and writes
 * the file, so the file exists before any form is shown. ShowReportForm shows either an info-only
 * dialog or the full error form, which may lead to SendErrorReport and to an application restart.
 * The log attachment path is only set when a content control is created, so a send attaches the
 * log only after that has happened.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Common;

namespace Devart.Shell.ErrorReport
{
  /// <summary>
  /// Error report implementation.
  /// </summary>
public sealed class UnexpectedError
{
  /// <summary>
  /// When true, SendErrorReport first asks the user for steps and comments; ShowReportForm
  /// overwrites it before each send it starts.
  /// </summary>
  public bool SpecifyAdditionalInfo = true;

  public UnexpectedError(Exception ex, object catcher, bool terminating, 
    bool fatalError, int exceptionPlace, string additionalStack = null)
  {
    IList<IErrorHandler> errorHandlers = (ServiceManager.GetService<IErrorReportService>() as UnhandledExceptionBaseHelper).ErrorHandlers;

    ShowSystemInfoException showSystemInfoException = ex as ShowSystemInfoException;
    // Handlers are tried from last to first, so the latest registered handler that answers wins;
    // for a system-info request, product info is also accepted only if its version equals the
    // requested provider version. If no version matches, the loop ends holding what handler 0
    // returned.
    for (int i = errorHandlers.Count - 1; i >= 0; i--)
    {
      productInfo = errorHandlers[i].GetProductInfo(catcher, ex);
      if ((productInfo != null) && 
        ((showSystemInfoException == null) || productInfo.Version.Equals(showSystemInfoException.ProviderVersion)))
        break;
    }

    // Also reached when the handler list is empty, since the field then keeps its default null.
    if (productInfo == null)
      throw new NullReferenceException("Product information was not found.", ex);

    exception = ex;
    showInfoOnly = exception is ShowSystemInfoException;
    this.catcher = catcher;
    this.terminating = terminating;
    this.fatalError = fatalError;
    this.exceptionPlace = exceptionPlace;

    // In info-only mode modules are loaded before generation and the additional stack is dropped.
    autoReportText = GenerateReport(ex is ShowSystemInfoException, showInfoOnly ? null : additionalStack);

    // Written at construction so the file exists while the user looks at the form; SendErrorReport
    // rewrites it only if user text is prepended.
    ReWriteFile(reportFilePath, autoReportText);
  }

  public string ReportFilePath
  {
    get { return reportFilePath; }
  }

  public string GetReportText()
  {
    return autoReportText.ToString();
  }
  
  public Control CreateErrorContentControl()
  {
    return CreateReportContentControl();
  }

  private static readonly string reportFileName = "Devart Error Report.txt";
  /// <summary>
  /// Static, so every instance writes the same file and each report replaces the previous one.
  /// </summary>
  private static readonly string reportFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), 
    reportFileName);

  private Exception exception;
  private object catcher;
  private bool terminating;
  private bool fatalError;
  private int exceptionPlace;
  private StringBuilder autoReportText;  
  private IProductInfo productInfo;
  /// <summary>
  /// Zip of the trace log, set by GetFilePath; stays null when tracing is off, the log is missing
  /// or compression failed, and is then sent as no attachment.
  /// </summary>
  private string compressedLog;
  /// <summary>
  /// Guards ShowReportForm against being entered again while its dialog is open.
  /// </summary>
  private bool isShown;
  private bool showInfoOnly;

  /// <summary>
  /// Sends error report.
  /// </summary>
  public void SendErrorReport()
  {
    string additionalInfo = string.Empty;
    bool addAdditionalInfo = false;
    bool cancel = false;

    AdditionalInfoForm addInfoForm = new AdditionalInfoForm();

    // Declining the additional-info dialog leads to a yes/no question, and answering no there
    // cancels the whole send, not just the extra text.
    if (SpecifyAdditionalInfo)
    {
      if (addInfoForm.ShowDialog() == DialogResult.Yes)
      {
        addAdditionalInfo = true;
      }
      else
      {
        if (ServiceManager.IsServiceLoaded(typeof(IMessageService)))
        {
          cancel = !ServiceManager.Messages.AskQuestion(null, StringsRes.AdditionalCancel);
        }
        else
        {
          cancel = DialogResult.No == MessageBox.Show(StringsRes.AdditionalCancel, Application.SafeTopLevelCaptionFormat, 
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
      }
    }

    // Steps come first, then comments; either part is skipped when its box is empty.
    if (!cancel && addAdditionalInfo)
    {
      if (addInfoForm.Steps.Length > 0)
      {
        additionalInfo = string.Format(CultureInfo.CurrentCulture, ShellSR.ErrorReport_StepsToReproduce, 
          Environment.NewLine, addInfoForm.Steps);
      }

      if ((addInfoForm.Comments.Length > 0))
      {
        additionalInfo += string.Format(CultureInfo.CurrentCulture, ShellSR.ErrorReport_UserComments, Environment.NewLine, 
          addInfoForm.Comments);
      }
    }
    // Disposed only after Steps and Comments have been read.
    addInfoForm.Dispose();
    
    if ((additionalInfo != string.Empty))
    {
      // Prepends to the same builder that GetReportText returns, followed by three newlines; a
      // second send prepends another block.
      autoReportText.Insert(0, string.Format(CultureInfo.CurrentCulture, "{0}{1}{1}{1}", additionalInfo, Environment.NewLine));
      ReWriteFile(reportFilePath, autoReportText);
    }

    if (!cancel)
    {
      // Recipient, names and subject all come from the product info chosen in the constructor.
      string emailAddress = productInfo.GetString(ProductInfoString.AuthorSupportEmail);
      string sendToName = string.Format(CultureInfo.CurrentCulture, ShellSR.ErrorReport_MailToName, productInfo.GetString(ProductInfoString.Product));
      string sendFromName = string.Format(CultureInfo.CurrentCulture, ShellSR.ErrorReport_MailFromName, productInfo.GetString(ProductInfoString.Title));
      string mailSubject = string.Format(CultureInfo.CurrentCulture, showInfoOnly ? ShellSR.SystemInfoReport_MailSubject : ShellSR.ErrorReport_MailSubject, 
        productInfo.GetString(ProductInfoString.Title));
      string mailMessage = autoReportText.ToString();
      string filePath = compressedLog;

      SendMail.Send(emailAddress, sendToName, sendFromName, mailSubject, mailMessage, filePath, 
        UnsafeNativeMethods.GetActiveWindow());
    }
  }

  /// <summary>
  /// Returns at once if a report form from this instance is already showing; the finally block
  /// clears the flag even when a dialog throws.
  /// </summary>
  public void ShowReportForm()
  {
    if (isShown)
      return;

    isShown = true;

    try
    {
      ErrorReportContentsForm contentsForm = new ErrorReportContentsForm(CreateReportContentControl());

      // In info-only mode, OK sends at once without asking for steps or comments.
      if (showInfoOnly)
      {
        contentsForm.ShowInfoOnly = true;
        if (contentsForm.ShowDialog() == DialogResult.OK)
        {
          SpecifyAdditionalInfo = false;
          SendErrorReport();
        }
      }
      else
        ShowErrorReportForm(contentsForm);
      contentsForm.Dispose();
    }
    finally
    {
      isShown = false;
    }
  }

  private ReportContentControl CreateReportContentControl()
  {
    // Info-only reports show no file path, and no log is compressed for them.
    string filePath = showInfoOnly ? null : GetFilePath();
    return new ReportContentControl(autoReportText.ToString(), filePath);
  }

  private void ShowErrorReportForm(ErrorReportContentsForm contentsForm)
  {
    ErrorReportForm reportForm = new ErrorReportForm(string.Empty, productInfo.GetString(ProductInfoString.Title), 
      contentsForm, terminating, fatalError, productInfo.GetImage(ProductImage.Logo), exception, Guid.NewGuid());
    reportForm.Icon = ServiceManager.Shell.ProductInfo.Icon;

    // The main window is used as owner only when it exists and its handle has been created.
    bool owner = (ServiceManager.MainWindow != null) && (ServiceManager.MainWindow.Handle != IntPtr.Zero);

    DialogResult dialogResult = DialogResult.None;

    if (owner)
      dialogResult = reportForm.ShowDialog(ServiceManager.MainWindow);
    else
    {
      // Without an owner, the dialog runs on its own thread while this thread pumps messages every
      // 50 ms until it ends, and dialogResult is read only after that loop.
      Thread appBase = new Thread(() => dialogResult = reportForm.ShowDialog());

      appBase.Start();

      while (appBase.IsAlive)
      {
        Thread.Sleep(50);
        Application.DoEvents();
      }
    }

    // Yes means send; the form's ShowAdditional choice decides whether the user is asked for steps
    // and comments.
    if (dialogResult == DialogResult.Yes)
    {
      SpecifyAdditionalInfo = reportForm.ShowAdditional;
      SendErrorReport();
    }

    // The tracer is closed before a new instance is started with the same arguments.
    if (reportForm.NeedRestart)
    {
      Tracer.Close();
      AppRestart();
      // if terminating = true, .Net will terminate process by itself, so it will be better to allow it, to prevent nasty repeats of error dialog
      if (!terminating)
        UnsafeNativeMethods.TerminateProcess(UnsafeNativeMethods.GetCurrentProcess(), 0);
    }
    reportForm.Dispose();
  }

  private static void AppRestart()
  {
    string cmdLine = Environment.CommandLine;

		// Skips the executable token of the command line, quoted or not, so only the arguments are
		// passed to the new process; with no space and no quote, no arguments are passed.
		int startIndex = (cmdLine.StartsWith("\"") ? cmdLine.IndexOf('"', 1) : cmdLine.IndexOf(' ')) + 1;
    if (startIndex == 0)
      startIndex = cmdLine.Length;
    // Example: "\"C:\\a.exe\" /x" gives the index of the closing quote plus one, so the arguments
    // are " /x"; "a.exe /x" gives 6, so they are "/x".
    string guidArguments = cmdLine.Substring(startIndex);

    Process.Start(new ProcessStartInfo(Application.ExecutablePath, guidArguments));
  }

  /// <summary>
  /// Generates error report.
  /// </summary>
  private StringBuilder GenerateReport(bool loadModules, string additionalStack)
  {
    StringBuilder result = new StringBuilder();

    // Registered but unloaded modules are loaded first, so their handlers can add sections; a
    // failed load becomes a line at the top of the report.
    if (loadModules)
    {
      foreach (Guid guid in ServiceManager.Modules.GetModuleList())
      {
        if (ServiceManager.Modules.IsModuleRegistered(guid) && !ServiceManager.Modules.IsModuleLoaded(guid))
        {
          try
          {
            ServiceManager.Modules.LoadModule(guid);
          }
          catch (Exception ex)
          {
            result.AppendLine("Cannot load module " + guid + ": " + ex.Message);
          }
        }
      }
    }

    List<Exception> errorsDuringReportGeneration = new List<Exception>();

    int exceptionTextStartPos = 0;

    // Sections follow this fixed order, and each section collects text from every handler in turn.
    AddErrorReportText(result, ErrorReportInfoType.GeneralInfo, errorsDuringReportGeneration);

    if (!showInfoOnly)
    {
      AddErrorReportText(result, ErrorReportInfoType.ExceptionInfo, errorsDuringReportGeneration);
      // Captured after the exception section, so diagnostics inserted later land between
      // the exception and the following sections.
      exceptionTextStartPos = result.Length;
    }

    AddErrorReportText(result, ErrorReportInfoType.Product, errorsDuringReportGeneration);
    AddErrorReportText(result, ErrorReportInfoType.Connection, errorsDuringReportGeneration);
    AddErrorReportText(result, ErrorReportInfoType.WorkspaceState, errorsDuringReportGeneration);
    AddErrorReportText(result, ErrorReportInfoType.LoadedAssemblies, errorsDuringReportGeneration);
    AddErrorReportText(result, ErrorReportInfoType.SystemInfo, errorsDuringReportGeneration);
    AddErrorReportText(result, ErrorReportInfoType.MiscInfo, errorsDuringReportGeneration);

    // Errors raised by handlers are listed in the report instead of stopping generation.
    if (errorsDuringReportGeneration.Count > 0)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine().Append("Exceptions during error report Generation:");

      foreach (Exception ex in errorsDuringReportGeneration)
        ShellErrorHandler.GenerateExceptionInfo(sb, catcher, ex, 0, exceptionPlace, 0);

      // Generation errors and the additional stack are inserted at the same position, so the stack
      // text inserted later ends up before the error list; the position is 0 in show-info-only
      // mode, because the exception section is skipped there.
      result.Insert(exceptionTextStartPos, sb);
    }

    if (!string.IsNullOrEmpty(additionalStack))
      result.Insert(exceptionTextStartPos, $"{Environment.NewLine}Additional Stack: {additionalStack}{Environment.NewLine}");

    return result;
  }

  private void AddErrorReportText(StringBuilder text, ErrorReportInfoType category, List<Exception> errorsDuringReportGeneration)
  {
    // Handlers are called in list order here, the reverse of the product-info lookup; a handler
    // that throws is recorded and the next one still runs.
    foreach (IErrorHandler handler in ((UnhandledExceptionBaseHelper)ServiceManager.GetService<IErrorReportService>()).ErrorHandlers)
    {
      try 
      {
        handler.AddErrorReportText(category, text, catcher, exception, productInfo, exceptionPlace);
      }
      catch (Exception ex)
      {
        errorsDuringReportGeneration.Add(ex);
      }
    }
  }
  
  /// <summary>
  /// Rewrites file.
  /// </summary>
  private void ReWriteFile(string filePath, StringBuilder reportText)
  {
    try
    {
      // A read-only flag is cleared so the delete can succeed; IO and access errors are only
      // traced, and the write below is still tried.
      if (File.Exists(filePath))
      {
        FileAttributes fileAttributes = File.GetAttributes(filePath);
        const FileAttributes hasReadOnly = FileAttributes.ReadOnly;
        if ((fileAttributes & hasReadOnly) == hasReadOnly)
        {
          fileAttributes &= ~FileAttributes.ReadOnly;
          File.SetAttributes(filePath, fileAttributes);
        }
        File.Delete(filePath);
      }
    }
    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
    {
      Tracer.WriteException(ex);
    }

    try
    {
      // The writer is opened without append, so it creates or truncates the file; if this fails,
      // the report stays only in memory.
      using (TextWriter tw = new StreamWriter(filePath, false))
      {
        tw.Write(reportText);
      }
    }
    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
    {
      Tracer.WriteException(ex);
    }
  }

  private string GetFilePath()
  {
    string filePath;

    // The log is compressed only when tracing is on and the log file exists; the zip is written
    // next to it with ".zip" added.
    if (((Tracer.Level != 0)) && File.Exists(Tracer.LogFilePath))
    {
      try
      {
        compressedLog = Tracer.LogFilePath + ".zip";
        FileUtils.CompressFile(compressedLog, new string[] { Tracer.LogFilePath });
        // Both paths are returned on separate lines for display in the content control.
        filePath = reportFilePath + Environment.NewLine + compressedLog;
      }
      catch (Exception)
      {
        // On any compression error the attachment is dropped and only the report path is shown.
        compressedLog = null;
        filePath = reportFilePath;
      }
    }
    else
      return reportFilePath;

    return filePath;
  }
}
}
