/*
 * Builds a plain-text error or system-information report, writes it to a file under the user's
 * application data folder on construction, and drives the dialogs for viewing it, mailing it to
 * support and restarting. The constructor runs GenerateReport, which asks ErrorReportService for
 * each section in a fixed order, then SaveErrorReportToFile. Show leads to ShowErrorReportDialog
 * and SendLogToSupportAsync. The send step may prepend user text to the shared errorInfo builder
 * and re-save it. It attaches the zipped trace log only if OpenFilesAndZipAttachment produced one
 * earlier in Show.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.ErrorReport;

internal sealed class ErrorReport
{
  private Guid uniqueErrorId;
  private readonly Exception exc;
  private readonly object context;
  private readonly bool designTime;
  private readonly bool webRunning;
  private readonly int layersCount;
  private readonly StringBuilder errorInfo;
  private readonly IProductInfo product;

  /// <summary>
  /// Set only by OpenFilesAndZipAttachment; while null or empty the mail carries no attachment.
  /// </summary>
  private string absFilePathToCompressedLog;
  private bool busy;
  private readonly bool systemInfoReport;
  private readonly string filePath;
  private static readonly string name = "Devart Error Report.txt";
  private ErrorReportService errorReportService;

  /// <summary>
  /// When true, sending first shows AdditionalInfoDialog; when false, system-info reports show
  /// SystemInfoDialog and other reports are sent with no dialog.
  /// </summary>
  public bool NeedEmail = true;

  public ErrorReport(ErrorReportService service, Exception exc, object context, bool designTime, 
    bool webRunning, int layersCount, string NewUserComment = null)
  {
    this.ErrorReportService = service;

    product = ServiceManager.Shell.ProductInfo;
    // The original exception becomes the inner exception, so it is kept when product info is
    // missing.
    if (product == null)
      throw new NullReferenceException("Product information was not found.", exc);
    uniqueErrorId = Guid.NewGuid();
    this.exc = exc;
    // A ShowSystemInfoException marks a system-information report: no exceptions section, no user
    // comment, and a different mail subject and view mode.
    systemInfoReport = this.exc is ShowSystemInfoException;
    this.context = context;
    this.designTime = designTime;
    this.webRunning = webRunning;
    this.layersCount = layersCount;
    errorInfo = GenerateReport(systemInfoReport, systemInfoReport ? null : NewUserComment);

    // Application data folder, then company name, then product name, then the fixed file name, so
    // each product keeps one report file that every new report replaces.
    filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), product.GetString(ProductInfoString.CompanyName), 
      product.GetString(ProductInfoString.Name), name);
    SaveErrorReportToFile(FilePath, errorInfo);
  }

  #region Properties

  public string FilePath
  {
    get { return filePath; }
  }

  private ErrorReportService ErrorReportService
  {
    get { return errorReportService; }
    set { errorReportService = value; }
  }

  #endregion
  
  #region Methods

  public string GetLogCopy()
  {
    return errorInfo.ToString();
  }

  /// <summary>
  /// Declared async void, so callers such as Show cannot await it and carry on once the mail send
  /// starts awaiting.
  /// </summary>
  public async void SendLogToSupportAsync()
  {
    string additionalInfo = string.Empty;
    string fromEmail = string.Empty;
    bool hasAdditionalInfo = false;
    bool cancelled = false;

    if (NeedEmail)
    {
      AdditionalInfoDialog additionalInfoDialog = new AdditionalInfoDialog();
      // Any result but Yes asks whether to keep sending: a yes answer sends without extra info, a
      // no answer cancels. The message service is used when loaded, a MessageBox otherwise.
      if (additionalInfoDialog.ShowDialog() == DialogResult.Yes)
        hasAdditionalInfo = true;
      else if (ServiceManager.IsServiceLoaded<IMessageService>())
        cancelled = !ServiceManager.Messages.AskQuestion((IWin32Window)null, StringsRes.AdditionalCancel);
      else
        cancelled = DialogResult.No == MessageBox.Show(StringsRes.AdditionalCancel, Application.SafeTopLevelCaptionFormat,
          MessageBoxButtons.YesNo, MessageBoxIcon.Question);

      if (!cancelled && hasAdditionalInfo)
      {
        if (additionalInfoDialog.StepsToReproduce.Length > 0)
          additionalInfo = string.Format(CultureInfo.CurrentCulture, ShellSR.ErrorReport_StepsToReproduce, Environment.NewLine, additionalInfoDialog.StepsToReproduce);
        if (additionalInfoDialog.UserComments.Length > 0)
          additionalInfo += string.Format(CultureInfo.CurrentCulture, ShellSR.ErrorReport_UserComments, Environment.NewLine, additionalInfoDialog.UserComments);
        if (additionalInfoDialog.Email.Length > 0)
          fromEmail = additionalInfoDialog.Email;
      }
      additionalInfoDialog.Dispose();

      if (additionalInfo != string.Empty)
      {
        // Prepends the user's text plus three line breaks and rewrites the file, so the saved
        // report matches the mailed one.
        errorInfo.Insert(0, string.Format(CultureInfo.CurrentCulture, "{0}{1}{1}{1}", additionalInfo, Environment.NewLine));
        SaveErrorReportToFile(FilePath, errorInfo);
      }
    }
    else if (systemInfoReport)
    {
      // Reached only when NeedEmail is false; a non-system report skips both branches and is sent
      // as is.
      SystemInfoDialog systemInfoDialog = new SystemInfoDialog();
      if (systemInfoDialog.ShowDialog() != DialogResult.Yes)
        cancelled = true;
      fromEmail = systemInfoDialog.Email;
      systemInfoDialog.Dispose();
    }

    if (cancelled)
      return;

    string subject = string.Format(CultureInfo.CurrentCulture,
      systemInfoReport ? ShellSR.SystemInfoReport_MailSubject : ShellSR.ErrorReport_MailSubject,
      product.GetString(ProductInfoString.ProductName));
    string attachment = string.IsNullOrEmpty(absFilePathToCompressedLog)
      ? string.Empty
      : Convert.ToBase64String(File.ReadAllBytes(absFilePathToCompressedLog));
    string fromName = null;

    ILicenseInfo license = ServiceManager.Shell.ProductInfo as ILicenseInfo;
    // The license owner always supplies the sender name, but supplies the email only when the user
    // typed none.
    if (license != null && license.Owner != null)
    {
      fromName = license.Owner.FirstName;
      if (string.IsNullOrEmpty(fromEmail))
        fromEmail = license.Owner.Email;
    }

    bool sent = await DevartMail.Send(new SendEmailData
    {
      FromEmail = fromEmail,
      FromName = fromName,
      Subject = subject,
      Message = errorInfo.ToString(),
      Attachment = attachment
    });

    if (!sent)
    {
      if (ServiceManager.IsServiceLoaded<IMessageService>())
        ServiceManager.Messages.ShowWarning((IWin32Window)null, ShellSR.CannotSendErrorReportEmail);
      else
        MessageBox.Show(ShellSR.CannotSendErrorReportEmail, Application.SafeTopLevelCaptionFormat,
          MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }
  }

  public void Show()
  {
    // To avoid duplicate request while the first one is shown
    if (this.busy)
      return;

    this.busy = true;
    try
    {
      // System-info reports skip zipping, so they never get a log attachment; error reports pass
      // the viewer the list of file paths.
      ErrorReportViewDialog viewDialog = new ErrorReportViewDialog(errorInfo.ToString(), systemInfoReport ? null : OpenFilesAndZipAttachment());
      if (systemInfoReport)
      {
        viewDialog.SystemInfoMode = true;
        DialogResult viewResult = viewDialog.ShowDialog();
        viewDialog.Dispose();
        // OK sends through the SystemInfoDialog branch by clearing NeedEmail; the return still
        // passes through finally, which clears busy.
        if (viewResult == DialogResult.OK)
        {
          NeedEmail = false;
          SendLogToSupportAsync();
          return;
        }
      }
      else
      {
        ShowErrorReportDialog(viewDialog);
        viewDialog.Dispose();
      }
    }
    finally
    {
      this.busy = false;
    }
  }

  private void ShowErrorReportDialog(ErrorReportViewDialog viewDialog)
  {
    ErrorReportDialog dialog = new ErrorReportDialog(string.Empty, product.GetString(ProductInfoString.ProductName), viewDialog,
      designTime, webRunning, product.GetImage(ProductImage.Logo), exc, uniqueErrorId);
    dialog.Icon = ServiceManager.Shell.ProductInfo.Icon;

    // The main window becomes the owner only once its handle exists; otherwise the dialog has no
    // owner.
    DialogResult result = ServiceManager.MainWindow != null && ServiceManager.MainWindow.Handle != IntPtr.Zero
      ? dialog.ShowDialog(ServiceManager.MainWindow)
      : dialog.ShowDialog();

    if (result == DialogResult.Yes)
    {
      NeedEmail = dialog.AskAdditionalInfo;
      SendLogToSupportAsync();
    }

    // The tracer is closed before the new instance starts. The current process is then killed with
    // exit code 0 unless at design time, in which case the Dispose below is reached.
    if (dialog.RestartApplication)
    {
      Tracer.Close();
      RestartApplication();
      if (!designTime)
        UnsafeNativeMethods.TerminateProcess(UnsafeNativeMethods.GetCurrentProcess(), 0u);
    }
    dialog.Dispose();
  }

  private static void RestartApplication()
  {
    string commandLine = Environment.CommandLine;
    // Skips the executable token. For "a b.exe" -x the closing quote is at 8 and the arguments
    // become " -x"; for app.exe -x the space is at 7, giving "-x"; no space or no closing quote
    // gives no arguments.
    int index = commandLine.StartsWith("\"") ? commandLine.IndexOf('"', 1) : commandLine.IndexOf(' ');
    string arguments = index < 0 ? string.Empty : commandLine.Substring(index + 1);
    new Process { StartInfo = new ProcessStartInfo(Application.ExecutablePath, arguments) }.Start();
  }

  private StringBuilder GenerateReport(bool systemInfoReport, string additionalStack)
  {
    StringBuilder errorInfo = new StringBuilder();

    // Loads every registered but unloaded module so the module sections can list it. Each failure
    // becomes a "Cannot load module" line at the top of the report instead of stopping it.
    if (systemInfoReport)
    {
      ModuleManager manager = (ModuleManager)ServiceManager.Modules;
      foreach (Guid guid in manager.GetModuleList())
        if (manager.IsModuleRegistered(guid) && !manager.IsModuleLoaded(guid))
        {
          try
          {
            manager.LoadModule(guid);
          }
          catch (Exception exception)
          {
            errorInfo.AppendLine("Cannot load module " + guid + ": " + exception.Message);
          }
        }
    }

    List<Exception> exceptions = new List<Exception>();
    // Insertion point for the collected exceptions and the additional stack: right after the
    // header and exceptions sections, or 0 for a system-info report, which puts them before
    // everything else.
    int fromIndex = 0;
    AddSection(errorInfo, ErrorReportInfoType.ErrorReportHeader, exceptions);

    if (!systemInfoReport)
    {
      AddSection(errorInfo, ErrorReportInfoType.Exceptions, exceptions);

      fromIndex = errorInfo.Length;
    }

    AddSection(errorInfo, ErrorReportInfoType.ProductInfo, exceptions);
    AddSection(errorInfo, ErrorReportInfoType.OSInfo, exceptions);
    AddSection(errorInfo, ErrorReportInfoType.RuntimeInfo, exceptions);
    AddSection(errorInfo, ErrorReportInfoType.SystemInfo, exceptions);
    AddSection(errorInfo, ErrorReportInfoType.ApplicationInfo, exceptions);

    AddSection(errorInfo, ErrorReportInfoType.LoadedModules, exceptions);
    AddSection(errorInfo, ErrorReportInfoType.AllModules, exceptions);

    if (exceptions.Count > 0)
    {
      StringBuilder exceptionsInfo = new StringBuilder();

      exceptionsInfo.AppendLine().Append("Exceptions during error report Generation:");

      foreach (Exception exception in exceptions)
      {
        ErrorReportUtils.AddExceptionInfo(exceptionsInfo, new ErrorReportData(exception, layersCount, Guid.Empty));
      }

      errorInfo.Insert(fromIndex, exceptionsInfo);
    }

    // Inserted at the same index after the exceptions block, so the additional stack ends up ahead
    // of it.
    if (!String.IsNullOrEmpty(additionalStack))
      errorInfo.Insert(fromIndex, Environment.NewLine + "Additional Stack: " + additionalStack + Environment.NewLine);

    return errorInfo;
  }

  private void AddSection(StringBuilder errorInfo, ErrorReportInfoType type, List<Exception> exceptions)
  {
    // Each section gets fresh ErrorReportData with the same exception, layer count and id, plus
    // the shared exceptions list that GenerateReport checks afterwards.
    this.ErrorReportService.GetErrorReportInfo(type, errorInfo, context, product, 
      new ErrorReportData(exc, layersCount, uniqueErrorId), exceptions);
  }

  /// <summary>
  /// Only IOException is caught, logged to the tracer and swallowed in each step, so a failed
  /// delete still lets the write be tried.
  /// </summary>
  private void SaveErrorReportToFile(string filePath, StringBuilder errorInfo)
  {
    // Delete previous report if exists
    try
    {
      if (File.Exists(filePath))
      {
        FileAttributes attributes = File.GetAttributes(filePath);

        // Remove ReadOnly attribute, if set
        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
          attributes &= ~FileAttributes.ReadOnly;
          File.SetAttributes(filePath, attributes);
        }

        File.Delete(filePath);
      }
    }
    catch (System.IO.IOException e)
    {
      Tracer.WriteException(e);
    }

    // Save log
    try
    {
      using (TextWriter writer = new StreamWriter(filePath, false))
      {
        writer.Write(errorInfo);
      }
    }
    catch (System.IO.IOException e)
    {
      Tracer.WriteException(e);
    }
  }

  /// <summary>
  /// Returns the report path, with the zip path on a second line when tracing is on, the log exists
  /// and compression succeeds. Any compression failure resets absFilePathToCompressedLog, so no
  /// attachment is sent.
  /// </summary>
  private string OpenFilesAndZipAttachment()
  {
    string logs;

    if (Tracer.Level != TraceLevel.Off && File.Exists(Tracer.LogFilePath))
    {
      try
      {
        absFilePathToCompressedLog = Tracer.LogFilePath + ".zip";
        FileUtils.CompressFile(absFilePathToCompressedLog, new[] { Tracer.LogFilePath });
        logs = FilePath + System.Environment.NewLine + absFilePathToCompressedLog;
      }
      catch (Exception)
      {
        absFilePathToCompressedLog = null;
        logs = FilePath;
      }
    }
    else
    {
      logs = FilePath;
    }

    return logs;
  }
  
  #endregion
}
