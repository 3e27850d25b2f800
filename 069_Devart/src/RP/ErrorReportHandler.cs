using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.ErrorReport;
using Ionic.Zip;

namespace RP
{
  /// <summary>
  /// Arguments to handle an error report.
  /// </summary>
  internal sealed class ErrorReportHandler
  {
    /// <summary>
    /// Gets a value indicating whether perform user actions in the case of an exception.
    /// </summary>
    public bool AskAdditionalInfo = true;

    /// <summary>
    /// A path to the generated error report file.
    /// </summary>
    private readonly string reportFilePath;

    /// <summary>
    /// An error report identifier.
    /// </summary>
    private Guid reportId;

    /// <summary>
    /// Arbitrary exception, occured in the application.
    /// </summary>
    private Exception exception;

    /// <summary>
    /// A source of occured exception.
    /// </summary>
    private object source;

    /// <summary>
    /// Showing a error report form isn't required.
    /// </summary>
    private bool suppressDialog;

    /// <summary>
    /// Indicates, whether 'Ignore' button exist.
    /// </summary>
    private bool canIgnore;

    /// <summary>
    /// Level of exception logging.
    /// </summary>
    private int logLevel;

    /// <summary>
    /// A string builder for saving an error report text.
    /// </summary>
    private StringBuilder reportText;

    /// <summary>
    /// A product information.
    /// </summary>
    private IProductInfo productInfo;

    /// <summary>
    /// A trace file path.
    /// </summary>
    private static string traceArchivePath;

    /// <summary>
    /// Flags whether the error form is shown.
    /// </summary>
    private bool isShowing;

    /// <summary>
    /// Is the <see cref="exception"/> exception is the <see cref="ShowSystemInfoException"/> type.
    /// </summary>
    private bool isSystemInfoRequest;

    /// <summary>
    /// The error report service.
    /// </summary>
    private ErrorReportService errorReportService;

    /// <summary>
    /// Gets or sets the <see cref="ErrorReportService"/>.
    /// </summary>
    private ErrorReportService ReportService
    {
      get { return this.errorReportService; }
      set { this.errorReportService = value; }
    }

