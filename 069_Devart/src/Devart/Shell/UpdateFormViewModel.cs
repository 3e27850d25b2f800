/*
 * Backs the product update dialog and downloads a newer installer. The constructor reads product
 * and license info once to fix the edition badge, the trial and subscription text, the buy button
 * and whether updating is allowed. UpdateCommand goes through Update to LoadProductUpdate, which
 * builds the download URL and target path and streams the installer while progress events update
 * the status bar. On success it stores the file path and version in the update options and saves
 * them. While the download runs, the shared IsDownloading flag is set and an IDE-closing handler
 * lets the user cancel the download or keep the IDE open.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using Devart.Shell.Common;
using Devart.Shell.Common.HttpHandler;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Input;

namespace Devart.Shell
{
    internal class UpdateFormViewModel
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is set for the whole time a download is in
        /// progress and cleared in LoadProductUpdate's finally block, on success or failure.
        /// </summary>
        internal static bool IsDownloading;

        /// <summary>
        /// Created anew for each download and also read by Shell_IdeClosing; it stays null until
        /// the first download starts.
        /// </summary>
        private HttpHandler downloadHttpHandler;

        private IProductInfo productInfo;
        private UpdateOptionGroup options;

        public UpdateFormViewModel(IProductInfo productInfo, UpdateOptionGroup options)
        {
            Logo = productInfo.GetImage(ProductImage.Icon);
            this.productInfo = productInfo;
            this.options = options;

            this.UpdateCommand = new RelayCommand(this.Update);
            this.ViewClosingCommand = new RelayCommand<object>(this.ViewClosing);
            this.VersionChangesCommand = new RelayCommand(this.OpenVersionChanges);
            this.BuyCommand = new RelayCommand(this.BuyProduct);

            // A null or empty edition is treated as "EXP", so "pro" shows as "PRO" and a missing
            // value shows as "EXP".
            string edition = productInfo.GetString(ProductInfoString.Edition);
            if (string.IsNullOrEmpty(edition))
                edition = "EXP";
            Edition = edition.ToUpperInvariant();
            EditionColor = GetEditionColor(productInfo);

            ILicenseInfo licenseInfo = productInfo as ILicenseInfo;

            AboutFormInitParameters aboutFormInitParameters = AboutFormInitParameters.FromProductInfo(productInfo);
            BuyVisible = true;
            CanUpdate = true;
            // The first matching case decides the buy text and visibility: evaluation shows the
            // trial text with Buy; an expired subscription disables updating and offers Renew; any
            // other licensed product hides Buy. Products without ILicenseInfo fall through to the
            // express text.
            if (licenseInfo != null)
            {
                // Trial
                if (licenseInfo.EvaluationEnabled)
                {
                    TrialVisible = true;
                    this.Trial = aboutFormInitParameters.Evaluation;
                    BuyButtonText = ShellSR.ProductUpdate_Buy;
                    return;
                }

                // Only an expired subscription sets this back to true below.
                this.SubsctiptionVisible = false;

                if (licenseInfo.Owner != null)
                {
                    if (licenseInfo.Owner.SubscriptionExpired)
                    {
                        // subscription expired
                        this.SubsctiptionVisible = true;
                        CanUpdate = false;
                        BuyButtonText = ShellSR.ProductUpdate_RenewSubscription;
                        return;
                    }
                }

                this.BuyVisible = false;
                return;
            }

            // express
            BuyButtonText = ShellSR.ProductUpdate_ExtendExpress;
            return;
        }

        public bool DownloadBeta { get; set; }

        public UpdateForm View { get; set; }

        #region Properties

        public Image Logo { get; private set; }

        public string Edition { get; private set; }

        public Color EditionColor { get; private set; }

        public Version NewVersion { get; set; }

        public bool SubsctiptionVisible { get; private set; }

        public string Trial { get; private set; }

        public bool TrialVisible { get; private set; }

        public string BuyButtonText { get; private set; }

        public bool CanUpdate { get; set; }

        public bool BuyVisible { get; private set; }

        #endregion

        #region Commands

        public ICommand VersionChangesCommand { get; private set; }

        public ICommand UpdateCommand { get; private set; }

        public ICommand BuyCommand { get; private set; }
        
        public ICommand ViewClosingCommand { get; private set; }

        #endregion

        #region Commands logic

        private void Update()
        {
            try
            {
                // Any exception thrown while starting the download is rethrown as a
                // MessageException with the same message, and EndWait runs either way.
                this.View.BeginWait();
                this.LoadProductUpdate();
            }
            catch (Exception ex)
            {
                throw new MessageException(ex.Message, ex);
            }
            finally
            {
                this.View.EndWait();
            }
        }

        private void ViewClosing(object p)
        {
        }

        /// <summary>
        /// Opens the version changes topic.
        /// </summary>
        private void OpenVersionChanges()
        {
            MiscUtils.OpenLinkNewWindow(productInfo.GetString(ProductInfoString.VersionHistoryLink));
        }

        private async void LoadProductUpdate()
        {
            // Set before any other step, so the flag is raised even if building the URL or path
            // fails later.
            IsDownloading = true;

            var BetaPostfix = productInfo.GetString(ProductInfoString.UpdateBetaPostfix);

            this.downloadHttpHandler = new HttpHandler();
            this.downloadHttpHandler.DownloadProgress += new EventHandler<DownloadProgressEventArgs>(this.httpHandler_DownloadProgress);
            // Subscribed only while the download runs; the finally block below detaches this
            // handler and the progress handler again.
            ServiceManager.Shell.IdeClosing += Shell_IdeClosing;
            this.View.DialogResult = DialogResult.OK;

            string fileName = GetDownloadPath(productInfo);
            UpdateParameters updateParameters = new UpdateParameters(ServiceManager.Shell.ProductInfo);
            string uri = "https://" + updateParameters.QuadeNiaite + "/";

            // Format arguments are the https host root, the major and minor version numbers, and
            // "beta" or an empty string, indexed 0 to 3 in the product's format string.
            string url = String.Format(productInfo.GetString(ProductInfoString.ProductDownloadPathFormat), uri, this.NewVersion.Major, this.NewVersion.Minor, this.DownloadBeta ? "beta" : string.Empty);


            var emptyStream = false;
            try
            {
                // Any file already at the target path is removed first, so the download writes to
                // a fresh file.
                if (File.Exists(fileName))
                    File.Delete(fileName);

                await this.downloadHttpHandler.DownloadFileAsync(ServiceManager.Shell, url, fileName);

                // The status is set to 100 percent directly, because progress events are not
                // guaranteed to report the final value.
                ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ProductUpdate_Status, 100));
            }
            catch (Exception ex)
            {
                // On failure the error is traced and shown, and the method returns without
                // touching the options, so no path or version is recorded.
                ServiceManager.TraceException(this, ex);
                ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_UnexpectedError + "\r\n" + ex.Message);
                return;
            }
            finally
            {
                this.downloadHttpHandler.DownloadProgress -= new EventHandler<DownloadProgressEventArgs>(this.httpHandler_DownloadProgress);
                ServiceManager.Shell.IdeClosing -= Shell_IdeClosing;
                IsDownloading = false;
            }

            if (emptyStream)
            {
                ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_UnexpectedError);
                return;
            }

            // Both options are written only after a successful download and are then saved, after
            // the user has been told to restart.
            options.SetValue("ProductUpdatePath", fileName);
            options.SetValue("DownloadedProductVersion", NewVersion.ToString());

            ServiceManager.Messages.ShowInformation(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_Completed + ShellSR.ProductUpdate_AskRestart);

            UpdateOptionGroup.SaveUpdateOptions(options);
        }

        private string GetDownloadPath(IProductInfo productInfo)
        {
            var path = String.Empty;

            // Tries the user's Downloads folder first. If that lookup throws ExternalException, it
            // falls back to the Personal (Documents) folder.
            try
            {
                path = FileUtils.GetPath(KnownFolder.Download);
            }
            catch (ExternalException)
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            return Path.Combine(path, GetExeFileName(productInfo, NewVersion));
        }

        private void BuyProduct()
        {
            var url = productInfo.GetString(ProductInfoString.UpdateUrl);
            MiscUtils.OpenLinkNewWindow(productInfo, url, "update");
        }

        private static Color GetEditionColor(IProductInfo productInfo)
        {
            string edition = productInfo.GetString(ProductInfoString.Edition);
            // Comparison ignores case; any other edition, including null, falls back to the Exp
            // color.
            if (string.Equals(edition, "Pro", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.Pro);
            if (string.Equals(edition, "Std", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.Std);
            if (string.Equals(edition, "Ent", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.Ent);
            return ServiceManager.VisualStyle.GetColor(SkinColors.Exp);
        }

        private static string GetExeFileName(IProductInfo productInfo, Version version)
        {
            // Builds a name from the initials of the short title, the edition and the version,
            // e.g. "Data Studio", edition "Pro", version 5.2.123 gives "ds_pro_52123.exe".
            string sSetupExeName = productInfo.GetString(ProductInfoString.ShortTitle).ToLowerInvariant();

            // new format (word's initials)).
            System.Text.StringBuilder sb = new System.Text.StringBuilder(20);
            string[] paths = sSetupExeName.Split(new char[] { ' ' });
            foreach (string str in paths)
            {
                // Consecutive spaces in the title produce empty pieces after Split; these are
                // skipped so that only real words give an initial.
                if ((str.Length == 0) || (str == " "))
                    continue;
                sb.Append(str[0]);
            }

            string edition = productInfo.GetString(ProductInfoString.Edition);
            sb.Append("_").Append((string.IsNullOrEmpty(edition) ? "EXP" : edition).ToLower());
            // Major, minor and build are joined without separators, so 1.23.4 and 12.3.4 both give
            // "1234".
            sb.Append("_").Append(version.Major).Append(version.Minor).Append(version.Build);
            sb.Append(".exe");

            return sb.ToString();
        }

        #endregion

        #region Events handling

        private void httpHandler_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            IShell shell = ServiceManager.Shell;
            // Only events whose state object is the shell passed to DownloadFileAsync update the
            // status bar; progress from any other download is ignored.
            if (!object.ReferenceEquals(e.ObjectState, shell))
                return;

            ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ProductUpdate_Status, e.ProgressPercentage));
        }

        private void Shell_IdeClosing(ref bool cancel)
        {
            // Does nothing when no download has been started or the handler is no longer busy, so
            // closing is never blocked in that case.
            if (this.downloadHttpHandler == null || !this.downloadHttpHandler.IsBusy)
                return;

            bool cancelDownload = ServiceManager.Messages.AskQuestion(null, ShellSR.AskDownloadCancel);

            if (cancelDownload)
            {
                if (this.downloadHttpHandler != null)
                {
                    this.downloadHttpHandler.CancelAsync(ServiceManager.Shell);
                }
            }
            else
            {
                // Declining to cancel sets the ref flag, which keeps the IDE open so the download
                // can finish.
                cancel = true;
            }
        }
        #endregion
    }
}
