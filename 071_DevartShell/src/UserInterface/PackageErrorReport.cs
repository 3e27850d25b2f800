/*
 * Builds a text error report from an exception when the object is constructed, writes it to a file
 * under the user's application-data folder, then shows it on request. The constructor calls
 * BuildReport, which has the ErrorReportService append sections in a fixed order, and then
 * WriteFile saves the result. Show either opens the details form in system-info mode or goes
 * through the error dialog. Either path can lead to AskAdditionalInfo, which merges the user's
 * comments with the report, and then to SendEmail. The error dialog can also relaunch the
 * executable through Restart and end the current process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.ErrorReport;
using DevExpress.XtraEditors;

namespace Devart.Shell.UserInterface {
 internal sealed class PackageErrorReport {
  // Fields
  private readonly Exception m_exception;
  private readonly object m_source;
  private readonly bool m_canContinue;
  /// <summary>
  /// Together with m_canContinue, decides whether the dialog offers a restart and whether the
  /// process is killed after relaunching.
  /// </summary>
  private readonly bool m_allowRestart;
  private readonly int m_errorCode;
  /// <summary>
  /// Show and ShowErrorDialog both overwrite this before reading it, so a value set from outside
  /// does not reach AskAdditionalInfo.
  /// </summary>
  public bool RequestAdditionalInfo = true;
  private readonly string m_reportText;
  private Guid m_reportId;
  private readonly string m_reportFilePath;
  /// <summary>
  /// Static and set only by GetAttachments; reset to null when compressing the log fails.
  /// </summary>
  private static string s_compressedLogPath;
  /// <summary>
  /// True when the exception is a ShowSystemInfoException. In that mode modules are loaded before
  /// the report is built, the SystemInfo section and the additional stack are left out, and no
  /// attachments are offered.
  /// </summary>
  private bool m_showSystemInfo;
  private Devart.Shell.IProductInfo m_productInfo;
  private bool m_isShowing;
  private static readonly string ReportFileName = "Devart Error Report.txt";
  /// <summary>
  /// Placeholders are the comments heading, the user's text and the full report, separated by blank
  /// lines.
  /// </summary>
  private static readonly string UserCommentsFormat = "{0}\r\n{1}\r\n\r\n\r\n{2}";

  // Methods
  public PackageErrorReport(Devart.Shell.ErrorReport.ErrorReportService service, System.Exception exception, object source, bool canContinue, bool allowRestart, int errorCode, string additionalStack = null)
  {
   this.Service = service;
   this.m_productInfo = Devart.Shell.ServiceManager.Shell.ProductInfo;
   // The original exception is kept as the inner exception, so it is not lost when product
   // information is missing.
   if (this.m_productInfo == null) { throw new System.NullReferenceException("Product information was not found.", exception); }
   this.m_reportId = System.Guid.NewGuid();
   this.m_exception = exception;
   bool showSystemInfo = this.m_exception is Devart.Shell.ShowSystemInfoException;
   this.m_showSystemInfo = showSystemInfo;
   this.m_source = source;
   this.m_canContinue = canContinue;
   this.m_allowRestart = allowRestart;
   this.m_errorCode = errorCode;
   this.m_reportText = BuildReport(showSystemInfo, showSystemInfo ? null : additionalStack);
   // The path is ApplicationData, then the company-name folder, then the product folder, then
   // ReportFileName.
   this.m_reportFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), m_productInfo.GetString(Devart.Shell.ProductInfoString.CompanyName), m_productInfo.GetString(Devart.Shell.ProductInfoString.ProductFolderName), PackageErrorReport.ReportFileName);
   // The file is written before any dialog opens. AskAdditionalInfo overwrites it later when the
   // user adds comments.
   WriteFile(ReportFilePath, m_reportText);
  }

  public string GetReportText() { return m_reportText;  }
  ///returns path to file with exception information 
  public string ReportFilePath { get { return m_reportFilePath; } }
  /// <summary>
  /// Each section gets a new ErrorReportData carrying the same m_reportId. The shared errors list
  /// is what BuildReport later prints as generation errors.
  /// </summary>
  private void AppendReportInfo(System.Text.StringBuilder builder, Devart.Shell.ErrorReportInfoType infoType, System.Collections.Generic.List<System.Exception> errors)  { Service.WriteReportInfo(infoType, builder, m_source, m_productInfo, new Devart.Shell.ErrorReportData(m_exception, m_errorCode, m_reportId), errors);  }
  private Devart.Shell.ErrorReport.ErrorReportService Service { get; set; }

  /// <summary>
  /// Because this is async void, callers continue at the first await and are not told the outcome.
  /// A failed send is reported only through the warning shown below.
  /// </summary>
  public static async void SendEmail(SendEmailData emailData) {
   Guard.ArgumentNotNull(emailData, "emailData");
   ILicenseInfo licenseInfo = ServiceManager.Shell.ProductInfo as ILicenseInfo;
   if (licenseInfo != null && licenseInfo.Owner != null) {
    // Only blank fields are filled, so a name or address the user typed is kept. For example,
    // "Ann" and "Lee" become "Ann Lee".
    if (string.IsNullOrEmpty(emailData.FromName)) { emailData.FromName = licenseInfo.Owner.FirstName + " " + licenseInfo.Owner.LastName;  }
    if (string.IsNullOrEmpty(emailData.FromEmail)) { emailData.FromEmail = licenseInfo.Owner.Email;  }
   }
   if (!await DevartMail.SendAsync(emailData)) {
    IMessageService messages = ServiceManager.GetService<IMessageService>();
    // Uses the message service when one is registered; otherwise falls back to a plain message box
    // with the application name as caption.
    if (messages != null) { messages.ShowWarning((System.Windows.Forms.IWin32Window)null, ShellSR.CannotSendErrorReportEmail);  } else { XtraMessageBox.Show(ShellSR.CannotSendErrorReportEmail, ServiceManager.Shell.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);  }
   }
  }

  /// <summary>
  /// Replaces any existing file. Only IOException is caught and traced in either step; any other
  /// exception type reaches the caller.
  /// </summary>
  private void WriteFile(string path, string text)  {
   try {
    if (System.IO.File.Exists(path)) {
     System.IO.FileAttributes fileAttributes = System.IO.File.GetAttributes(path);
     // File.Delete fails on a read-only file, so that flag is cleared first while the other
     // attributes are kept.
     if ((fileAttributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly) {
      fileAttributes &= ~System.IO.FileAttributes.ReadOnly;
      System.IO.File.SetAttributes(path, fileAttributes);
     }
     System.IO.File.Delete(path);
    }
   } catch (System.IO.IOException ex) {
    Devart.Shell.Common.Tracer.WriteException(ex);
   }
   try {
    // Passing false truncates the file, so the new text replaces the old contents.
    using (System.IO.TextWriter writer = new System.IO.StreamWriter(path, false)) { writer.Write(text);  }
   } catch (System.IO.IOException ex) {
    Devart.Shell.Common.Tracer.WriteException(ex);
   }
  }

  public void Show()  {
   // Guards against showing the report twice at once. The finally block clears the flag even if a
   // dialog throws.
   if (m_isShowing) { return; }
   m_isShowing = true;
   try {
    ErrorReportDetailsForm form = new ErrorReportDetailsForm(m_reportText, m_showSystemInfo ? null : GetAttachments());
    if (m_showSystemInfo) {
     form.SetSystemInfoMode(true);
     if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }
     // With this false, cancelling the additional-info dialog returns without a confirmation
     // prompt and no mail is sent.
     RequestAdditionalInfo = false;
     SendEmailData emailData;
     if (AskAdditionalInfo(RequestAdditionalInfo, out emailData)) { SendEmail(emailData);  }
    } else { ShowErrorDialog(form);  }
   } finally { m_isShowing = false;  }
  }

  private void ShowErrorDialog(ErrorReportDetailsForm detailsForm) {
   ErrorReportDialog dialog = new ErrorReportDialog(string.Empty, m_productInfo.GetString(Devart.Shell.ProductInfoString.ProductName),
    detailsForm, m_canContinue, m_allowRestart, m_productInfo.GetImage(Devart.Shell.ProductImage.Logo), m_exception, m_reportId) { Icon = ServiceManager.Shell.ProductInfo.Icon };
   // The dialog is owned by the main window only when that window exists and has a handle.
   System.Windows.Forms.DialogResult result = ServiceManager.MainWindow != null && ServiceManager.MainWindow.Handle != System.IntPtr.Zero ? dialog.ShowDialog(ServiceManager.MainWindow) : dialog.ShowDialog();
   if (result == System.Windows.Forms.DialogResult.Yes) {
    RequestAdditionalInfo = dialog.IsAdditionalInfoRequested();
    // The subject is set here, but AskAdditionalInfo's out parameter replaces this whole object
    // when it runs.
    var emailData = new SendEmailData { Subject = string.Format(ShellSR.ErrorReport_MailSubject, m_productInfo.GetString(Devart.Shell.ProductInfoString.ProductName)), Message = m_reportText };
    // When no extra info is requested the mail is sent with the subject and the report text.
    if (!RequestAdditionalInfo || AskAdditionalInfo(RequestAdditionalInfo, out emailData)) { SendEmail(emailData);  }
   }
   // This check runs whether or not a report was sent. The tracer is closed before the new process
   // is started.
   if (dialog.IsRestartRequested()) {
    Tracer.Close();
    Restart();
    if (!m_canContinue) {
     // When the error does not allow continuing, the current process ends with exit code 0 right
     // after the replacement is launched.
     UnsafeNativeMethods.TerminateProcess(UnsafeNativeMethods.GetCurrentProcess(), 0);
    }
   }
  }

  /// <summary>
  /// The mail type is Exception in system-info mode and Crash otherwise. Returns false to cancel
  /// sending. When confirmCancel is true and the user cancels, a question is asked; answering yes
  /// there still sends the bare report.
  /// </summary>
  private bool AskAdditionalInfo(bool confirmCancel, out SendEmailData emailData) {
   using (AdditionalInfoDialog additionalInfoDialog = new AdditionalInfoDialog(m_showSystemInfo ? MailType.Exception : MailType.Crash, null, null)) {
    var flag = additionalInfoDialog.ShowDialog() == System.Windows.Forms.DialogResult.Yes;
    if (flag) {
     emailData = additionalInfoDialog.MailData;
    } else {
     emailData = new SendEmailData();
     // flag2 is true, meaning stop, when no confirmation is needed or when the user declines the
     // question.
     bool flag2 = !confirmCancel || (ServiceManager.IsServiceLoaded<IMessageService>() ? !ServiceManager.Messages.AskQuestion((System.Windows.Forms.IWin32Window)null, StringsRes.AdditionalCancel) : XtraMessageBox.Show(StringsRes.AdditionalCancel, ServiceManager.Shell.ApplicationName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No);
     if (flag2) { return false;  }
    }
   }
   if (!string.IsNullOrEmpty(emailData.Message)) {
    // A non-empty comment is wrapped with the heading and the report, and the result is also saved
    // to the report file. An empty comment yields two newlines followed by the report.
    emailData.Message = string.Format(UserCommentsFormat, ShellSR.ErrorReport_UserComments, emailData.Message, m_reportText);
    WriteFile(ReportFilePath, emailData.Message);
   } else { emailData.Message = emailData.Message + System.Environment.NewLine + System.Environment.NewLine + m_reportText;  }
   return true;
  }

  private static void Restart() {
   string commandLine = System.Environment.CommandLine;
   // Strips the executable from the command line. For "\"C:\\a.exe\" -x", the closing quote is at
   // 9, so Substring(10) gives " -x". For "a.exe -x" the result is "-x". With no space or no
   // closing quote, num is 0 and no arguments are passed.
   int num = commandLine.StartsWith("\"") ? (commandLine.IndexOf('"', 1) + 1) : (commandLine.IndexOf(' ') + 1);
   string arguments = num > 0 ? commandLine.Substring(num) : string.Empty;
   new System.Diagnostics.Process { StartInfo = new System.Diagnostics.ProcessStartInfo(System.Windows.Forms.Application.ExecutablePath, arguments) }.Start();
  }

  /// <summary>
  /// num marks the insertion point: the end of the SystemInfo section, or 0 in system-info mode.
  /// The generation-error block is inserted there first, then the additional stack at the same
  /// index, so the stack ends up ahead of the errors.
  /// </summary>
  private string BuildReport(bool loadModules, string additionalStack) {
   StringBuilder stringBuilder = new StringBuilder();
   if (loadModules) {
    ModuleManager modules = (ModuleManager)ServiceManager.Modules;
    foreach (System.Guid guid in modules.GetModuleList()) {
     // Registered but unloaded modules are loaded so their data appears in the report. A module
     // that fails to load adds one line rather than stopping the report.
     if (modules.IsModuleRegistered(guid) && !modules.IsModuleLoaded(guid)) {
      try {
       modules.LoadModule(guid);
      } catch (System.Exception exception) { stringBuilder.AppendLine("Cannot load module " + guid + ": " + exception.Message);  }
     }
    }
   }
   List<System.Exception> errorReportExceptions = new List<System.Exception>();
   int num = 0;
   AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.VersionHeader, errorReportExceptions);
   if (!m_showSystemInfo) {
    AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.SystemInfo, errorReportExceptions);
    num = stringBuilder.Length;
   }
   AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.Exception, errorReportExceptions);
   AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.Providers, errorReportExceptions);
   AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.ModulesAndAddIns, errorReportExceptions);
   AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.CustomInfo, errorReportExceptions);
   AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.LoadedAssemblies, errorReportExceptions);
   AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.ConfigurationFiles, errorReportExceptions);
   AppendReportInfo(stringBuilder, Devart.Shell.ErrorReportInfoType.LogFiles, errorReportExceptions);
   if (errorReportExceptions.Count > 0) {
    StringBuilder stringBuilder2 = new StringBuilder();
    stringBuilder2.AppendLine().Append("Exceptions during error report Generation:");
    // These entries use Guid.Empty instead of the report id.
    foreach (System.Exception error in errorReportExceptions) { ErrorReportWriter.AppendExceptionInfo(stringBuilder2, new ErrorReportData(error, this.m_errorCode, Guid.Empty));  }
    stringBuilder.Insert(num, stringBuilder2);
   }
   if (!string.IsNullOrEmpty(additionalStack)) { stringBuilder.Insert(num, System.Environment.NewLine + "Additional Stack: " + additionalStack + System.Environment.NewLine);  }
   return stringBuilder.ToString();
  }

  /// <summary>
  /// Returns newline-separated file paths. The log is zipped next to itself only when the trace
  /// level is non-zero and the log exists. Any compression failure falls back to the report path
  /// alone.
  /// </summary>
  private string GetAttachments() {
   if (Tracer.Level != 0 && System.IO.File.Exists(Tracer.LogFilePath)) {
    try {
     PackageErrorReport.s_compressedLogPath = Tracer.LogFilePath + ".zip";
     FileUtils.CompressFile(PackageErrorReport.s_compressedLogPath, new[] { Tracer.LogFilePath });
     return ReportFilePath + System.Environment.NewLine + PackageErrorReport.s_compressedLogPath;
    } catch (System.Exception) {
     PackageErrorReport.s_compressedLogPath = null;
     return ReportFilePath;
    }
   }
   return ReportFilePath;
  }
 }
}