    /// <summary>
    /// Transforms data of error report in text format.
    /// </summary>
    /// <param name="service">Error Report. Service.</param>
    /// <param name="error">Caught exception.</param>
    /// <param name="errorSource">Source of caught exception.</param>
    /// <param name="suppressInfoDialog">Indicates, whether suppressed show the info dialog.</param>
    /// <param name="ignoreButton">Indicates, whether 'Ignore' button exist.</param>
    /// <param name="level">Level of exception logging.</param>
    /// <param name="additionalStack">Additional Stack of exception</param>
    public ErrorReportHandler(ErrorReportService service, Exception error, object errorSource, bool suppressInfoDialog, bool ignoreButton, int level, string additionalStack = null)
    {
      // The service must be set before CreateReport runs below, because every report part is built
      // through it.
      this.ReportService = service;
      productInfo = ServiceManager.Shell.ProductInfo;
      if (productInfo == null)
      {
        // Thrown before anything else is set, so no report file is written when product
        // information is unavailable; the original error travels as the inner exception.
        throw new NullReferenceException("Product information was not found.", error);
      }
      reportId = Guid.NewGuid();
      exception = error;
      isSystemInfoRequest = exception is ShowSystemInfoException;
      source = errorSource;
      suppressDialog = suppressInfoDialog;
      canIgnore = ignoreButton;
      logLevel = level;
      // For a system info request modules are loaded first and the additional stack is dropped,
      // since there is no real error to attach it to.
      reportText = CreateReport(isSystemInfoRequest, isSystemInfoRequest ? null : additionalStack);
      // The report lives under the application data folder, in a Company\Product subfolder, with a
      // fixed file name, so each new report replaces the previous one.
      reportFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), productInfo.GetString(ProductInfoString.Company), productInfo.GetString(ProductInfoString.Product), ReportFileName);
      SaveReport(reportFilePath, reportText);
    }

    /// <summary>
    /// A path to the generated error report file.
    /// </summary>
    public string ReportFilePath
    {
      get { return reportFilePath; }
    }

    /// <summary>
    /// A text of generated error report.
    /// </summary>
    public string GetReportText()
    {
      return reportText.ToString();
    }

    /// <summary>
    /// Handles a sending data to developers server.
    /// </summary>
    public async void SendReport()
    {
      await SendReportAsync();
    }

    /// <summary>
    /// Sends the report data to developers server and completes when sending is finished.
    /// </summary>
    private async Task SendReportAsync()
    {
      string user_comments = string.Empty;
      Dictionary<string, string> attachments = new Dictionary<string, string>();
      string userEmail = string.Empty;
      bool isOk = false;
      bool isCancel = false;

      // Comments are gathered only when the dialog asks for them; a system info request sent from
      // Show skips this branch and asks only for an email address.
      if (AskAdditionalInfo)
      {
        AdditionalInfoDialog additionalInfoDialog = new AdditionalInfoDialog();
        if (additionalInfoDialog.ShowDialog() == DialogResult.Yes)
        {
          isOk = true;
        }
        else
        {
          if (ServiceManager.IsServiceLoaded<IMessageService>())
          {
            // The question asks whether to send anyway; a "no" answer cancels, a "yes" sends the
            // report without user comments.
            isCancel = !ServiceManager.Messages.AskQuestion(null, StringsRes.AdditionalCancel);
          }
          else
          {
            isCancel = DialogResult.No == MessageBox.Show(StringsRes.AdditionalCancel, Application.SafeTopLevelCaptionFormat, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
          }
        }
        // Dialog fields are read only when the user confirmed the dialog, not when sending went
        // ahead after a dismissed dialog.
        if (!isCancel && isOk)
        {
          if (additionalInfoDialog.Steps.Length > 0)
          {
            user_comments = string.Format(CultureInfo.CurrentCulture, ShellSR.ErrorReport_StepsToReproduce, System.Environment.NewLine, additionalInfoDialog.Steps);
          }

          if (additionalInfoDialog.Comments.Length > 0)
          {
            user_comments += string.Format(CultureInfo.CurrentCulture, ShellSR.ErrorReport_UserComments, System.Environment.NewLine, additionalInfoDialog.Comments);
          }

          if (additionalInfoDialog.UserMail.Length > 0)
          {
            userEmail = additionalInfoDialog.UserMail;
          }

          if (additionalInfoDialog.AttachedFiles?.Count > 0)
          {
            attachments = additionalInfoDialog.AttachedFiles;
          }
        }

        // User comments go at the top of the report and the file on disk is rewritten, so the
        // saved copy matches the mailed text.
        if (user_comments != string.Empty)
        {
          reportText.Insert(0, string.Format(CultureInfo.CurrentCulture, "{0}{1}{1}{1}", user_comments, Environment.NewLine));
          SaveReport(reportFilePath, reportText);
        }
      }
      else if (isSystemInfoRequest)
      {
        YP5 errorMailDialog = new YP5();
        if (errorMailDialog.ShowDialog() != DialogResult.Yes)
        {
          isCancel = true;
        }

        userEmail = errorMailDialog.HOQ();
      }

      if (isCancel)
      {
        return;
      }

      string title = string.Format(CultureInfo.CurrentCulture, (isSystemInfoRequest ? ShellSR.SystemInfoReport_MailSubject : ShellSR.ErrorReport_MailSubject), productInfo.GetString(ProductInfoString.AssemblyTitle));

      string sender = null;
      // Runs before the sender lookup; the trace archive from GetReportFilePaths is included even
      // when the user attached nothing.
      string attachment = ArchiveReportAttachments(attachments.Values, out string fileName);

      // The licence owner's address is used only when the user gave none; the sender name always
      // comes from the licence owner when one exists.
      if (ServiceManager.Shell.ProductInfo is ILicenseInfo lInfo && lInfo.Owner != null)
      {
        sender = lInfo.Owner.FirstName;
        if (string.IsNullOrEmpty(userEmail))
        {
          userEmail = lInfo.Owner.Email;
        }
      }

      var isSuccess = await DevartMail.Send(new SendEmailData
      {
        FromEmail = userEmail,
        FromName = sender,
        Subject = title,
        Message = reportText.ToString(),
        Attachment = attachment,
        FileName = fileName
      });
      // The user is only warned on failure; no retry is made and the report stays on disk.
      if (!isSuccess)
      {
        if (ServiceManager.IsServiceLoaded<IMessageService>())
        {
          ServiceManager.Messages.ShowWarning(null, ShellSR.CannotSendErrorReportEmail);
        }
        else
        {
          MessageBox.Show(ShellSR.CannotSendErrorReportEmail, Application.SafeTopLevelCaptionFormat, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
      }
    }

    /// <summary>
    /// Shows the error report, unless it is already shown.
    /// </summary>
    public void Show()
    {
      // Guards against re-entry while a modal report window is open, for example from an error
      // raised during it; the flag is cleared in finally.
      if (isShowing)
      {
        return;
      }
      isShowing = true;
      try
      {
        // File paths are shown only for real errors; building them also zips the trace log, which
        // sets the archive later mailed with the report.
        bP9 reportForm = new bP9(reportText.ToString(), isSystemInfoRequest ? null : GetReportFilePaths());
        if (isSystemInfoRequest)
        {
          reportForm.hOZ(true);
          if (reportForm.ShowDialog() == DialogResult.OK)
          {
            // The system info dialog already gathered the user's consent, so SendReport goes
            // straight to the email prompt.
            AskAdditionalInfo = false;
            SendReport();
            return;
          }
        }
        else
        {
          ShowReportDialog(reportForm);
        }
      }
      finally
      {
        isShowing = false;
      }
    }

    private static readonly string ReportFileName = "Devart Error Report.txt";

    /// <summary>
    /// Returns base64-encoded zip archive with the traces.zip file and attachment files.
    /// </summary>
    /// <param name="attachmentFiles">Attachment files.</param>
    /// <param name="attachmentName">S name to be passed to the server.</param>
    /// <returns>Base64-encoded zip archive.</returns>
    private static string ArchiveReportAttachments(IEnumerable<string> attachmentFiles, out string attachmentName)
    {
      string attachment = string.Empty;
      attachmentName = string.Empty;
      // Returns an empty attachment and name when there is neither a trace archive nor a user
      // file, so no archive is built.
      if (string.IsNullOrEmpty(traceArchivePath) && (attachmentFiles == null || !attachmentFiles.Any()))
      {
        return attachment;
      }
      attachmentName = $"Attachments.zip";
      using (ZipFile zip = new ZipFile(attachmentName))
      {
        // UTF-8 is used only for entry names that cannot be stored in the default encoding.
        zip.AlternateEncodingUsage = ZipOption.AsNecessary;
        zip.AlternateEncoding = Encoding.UTF8;
        if (!string.IsNullOrEmpty(traceArchivePath))
        {
          // An empty directory argument puts every file at the archive root.
          zip.AddFile(traceArchivePath, string.Empty);
        }

        foreach (string file in attachmentFiles)
        {
          zip.AddFile(file, string.Empty);
        }

        using (MemoryStream stream = new MemoryStream())
        {
          zip.Save(stream);
          attachment = Convert.ToBase64String(stream.ToArray());
        }
      }

      return attachment;
    }


    /// <summary>
    /// Shows an error report dialog.
    /// </summary>
    private void ShowReportDialog(bP9 reportForm)
    {
      KPq kPq = new KPq(string.Empty, productInfo.GetString(ProductInfoString.AssemblyTitle), reportForm, suppressDialog, canIgnore, productInfo.GetImage(ProductImage.Icon), exception, reportId);
      kPq.Icon = ServiceManager.Shell.ProductInfo.Icon;
      // The dialog is owned by the main window only when that window exists and has a handle;
      // otherwise it is shown without an owner.
      DialogResult val = ((!(ServiceManager.MainWindow != null) || !(ServiceManager.MainWindow.Handle != IntPtr.Zero)) ? ((Form)kPq).ShowDialog() : ((XtraForm)kPq).ShowDialog(ServiceManager.MainWindow));
      Task sendTask = null;
      if (val == DialogResult.Yes)
      {
        // The report dialog decides whether SendReport asks for comments before mailing.
        AskAdditionalInfo = kPq.D1Q();
        sendTask = SendReportAsync();
      }
      if (kPq.u1R())
      {
        while (sendTask != null && !sendTask.IsCompleted)
        {
          Application.DoEvents();
        }
        // The trace log is closed before the new instance starts, so it is not held open while the
        // new process runs.
        Tracer.Close();
        RestartApplication();
        // When the dialog was not suppressed, this process is ended at once with exit code 0 after
        // the new one starts.
        if (!suppressDialog)
        {
          UnsafeNativeMethods.TerminateProcess(UnsafeNativeMethods.GetCurrentProcess(), 0u);
        }
      }
    }

    /// <summary>
    /// Запускает приложения.
    /// </summary>
    private static void RestartApplication()
    {
      string commandLine = Environment.CommandLine;
      // Skips the executable part of the command line. For "\"C:\a b\x.exe\" -q" the closing quote
      // is at 14, so the arguments start at 15 (" -q"); with no quotes, the first space ends the
      // executable.
      int num = ((commandLine.StartsWith("\"") ? commandLine.IndexOf('"', 1) : commandLine.IndexOf(' ')) + 1);
      if (num == 0)
      {
        num = commandLine.Length;
      }
      string arguments = commandLine.Substring(num);
      Process process = new Process();
      ProcessStartInfo processStartInfo = (process.StartInfo = new ProcessStartInfo(Application.ExecutablePath, arguments));
      process.Start();
    }

    /// <summary>
    /// Creates and returns an error report text.
    /// </summary>
    /// <param name="loadModules">True, if a product isn't broken (a <see cref="ShowSystemInfoException"/> occurred).</param>
    /// <param name="additionalStack">Additional Stack</param>
    private StringBuilder CreateReport(bool loadModules, string additionalStack)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // Modules that are registered but not loaded are loaded now so their data appears in the
      // report; a failure is written into the report and does not stop it.
      if (loadModules)
      {
        ModuleManager val = (ModuleManager)ServiceManager.Modules;
        foreach (Guid item in val.GetModuleList())
        {
          if (val.IsModuleRegistered(item) && !val.IsModuleLoaded(item))
          {
            try
            {
              val.LoadModule(item);
            }
            catch (Exception ex)
            {
              stringBuilder.AppendLine(string.Concat("Cannot load module ", item, ": ", ex.Message));
            }
          }
        }
      }
      List<Exception> list = new List<Exception>();
      int num = 0;
      AppendReportPart(stringBuilder, ErrorReportInfoType.StartupPath, list);
      if (!isSystemInfoRequest)
      {
        AppendReportPart(stringBuilder, ErrorReportInfoType.Error, list);
        // Marks the end of the error section; generation errors and the additional stack are
        // inserted here, right after the error, rather than at the end.
        num = stringBuilder.Length;
      }
      AppendReportPart(stringBuilder, ErrorReportInfoType.MachineData, list);
      AppendReportPart(stringBuilder, ErrorReportInfoType.OSData, list);
      AppendReportPart(stringBuilder, ErrorReportInfoType.ProductData, list);
      AppendReportPart(stringBuilder, ErrorReportInfoType.LicenseData, list);
      AppendReportPart(stringBuilder, ErrorReportInfoType.ModulesData, list);
      AppendReportPart(stringBuilder, ErrorReportInfoType.ServicesData, list);
      AppendReportPart(stringBuilder, ErrorReportInfoType.CommandLine, list);
      if (list.Count > 0)
      {
        StringBuilder stringBuilder2 = new StringBuilder();
        stringBuilder2.AppendLine().Append("Exceptions during error report Generation:");
        foreach (Exception item2 in list)
        {
          xPt.y1e(stringBuilder2, new ErrorReportData(item2, logLevel, Guid.Empty));
        }
        // Inserted before the additional stack, which is then inserted at the same spot, so the
        // additional stack ends up first.
        stringBuilder.Insert(num, stringBuilder2);
      }
      if (!string.IsNullOrEmpty(additionalStack))
      {
        stringBuilder.Insert(num, Environment.NewLine + "Additional Stack: " + additionalStack + Environment.NewLine);
      }
      return stringBuilder;
    }

    /// <summary>
    /// Creates and appends an error report part with strictly specific formatted texts. 
    /// </summary>
    /// <param name="builder">The error report part text builder.</param>
    /// <param name="infoType">The information type.</param>
    /// <param name="errors">The list of exceptions, occused during error report text generation.</param>
    private void AppendReportPart(StringBuilder builder, ErrorReportInfoType infoType, List<Exception> errors)
    {
      ReportService.KO4(infoType, builder, source, productInfo, new ErrorReportData(exception, logLevel, reportId), errors);
    }

    /// <summary>
    /// Saves the error report to disk.
    /// </summary>
    /// <param name="path">A file to write a report.</param>
    /// <param name="report">A report, which content to be writed to a file.</param>
    private void SaveReport(string path, StringBuilder report)
    {
      try
      {
        // A read-only old report is unlocked and deleted first so the new write can succeed; only
        // IO failures are caught and traced.
        if (File.Exists(path))
        {
          FileAttributes fileAttributes = File.GetAttributes(path);
          if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
          {
            fileAttributes &= ~FileAttributes.ReadOnly;
            File.SetAttributes(path, fileAttributes);
          }
          File.Delete(path);
        }
      }
      catch (IOException ex)
      {
        Tracer.WriteException(ex);
      }
      try
      {
        // Failure to write is traced and does not stop the error handling.
        using (TextWriter textWriter = new StreamWriter(path, false))
        {
          textWriter.Write(report);
        }
      }
      catch (IOException ex2)
      {
        Tracer.WriteException(ex2);
      }
    }

    private string GetReportFilePaths()
    {
      string result;
      // The log is zipped only when tracing is on and the log file exists; if compressing fails,
      // the archive path is cleared so no stale file is attached later.
      if ((int)Tracer.Level != 0 && File.Exists(Tracer.LogFilePath))
      {
        try
        {
          traceArchivePath = Tracer.LogFilePath + ".zip";
          FileUtils.CompressFile(traceArchivePath, new string[1] { Tracer.LogFilePath });
          // The paths are returned one per line.
          result = reportFilePath + Environment.NewLine + traceArchivePath;
          return result;
        }
        catch (Exception)
        {
          traceArchivePath = null;
          result = reportFilePath;
          return result;
        }
      }
      result = reportFilePath;
      return result;
    }
  }
}
