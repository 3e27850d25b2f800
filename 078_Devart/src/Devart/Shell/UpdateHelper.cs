/*
 * Runs the product update cycle through static methods that share one UpdateOptionGroup. The
 * static constructor loads that group, and changes are saved back after they are made.
 * CheckUpdatesStartup skips the check if the last one is recent. Otherwise CheckUpdates asks the
 * server for the latest versions, compares them with the running product, may ask the user, and
 * hands over to StartProductUpdate. StartProductUpdate either opens ProductUpdateForm at once or
 * first fetches file info for it. The _checkUpdatesStarted flag is set when a check begins and
 * cleared on the completion paths. TryRunDownloadedUpdate launches an installer saved by an
 * earlier session.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Text;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.Shell
{
    public class UpdateHelper
    {
        /// <summary>
        /// This runs once, before any static member is used, so every method works on the same
        /// in-memory option group.
        /// </summary>
        static UpdateHelper()
        {
            _optionGroup = UpdateOptionGroup.LoadUpdateOptions();
        }
    
        /// <summary>
        /// This flag is raised by CheckUpdates and lowered when the asynchronous flow ends or opens
        /// the update form.
        /// </summary>
        private static bool _checkUpdatesStarted = false;
        private static UpdateOptionGroup _optionGroup;
        
        /// <summary>
        /// A null productInfo falls back to the shell's own ProductInfo. The result is false
        /// whenever the shell is not a ShellBase.
        /// </summary>
        public static bool IsShellRegistered(IProductInfo productInfo)
        {
            if (productInfo == null)
                productInfo = ServiceManager.Shell.ProductInfo;
            ShellBase shell = ServiceManager.Shell as ShellBase;
            return (shell != null) && shell.IsRegisteredProduct(productInfo); 
        }
        
        public static bool CheckUpdatesStarted
        {
          // The property also reports true while ProductUpdateForm says a download is active, so
          // it covers both the version check and the download.
          get { return _checkUpdatesStarted || ProductUpdateForm.DownloadActive; }
        }

        public static void CheckUpdatesStartup(IProductInfo productInfo)
        {
            bool allowCheckUpdates = true;
            string lastCheckValue = (string) _optionGroup.GetValue("LastCheckUpdates");
            if (!String.IsNullOrEmpty(lastCheckValue))
            {
                DateTime? lastCheckUpdates = null;
                try
                {
                    // An unparseable date leaves lastCheckUpdates null, and the check then
                    // proceeds as if none had been made.
                    lastCheckUpdates = DateTime.Parse(lastCheckValue);
                }
                catch (System.FormatException)
                {
                }
                if (lastCheckUpdates != null)
                {
                    // The interval is 3 days for Beta builds and 7 days otherwise. For example, a
                    // check 5 days ago blocks a release build (5 < 7) but lets a beta build check
                    // again (5 ≥ 3).
                    if (DateTime.Now - lastCheckUpdates.Value < TimeSpan.FromDays(productInfo.BuildType == BuildType.Beta ? 3 : 7))
                    {
                        allowCheckUpdates = false;
                    }
                }
            }
            if (allowCheckUpdates)
                CheckUpdates(productInfo, true);
        }

        public static void CheckUpdates(IProductInfo productInfo, bool silent)
        {
            // The date is stored before the request is sent. A cancelled or failed request
            // therefore still resets the startup interval.
            _checkUpdatesStarted = true;
            _optionGroup.SetValue("LastCheckUpdates", DateTime.Now.ToShortDateString());
            UpdateOptionGroup.SaveUpdateOptions(_optionGroup);

            string productName = productInfo.GetString(ProductInfoString.InnerName);
            HttpHandler httpHandler = new HttpHandler();
            httpHandler.DownloadStringCompleted +=
                delegate(object sender, DownloadCompletedEventArgs<string> e)
                {
                    // A cancelled request, or a shell that is unloading, ends the flow quietly
                    // without any message.
                    if (e.Cancelled || ServiceManager.IsUnloading)
                    {
                        _checkUpdatesStarted = false;
                        return;
                    }
                    if (e.Error != null)
                    {
                        // On a silent check with an error list present, the error becomes a
                        // warning entry with the expected-error note appended. Otherwise the error
                        // is shown in a message box.
                        if (silent && ServiceManager.ErrorList != null)
                        {
                            StringBuilder sb = new StringBuilder(e.Error.Message);
                            sb.AppendLine();
                            sb.AppendLine(ShellSR.ProductUpdate_ExpectedError);
                            Error ht = new Error(null, ErrorCategory.Warning, sb.ToString(), String.Empty, new TextSpan());
                            ServiceManager.ErrorList.Add(ht);
                        }
                        else
                        {
                            ServiceManager.Messages.ShowError(ServiceManager.MainWindow, e.Error.Message, productInfo.GetString(ProductInfoString.ProductName));
                        }
                        _checkUpdatesStarted = false;
                        return;
                    }

                    string[] vStr;
                    Version lastProdVersion;
                    Version lastBetaVersion = null;
                    try
                    {
                        // The response is expected as "release;beta". For example, "5.2.1;5.3.0"
                        // gives a release version of 5.2.1 and a beta version of 5.3.0, and any
                        // further fields are ignored. If parsing fails, the flag is cleared before
                        // the exception is rethrown from the handler.
                        vStr = e.Result.Split(';');
                        lastProdVersion = new Version(vStr[0]);
                        if (vStr.Length > 1)
                            lastBetaVersion = new Version(vStr[1]);
                    }
                    catch (Exception)
                    {
                        _checkUpdatesStarted = false;
                        throw;
                    }

                    bool needProdProductUpdate = lastProdVersion > productInfo.Version;
                    bool needBetaProductUpdate = lastBetaVersion != null && lastBetaVersion > productInfo.Version;

                    if (needProdProductUpdate || needBetaProductUpdate)
                    {
                        bool upgrade = true;
                        bool isBuildUpgrade = false;
                        // A beta build offered a newer release asks the user. When only the beta
                        // is newer, a beta build upgrades without asking, while a release build
                        // asks. A release build offered a newer release upgrades without asking.
                        // For example, release 5.2.0 receiving "5.2.1;5.3.0" upgrades to 5.2.1.
                        if (productInfo.BuildType == BuildType.Beta && needProdProductUpdate)
                        {
                            upgrade = ServiceManager.Messages.AskQuestion(ServiceManager.MainWindow, ShellSR.ProductUpdate_NewReleaseIsAvailable, productInfo.GetString(ProductInfoString.ProductName));
                        }
                        else if (!needProdProductUpdate && needBetaProductUpdate)
                        {
                            isBuildUpgrade = (productInfo.BuildType == BuildType.Beta) ||
                                             ServiceManager.Messages.AskQuestion(ServiceManager.MainWindow, ShellSR.ProductUpdate_NewBetaIsAvailable, productInfo.GetString(ProductInfoString.ProductName));
                            upgrade = isBuildUpgrade;
                        } 
                        if (upgrade)
                        {
                            // isBuildUpgrade selects the beta field, vStr[1]; otherwise the
                            // release field, vStr[0], is passed as the target version.
                            StartProductUpdate(productInfo, productName, vStr[isBuildUpgrade ? 1 : 0], isBuildUpgrade, _optionGroup);
                        }
                        else
                            _checkUpdatesStarted = false;
                    }
                    else
                    {
                        _checkUpdatesStarted = false;
                        // When no update is needed, only a manual (non-silent) check tells the
                        // user the product is current.
                        if (!silent)
                        {
                            ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, ShellSR.ProductUpdate_LatestVersionMessage, productInfo.GetString(ProductInfoString.ProductName));
                        } 
                    }
                };
            // laysenseValid is true only when the product exposes ILaysenseInfo with a status
            // other than Missing. This value is sent along with the version request.
            ILaysenseInfo li = productInfo as ILaysenseInfo;
            bool laysenseValid = li != null && li.LaysenseStatus != LaysenseStatus.Missing;
            ShellBase shell = ServiceManager.Shell as ShellBase;
            httpHandler.GetLatestVersionAsync(ServiceManager.Shell, productName, productInfo.BuildType,
                                productInfo.GetString(ProductInfoString.LicenseProduct),
                                productInfo.GetString(ProductInfoString.LicenseEdition),
                                laysenseValid, ServiceManager.Shell.LocaleInfo, productInfo.Version.ToString(),
                                shell != null ? shell.ProductID : null, productInfo.IsX86);
        }

        public static void SetAutoUpdate(bool value)
        {
            // The value is saved immediately, so it persists even if no other option changes in
            // this session.
            _optionGroup.SetValue("CanAutoUpdate", value);
            UpdateOptionGroup.SaveUpdateOptions(_optionGroup);
        }

        internal static bool TryRunDownloadedUpdate(IProductInfo productInfo)
        {
            string tempProductFile = (string) _optionGroup.GetValue("ProductUpdatePath");
            string infoDownloadedProdVersion = (string)_optionGroup.GetValue("DownloadedProductVersion");
            bool isRegisteredProduct = (bool) _optionGroup.GetValue("IsRegisteredProduct");
            Version downloadedProductVersion = !String.IsNullOrEmpty(infoDownloadedProdVersion) ? new Version(infoDownloadedProdVersion) : null;
            Version prodVersion = ServiceManager.Shell.IdeVersion;
            bool isCurrentVersion = downloadedProductVersion != null  && 
                                    downloadedProductVersion.Major == prodVersion.Major &&
                                    downloadedProductVersion.Minor == prodVersion.Minor &&
                                    downloadedProductVersion.Build == prodVersion.Build;
            // Launching requires three things: a stored path, a downloaded version that is not
            // current, and a registration state at download time that matches the state now.
            if (!String.IsNullOrEmpty(tempProductFile) && !isCurrentVersion && isRegisteredProduct == IsShellRegistered(productInfo))
            {
                // A stored path whose file no longer exists is cleared together with its version,
                // so the offer is not repeated.
                if (!File.Exists(tempProductFile))
                {
                    _optionGroup.SetValue("ProductUpdatePath", String.Empty);
                    _optionGroup.SetValue("DownloadedProductVersion", String.Empty);
                    UpdateOptionGroup.SaveUpdateOptions(_optionGroup);
                    return false;
                }

                var processes = MiscUtils.GetCurrentProcessInstances();
                // If the instance list is null or shows more than one running instance, the method
                // returns false without clearing anything. The update is then offered again at a
                // later start.
                if (processes == null || processes.Count > 1)
                {
                    return false;
                }

                bool hideIfPossible = false;
                // ShowCustomMessage returns the index of the pressed button, so 0 means Yes. The
                // ref argument receives the state of the do-not-show checkbox.
                bool res = ServiceManager.Messages.ShowCustomMessage(ServiceManager.MainWindow, 
                    ShellSR.ProductUpdate_AskRunUpdate, productInfo.GetString(ProductInfoString.ProductName), string.Empty, 
                    new[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 0, 1, MessageBoxIcon.Question,
                    StringsRes.DoNotShowMessageAgain, ref hideIfPossible) == 0;
                // The stored update is forgotten after a Yes or a ticked checkbox. A plain No
                // keeps it, so it is offered again next time.
                if (hideIfPossible || res)
                {
                    _optionGroup.SetValue("ProductUpdatePath", String.Empty);
                    _optionGroup.SetValue("DownloadedProductVersion", String.Empty);
                    UpdateOptionGroup.SaveUpdateOptions(_optionGroup);
                }
                if (res)
                {
                    // The installer is started with /update and the current process id. Disposing
                    // the Process object releases only the handle and leaves the started installer
                    // running.
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = tempProductFile;
                        process.StartInfo.Arguments = String.Format(CultureInfo.CurrentCulture, "/update /ProcessId {0}",
                                                                     Process.GetCurrentProcess().Id);
                        process.Start();
                    }
                    return true;
                }
            }
            return false;
        }
        
        private static void StartProductUpdate(IProductInfo productInfo, string productName, string actualVersion, bool isBuildUpdate, UpdateOptionGroup optionGroup)
        {
            // Credentials are read only for a registered product, and the password is read only
            // when a login is stored.
            string userName = null, userPassword = null;
            if (IsShellRegistered(productInfo))
            {
                userName = (string) optionGroup.GetValue("ProductUserLogin");
                if (!String.IsNullOrEmpty(userName))
                    userPassword = (string)optionGroup.GetValue("ProductUserPassword");
            }
            // A registered product lacking a stored login or password opens the form with no file
            // info. The flag is cleared before that modal dialog is shown.
            if (IsShellRegistered(productInfo) && (String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(userPassword)))
            {
                _checkUpdatesStarted = false;
                new ProductUpdateForm(actualVersion, isBuildUpdate, null, optionGroup, productInfo).ShowDialog(ServiceManager.Windows.DialogOwner);
                return;
            }
            HttpHandler httpHandler = new HttpHandler();
            httpHandler.DownloadInfoCompleted +=
                delegate(object sender, DownloadCompletedEventArgs<HttpFileInfo?> e)
                {
                    // The flag is cleared before the form opens. If the request returned an error,
                    // the form receives null file info instead of a result.
                    _checkUpdatesStarted = false;
                    if (e.Cancelled)
                        return;
                    new ProductUpdateForm(actualVersion, isBuildUpdate, e.Error == null ? e.Result : null, optionGroup, productInfo).ShowDialog(ServiceManager.Windows.DialogOwner);
                };
            ILaysenseInfo li = productInfo as ILaysenseInfo;
            bool laysenseValid = li != null && li.LaysenseStatus != LaysenseStatus.Missing;
            // A beta upgrade requests Beta. A beta build taking a release update requests Release.
            // Any other case keeps the running build type.
            BuildType bt;
            if (isBuildUpdate)
                bt = BuildType.Beta;
            else
                if (productInfo.BuildType == BuildType.Beta)
                    bt = BuildType.Release;
            else
                bt = productInfo.BuildType;
            // userName can only be non-empty when the product was registered above. A registered
            // product uses the restricted request with its credentials, and any other product uses
            // the public file-info request.
            if (IsShellRegistered(productInfo) || !String.IsNullOrEmpty(userName))
            {
                httpHandler.GetRestrictedFileInfoAsync(ServiceManager.Shell, productName, bt,
                    productInfo.GetString(ProductInfoString.LicenseProduct),
                    ProductUpdateForm.GetProductEdition(productInfo, userName), 
                    laysenseValid, ServiceManager.Shell.LocaleInfo, userName, userPassword, false, productInfo.IsX86);
            }
            else
            {
                httpHandler.GetFileInfoAsync(ServiceManager.Shell, productName, bt,
                    productInfo.GetString(ProductInfoString.LicenseProduct),
                    ProductUpdateForm.GetProductEdition(productInfo, null),
                    laysenseValid, ServiceManager.Shell.LocaleInfo, productInfo.IsX86);
            }
        }

    } 
}
