/*
 * Checks the update service for newer release or beta builds and hands a found version to the
 * update form; on a later start it can also offer to run an installer that was downloaded earlier.
 * All update state lives in one UpdateOptionGroup: the last check date, the downloaded installer
 * path and that installer's version. The static constructor loads this group, and it is saved back
 * to the registry after each change. CheckUpdatesStartup decides whether enough days have passed
 * and then calls CheckUpdates, which parses the reply through VersionResult, asks the user and
 * opens UpdateForm via ShowUpdateManager. A static flag marks a check in progress until its result
 * is dropped, declined or handed to the form.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Authentication;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Common.HttpHandler;
using Microsoft.Win32;
using System.Security;

namespace Devart.Shell
{
  public class UpdateHelper
  {
    /// <summary>
    /// Set when CheckUpdates begins and cleared on every path out of it, including just before the
    /// update form opens.
    /// </summary>
    private static bool checkUpdatesStarted = false;
    /// <summary>
    /// Shared by every method here; each change is written to the registry at once with
    /// SaveUpdateOptions.
    /// </summary>
    private static UpdateOptionGroup optionsUpdate;

    static UpdateHelper()
    {
      optionsUpdate = UpdateOptionGroup.LoadUpdateOptions();
    }

    public static bool IsShellRegistered(IProductInfo productInfo)
    {
      // A null argument falls back to the shell's own product info; the result is false whenever
      // the shell is not a ShellBase.
      if (productInfo == null)
      {
        productInfo = ServiceManager.Shell.ProductInfo;
      }

      var s = ServiceManager.Shell as ShellBase;
      return s != null && s.IsRegisteredProduct(productInfo);
    }

    public static bool CheckUpdatesStarted
    {
      get
      {
        // Also true while the update form is still downloading, after the check flag itself has
        // been cleared.
        return checkUpdatesStarted || UpdateFormViewModel.IsDownloading;
      }
    }

    /// <summary>
    /// Skips the request if the stored date of the last check is recent: under 3 days for release
    /// builds, under 7 otherwise. For example, a release build last checked 4 days ago checks
    /// again, but a non-release build checked 4 days ago does not. An empty or unparsable date
    /// counts as never checked.
    /// </summary>
    public static void CheckUpdatesStartup(IProductInfo productInfo)
    {
      bool check = true;
      string lastCheckUpdate = (string)optionsUpdate.GetValue("LastCheckUpdates");
      if (!string.IsNullOrEmpty(lastCheckUpdate))
      {
        DateTime? lastCheck = null;
        try
        {
          // The stored value comes from ToShortDateString, so it holds a date only and is parsed
          // back with the current culture.
          lastCheck = DateTime.Parse(lastCheckUpdate);
        }
        catch (FormatException)
        {
        }
        
        if (lastCheck != null)
        {
          if ((DateTime.Now - lastCheck.Value) < TimeSpan.FromDays(productInfo.BuildType == BuildType.Release ? 3 : 7))
          {
            check = false;
          }
        }
      }

      if (check)
      {
        CheckUpdates(productInfo, true);
      }
    }

    /// <summary>
    /// Runs as async void, so callers cannot await it and its outcome shows only through dialogs,
    /// the error list and the flag. When silent is set, failures go to the error list as warnings
    /// if a list exists, and an up-to-date result shows nothing.
    /// </summary>
    public static async void CheckUpdates(IProductInfo productInfo, bool silent)
    {
      checkUpdatesStarted = true;

      // The date is saved before the request, so a failed request still counts as a check for
      // CheckUpdatesStartup.
      optionsUpdate.SetValue("LastCheckUpdates", DateTime.Now.ToShortDateString());
      UpdateOptionGroup.SaveUpdateOptions(optionsUpdate);

      var productSiteCode = productInfo.GetString(ProductInfoString.SiteCode);
      var httpHandler = new Common.HttpHandler.HttpHandler();
      var shell = ServiceManager.Shell as ShellBase;

      string result = null;
      VersionResult resultVersions;

      try
      {
        // ConfigureAwait(true) resumes on the captured synchronization context, so the dialogs
        // below open in the context where the call started.
        result = await httpHandler.GetLatestVersionAsync(
          ServiceManager.Shell,
          productSiteCode,
          productInfo.BuildType,
          productInfo.GetString(ProductInfoString.Edition),
          productInfo.GetString(ProductInfoString.ProviderSiteCode),
          ServiceManager.Shell.LocaleInfo,
          productInfo.Version.ToString(),
          shell != null ? shell.ProductID : null).ConfigureAwait(true);

        resultVersions = new VersionResult(result);
        if (resultVersions.Error != null)
        {
          // A non-null Error from the reply's result code is rethrown so it takes the same
          // reporting path as a transport failure.
          throw resultVersions.Error;
        }
      }
      catch (Exception ex)
      {
        if (silent && ServiceManager.ErrorList != null)
        {
          var sbError = new StringBuilder(ex.Message);
          sbError.AppendLine();
          sbError.AppendLine(ShellSR.ProductUpdate_ExpectedError);
          var error = new Error(null, ErrorCategory.Warning, sbError.ToString(), string.Empty, new TextSpan()); ;
          ServiceManager.ErrorList.Add(error);
        }
        else
        {
          ServiceManager.Messages.ShowError(
            ServiceManager.MainWindow,
            ex.Message,
            productInfo.GetString(ProductInfoString.ShortSignature));
        }

        checkUpdatesStarted = false;
        return;
      }

      // Drops the result if the shell is unloading or, for a silent check, the user turned off
      // startup checks while the request was running.
      if (ServiceManager.IsUnloading || (silent && !(bool)ServiceManager.Options.GetValue("Shell", "CheckUpdatesOnStartup")))
      {
        checkUpdatesStarted = false;
        return;
      }

      Version version = resultVersions.Version;
      Version betaVersion = resultVersions.BetaVersion;
      Version curVersion = productInfo.Version;

      // A version counts as available only if it is strictly newer than the running build; an
      // unparsed version stays null and counts as absent.
      bool isReleaseVersionAvailable = version != null && version > curVersion;
      bool isBetaAvailable = betaVersion != null && betaVersion > curVersion;

      if (isReleaseVersionAvailable || isBetaAvailable)
      {
        bool ok = true;
        bool showBeta = false;

        // A release build with a newer release asks first. A non-release build with a newer
        // release opens the form without asking, because ok stays true and showBeta stays false. A
        // beta is offered only when no newer release exists. Example: running 2.0 with a reply of
        // release 2.1 and beta 2.2 offers 2.1.
        if (productInfo.BuildType == BuildType.Release && isReleaseVersionAvailable)
        {
          ok = ServiceManager.Messages.AskQuestion(
            ServiceManager.MainWindow,
            ShellSR.ProductUpdate_NewReleaseIsAvailable,
            productInfo.GetString(ProductInfoString.ShortSignature));
        }
        else if (!isReleaseVersionAvailable && isBetaAvailable)
        {
          // A non-release build with only a newer beta opens the beta update form without asking.
          // Release builds are asked first.
          showBeta = (productInfo.BuildType != BuildType.Release) || ServiceManager.Messages.AskQuestion(
            ServiceManager.MainWindow,
            ShellSR.ProductUpdate_NewBetaIsAvailable,
            productInfo.GetString(ProductInfoString.ShortSignature));

          ok = showBeta;
        }
 
        if (ok)
        {
          ShowUpdateManager(productInfo, productSiteCode, showBeta ? betaVersion : version, showBeta, optionsUpdate);
        }
        else
        {
          checkUpdatesStarted = false;
        }
      }
      else
      {
        checkUpdatesStarted = false;
        if (!silent)
        {
          ServiceManager.Messages.ShowMessage(
            ServiceManager.MainWindow,
            ShellSR.ProductUpdate_LatestVersionMessage,
            productInfo.GetString(ProductInfoString.ShortSignature));
        }
      }
    }

    public static void SetAutoUpdate(bool value)
    {
      optionsUpdate.SetValue("CanAutoUpdate", value);
      UpdateOptionGroup.SaveUpdateOptions(optionsUpdate);
    }

    /// <summary>
    /// Returns true when the user agrees to run an installer downloaded earlier, which then starts
    /// as this process exits. The prompt appears only when a path is stored and the stored version
    /// differs from the running one in major, minor or build. A matching version means that
    /// download is already installed, while an empty stored version with a path still prompts.
    /// </summary>
    internal static bool CheckNewProductAvailable(IProductInfo productInfo)
    {
      var productUpdatePath = (string)optionsUpdate.GetValue("ProductUpdatePath");
      var downloadedVersion = (string)optionsUpdate.GetValue("DownloadedProductVersion");
      Version downloadedProductVersion = !string.IsNullOrEmpty(downloadedVersion) ? new Version(downloadedVersion) : null;

      var cur = productInfo.Version;
      bool versionIsCorrect = (downloadedProductVersion != null) && (downloadedProductVersion.Major == cur.Major) &&
        (downloadedProductVersion.Minor == cur.Minor) && (downloadedProductVersion.Build == cur.Build);

      if (!string.IsNullOrEmpty(productUpdatePath) && !versionIsCorrect)
      {
        // A vanished installer clears both stored values so the prompt does not repeat.
        if (!File.Exists(productUpdatePath))
        {
          optionsUpdate.SetValue("ProductUpdatePath", string.Empty);
          optionsUpdate.SetValue("DownloadedProductVersion", string.Empty);
          UpdateOptionGroup.SaveUpdateOptions(optionsUpdate);
          return false;
        }

        bool doNotShowMessageAgain = false;
        // Index 0 is the Yes button, so only Yes starts the installation.
        bool startInstallation = ServiceManager.Messages.ShowCustomMessage(
          ServiceManager.MainWindow, 
          ShellSR.ProductUpdate_AskRunUpdate,
          productInfo.GetString(ProductInfoString.ShortSignature),
          String.Empty,
          new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton },
          0,
          1,
          MessageBoxIcon.Question,
          StringsRes.DoNotShowMessageAgain,
          ref doNotShowMessageAgain) == 0;

        // Either answer that ends the offer clears the stored download; a plain No keeps it, so
        // the prompt returns on the next call.
        if (doNotShowMessageAgain || startInstallation)
        {
          optionsUpdate.SetValue("ProductUpdatePath", string.Empty);
          optionsUpdate.SetValue("DownloadedProductVersion", string.Empty);
          UpdateOptionGroup.SaveUpdateOptions(optionsUpdate);
        }

        if (startInstallation)
        {
          var installProcess = new Process();
          installProcess.StartInfo.FileName = productUpdatePath;
          installProcess.StartInfo.Arguments = String.Format(
            CultureInfo.CurrentCulture,
            "/update /ProcessId {0}",
            Process.GetCurrentProcess().Id);

          // Hooking ProcessExit launches the installer only while the shell shuts down, and
          // /ProcessId passes this process's id to it.
          AppDomain.CurrentDomain.ProcessExit += (sender, e) => installProcess.Start();
          return true;
        }
      }

      return false;
    }

    private static void ShowUpdateManager(IProductInfo productInfo, string productSiteCode, Version latestVersion, bool downloadBeta, UpdateOptionGroup options)
    {
      // The flag is cleared before the modal dialog, so from here on the form's IsDownloading
      // state alone keeps CheckUpdatesStarted true.
      checkUpdatesStarted = false;
      using (var form = new UpdateForm(
        new UpdateFormViewModel(productInfo, options)
        {
          DownloadBeta = downloadBeta,
          NewVersion = latestVersion.ToString()
        }))
        form.ShowDialog(ServiceManager.Windows.DialogOwner);
    }

    /// <summary>
    /// Parses the service reply, a semicolon-separated string whose first part carries a result
    /// code and whose later parts carry versions, each value following a two-character prefix.
    /// </summary>
    private struct VersionResult
    {
      public Exception Error;
      public Version Version;
      public Version BetaVersion;

      /// <summary>
      /// Every field is assigned before the instance method calls, because a struct constructor
      /// must set all fields before using this. Versions are parsed before the result code is read.
      /// </summary>
      public VersionResult(string resultString)
      {
        Error = null;
        Version = null;
        BetaVersion = null;
        var results = resultString.Split(';');
        ParseVersions(results, out Version, out BetaVersion);
        Error = AnalyzeResultCode(results[0]);
      }

      /// <summary>
      /// Reads the number after the first two characters. A part of two characters or fewer, or one
      /// that is not a number, leaves the code at ServerNotAnswer and so yields an error. Codes not
      /// listed below give null, which CheckUpdates treats as success.
      /// </summary>
      private Exception AnalyzeResultCode(string resultCode)
      {
        var code = Common.HttpHandler.ResultCode.ServerNotAnswer;
        try
        {
          if (resultCode.Length > 2)
          {
            code = (Common.HttpHandler.ResultCode)Convert.ToInt32(resultCode.Substring(2));
          }
        }
        catch (FormatException)
        {
        }

        switch (code)
        {
          case Common.HttpHandler.ResultCode.FileNotFound:
            return new MessageException(
              UtilsSR.UpdateDownloadError + " " + UtilsSR.UpdateDownload_FileNotFound,
              new FileNotFoundException());
          case Common.HttpHandler.ResultCode.ServerNotAnswer:
            return new MessageException(
              UtilsSR.UpdateDownloadError + " " + UtilsSR.UpdateDownload_InvalidUrl,
              new ArgumentException());
          case Common.HttpHandler.ResultCode.SecurityError:
            return new MessageException(
              UtilsSR.UpdateDownloadError + " " + UtilsSR.UpdateDownload_IncorrectSecurity,
              new AuthenticationException());
          case Common.HttpHandler.ResultCode.ProductNotFound:
            return new MessageException(
              UtilsSR.UpdateDownloadError + " " + UtilsSR.UpdateDownload_ProductNotFound,
              new ArgumentException());
          case Common.HttpHandler.ResultCode.ProductNoPermission:
            return new MessageException(
              UtilsSR.UpdateDownloadError + " " + UtilsSR.UpdateDownload_NoPermission,
              new SecurityException());
          default:
            return null;
        }
      }

      private void ParseVersions(string[] results, out Version version, out Version betaVersion)
      {
        bool versionsOk = false;
        version = null;
        betaVersion = null;
        // Three parts whose third starts with b: give both versions; for example, a second part
        // ending in 2.1 and a third part b:2.2 give 2.1 and 2.2. Otherwise exactly two parts give
        // only the release version, and any other count leaves both null.
        if ((results.Length == 3) && 
          results[2].StartsWith("b:") && 
          Version.TryParse(results[1].Substring(2).Trim(), out version) &&
          Version.TryParse(results[2].Substring(2).Trim(), out betaVersion))
        {
          versionsOk = true;
        }

        if (!versionsOk && (results.Length == 2))
        {
          Version.TryParse(results[1].Substring(2).Trim(), out version);
        }
      }
    }
  }
}
