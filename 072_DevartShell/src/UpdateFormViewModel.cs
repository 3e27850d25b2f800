/*
 * View model behind the product update dialog. The constructor reads the product and license
 * information once and fixes the edition label, its color, the trial and subscription indicators,
 * the buy button text and whether updating is allowed. The Update, VersionChanges and Buy commands
 * each open a product web page. RealUpdate downloads the installer into the Downloads folder and
 * reports progress on the status bar. While the download runs, closing the IDE is intercepted so
 * the user can cancel it. Afterwards the file path and NewVersion are stored in the update
 * options, so NewVersion and View must be set before it runs.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;
using Devart.Shell.Common;
using Devart.Shell.Common.HttpHandler;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell
{
    internal class UpdateFormViewModel
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is true from the start of RealUpdate until
        /// its finally block runs, whether the download succeeds or fails.
        /// </summary>
        internal static bool IsDownloading;
        /// <summary>
        /// A new handler is created for each RealUpdate call; until then it is null, which
        /// ShellIdeClosing checks for.
        /// </summary>
        private HttpHandler httpHandler;
        private IProductInfo productInfo;
        private UpdateOptionGroup updateOptions;

        /// <summary>
        /// Visibility defaults are set to the permissive case first (buy shown, update allowed) and
        /// then narrowed by the license branches below; TrialVisible and SubsctiptionVisible stay
        /// false unless a branch sets them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpdateFormViewModel(IProductInfo productInfo, UpdateOptionGroup options)
        {
            Logo = productInfo.GetImage(ProductImage.ImageUpdate);
            this.productInfo = productInfo;
            this.updateOptions = options;

            UpdateCommand = new RelayCommand(Update);
            ViewClosingCommand = new RelayCommand<object>(ViewClosing);
            VersionChangesCommand = new RelayCommand(VersionChanges);
            BuyCommand = new RelayCommand(Buy);

            // A missing release type is treated as "EXP", the same default GetEditionColor uses,
            // so the label and its color agree; for example "pro" is shown as "PRO".
            string edition = productInfo.GetString(ProductInfoString.ReleaseType);

            if (string.IsNullOrEmpty(edition))
                edition = "EXP";

            Edition = edition.ToUpperInvariant();

            EditionColor = GetEditionColor(productInfo);

            var licenceStatus = productInfo as ILicenseInfo;
            AboutFormInitParameters initParams = AboutFormInitParameters.FromProductInfo(productInfo);
            BuyVisible = true;
            CanUpdate = true;
            // Three outcomes: no license information shows the extend-Express text; evaluation
            // shows the trial text; a licensed product shows the renew text only if its
            // subscription expired, otherwise it hides the buy button.
            if (licenceStatus != null)
            {
                if (licenceStatus.EvaluationEnabled)
                {
                    TrialVisible = true;
                    Trial = initParams.Evaluation;

                    BuyButtonText = ShellSR.ProductUpdate_Buy;
                }
                else
                {
                    SubsctiptionVisible = false;
                    // A null Owner counts as not expired, so the buy button is hidden and updating
                    // stays allowed.
                    if (licenceStatus.Owner != null && licenceStatus.Owner.SubscriptionExpired)
                    {
                        SubsctiptionVisible = true;
                        // An expired subscription blocks updating and turns the buy button into a
                        // renewal button.
                        CanUpdate = false;
                        BuyButtonText = ShellSR.ProductUpdate_RenewSubscription;
                    }
                    else
                        BuyVisible = false;
                }
            }
            else
            {
                BuyButtonText = ShellSR.ProductUpdate_ExtendExpress;
            }
        }

        /// <summary>
        /// When true, RealUpdate requests a beta build regardless of the installed build type.
        /// </summary>
        public bool DownloadBeta { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public UpdateForm View { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public Image Logo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public string Edition { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public Color EditionColor { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Must be a string System.Version can parse, because GetUpdateFileName builds the
        /// installer file name from it.
        /// </summary>
        public string NewVersion { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public bool SubsctiptionVisible { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public string Trial { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public bool TrialVisible { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public string BuyButtonText { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public bool CanUpdate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public bool BuyVisible { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public ICommand VersionChangesCommand { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public ICommand UpdateCommand { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public ICommand BuyCommand { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public ICommand ViewClosingCommand { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            // The download page address gets "/download.html" appended, so it is expected without
            // a trailing slash.
            string link = productInfo.GetString(ProductInfoString.DownloadPage) + "/download.html";
            MiscUtils.OpenLinkNewWindow(productInfo, link, "update");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ViewClosing(object a)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VersionChanges()
        {
            string changesReference = productInfo.GetString(ProductInfoString.ReleasesPage);
            MiscUtils.OpenLinkNewWindow(productInfo, changesReference, "update");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void RealUpdate()
        {
            // Set before any await so other code sees the download as active immediately.
            IsDownloading = true;
            string text = productInfo.GetString(ProductInfoString.InfoPage);
            httpHandler = new HttpHandler();

            httpHandler.DownloadProgress += HandlerDownloadProgress;
            // Subscribing here lets ShellIdeClosing ask before the IDE closes mid-download; the
            // finally block below unsubscribes on every exit path.
            ServiceManager.Shell.IdeClosing += ShellIdeClosing;

            // The view's result is set to OK before the download starts, so the download continues
            // independently of the dialog.
            View.DialogResult = DialogResult.OK;

            BuildType updateBuildType;
            // Build selection: opting into beta gives Beta; a beta install without opting in is
            // moved to Release; otherwise the installed type is kept, e.g. Release stays Release.
            if (DownloadBeta)
                updateBuildType = BuildType.Beta;
            else if (productInfo.BuildType == BuildType.Beta)
                updateBuildType = BuildType.Release;
            else
                updateBuildType = productInfo.BuildType;

            string updateFilePath = GetUpdateFilePath(productInfo);
            FileStream file = null;
            bool networkFileError = false;
            try
            {
                // FileMode.Create overwrites an earlier download with the same name.
                file = new FileStream(updateFilePath, FileMode.Create);
                // The shell is passed as the download's state object; HandlerDownloadProgress
                // compares against it to ignore progress from other downloads.
                await httpHandler.DownloadFileAsync(ServiceManager.Shell, text, updateBuildType,
                                                    productInfo.GetString(ProductInfoString.Edition),
                                                    productInfo.GetString(ProductInfoString.VersionInfo),
                                                    ServiceManager.Shell.LocaleInfo, file);
            }
            catch (Exception ex)
            {
                ServiceManager.TraceException(this, ex);
                ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_UnexpectedError + "\r\n" + ex.Message);
                // Returning here still runs the finally block, so the handlers are detached and
                // IsDownloading is reset after an error too.
                return;
            }
            finally
            {
                if (file != null)
                {
                    // A zero-length file means nothing arrived even though no exception was
                    // thrown; it is reported as an error after cleanup.
                    if (file.Length == 0)
                        networkFileError = true;
                    file.Close();
                }
                httpHandler.DownloadProgress -= HandlerDownloadProgress;
                ServiceManager.Shell.IdeClosing -= ShellIdeClosing;

                IsDownloading = false;
            }

            if (networkFileError)
            {
                ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_UnexpectedError);
                return;
            }

            // The path and version are stored only after a non-empty download, then persisted once
            // the user has seen the completion message.
            updateOptions.SetValue("ProductUpdatePath", updateFilePath);
            updateOptions.SetValue("DownloadedProductVersion", NewVersion);

            ServiceManager.Messages.ShowInformation(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_Completed + ShellSR.ProductUpdate_AskRestart);
            UpdateOptionGroup.SaveUpdateOptions(updateOptions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUpdateFilePath(IProductInfo productInfo)
        {
            string userProfilePath = string.Empty;
            try
            {
                // A failure to resolve the Downloads known folder (ExternalException, the base of
                // COM errors) falls back to the user's Personal folder.
                userProfilePath = FileUtils.GetPath(KnownFolder.Downloads);
            }
            catch (ExternalException)
            {
                userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return Path.Combine(userProfilePath, GetUpdateFileName(productInfo, NewVersion));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Buy()
        {
            string infoPage = productInfo.GetString(ProductInfoString.PurchasePage);
            MiscUtils.OpenLinkNewWindow(productInfo, infoPage, "update");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Color GetEditionColor(IProductInfo productInfo)
        {
            // Matching ignores case; an empty, missing or unrecognized release type all fall
            // through to the Express color.
            string edition = productInfo.GetString(ProductInfoString.ReleaseType);

            if (string.IsNullOrEmpty(edition))
                edition = "EXP";

            if (edition.Equals("Pro", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.ProEdition);
            if (edition.Equals("Std", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.StdEdition);
            if (edition.Equals("Ent", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.EntEdition);
            return ServiceManager.VisualStyle.GetColor(SkinColors.ExpressEdition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetUpdateFileName(IProductInfo productInfo, string newVersion)
        {
            // Example: product "Foo Bar Studio", release type "Pro", version "3.1.2" gives
            // "fbs_pro_312.exe"; consecutive spaces yield empty pieces that are skipped. A
            // two-part version such as "1.2" has Build -1, giving "_12-1".
            string product = productInfo.GetString(ProductInfoString.ProductName).ToLowerInvariant();
            var stringBuilder = new StringBuilder(20);
            var version = new Version(newVersion);
            char[] separators = {' '};
            string[] strArray = product.Split(separators);
            foreach (string str in strArray)
            {
                if (str.Length > 0 && str != " ")
                    stringBuilder.Append(str[0]);
            }
            stringBuilder.Append("_").Append(productInfo.GetString(ProductInfoString.ReleaseType).ToLower());
            stringBuilder.Append("_").Append(version.Major).Append(version.Minor).Append(version.Build);
            stringBuilder.Append(".exe");
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlerDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            IShell shell = ServiceManager.Shell;

            // Reference comparison with the shell passed to DownloadFileAsync, so only this
            // download's progress updates the status bar.
            if (e.ObjectState != shell)
                return;
            ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ProductUpdate_Status, e.ProgressPercentage));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShellIdeClosing(ref bool isCancelled)
        {
            // Only a running download triggers the question; otherwise the IDE closes without
            // prompting.
            if (httpHandler == null || !httpHandler.IsBusy)
                return;

            bool askCancel = ServiceManager.Messages.AskQuestion(null, ShellSR.AskDownloadCancel);
            // Answering yes cancels the download and lets the IDE close; answering no sets
            // isCancelled so the IDE stays open and the download continues.
            if (askCancel)
            {
                if (httpHandler != null)
                    httpHandler.CancelAsync(ServiceManager.Shell);
            }
            else
                isCancelled = true;
        }
    }
}
