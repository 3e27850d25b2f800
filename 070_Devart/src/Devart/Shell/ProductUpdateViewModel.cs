/*
 * Backs the product update dialog. The constructor reads the edition code and the license state
 * and from them sets the edition colour, the buy, trial and subscription visibility, and whether
 * updating is allowed. It also wires the dialog's commands. The update command runs DoUpdate,
 * which builds the download URL from a placeholder format and downloads the installer into the
 * Documents folder. While downloading it reports progress to the status bar and hooks shell
 * closing so the user can cancel. Afterwards it either offers to open or run the installer, or
 * saves the file path and version to the update options. View, Version and IsBetaVersion must be
 * set before the update command runs.
 */
using System;
using Devart.Shell.Common.HttpHandler;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using System.Globalization;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using System.Drawing;
using Devart.Shell.Common;
using Devart.Shell.Core;

namespace Devart.Shell
{
    internal class ProductUpdateViewModel
    {
        public ProductUpdateViewModel(IProductInfo productInfo, UpdateOptionGroup updateOptions)
        {
            this.Image = productInfo.GetImage(ProductImage.AboutLogo);
            productInfo_ = productInfo;
            updateOptions_ = updateOptions;
            UpdateCommand = new RelayCommand(ProceedUpdate);
            AboutCommand = new RelayCommand<object>(AboutClickHandler);
            LinkCommand = new RelayCommand(Link);
            UpdateOnlineCommand = new RelayCommand(UpdateOnline);

            // The raw code is kept for the "Exp" test below, so that test is case-sensitive
            // against the original casing while the displayed EditionCode is upper case.
            string code = productInfo.GetString(ProductInfoString.EditionCode);
            this.EditionCode = code.ToUpperInvariant();

            this.EditionColor = GetEditionColor(productInfo);

            // License state is only known when the product object also implements ILicenseInfo;
            // otherwise the defaults below stand: no buy button and updating allowed.
            ILicenseInfo l = productInfo as ILicenseInfo;

            var initParameters = AboutFormInitParameters.FromProductInfo(productInfo);

            this.BuyVisible = false;
            this.CanUpdate = true;

            if (l != null)
            {
                // Express editions get an extend button only; trial and subscription flags stay
                // false.
                if (code.Contains("Exp"))
                {
                    this.BuyButtonText = ShellSR.ProductUpdate_ExtendExpress;
                    BuyVisible = true;
                }
                else
                {
                    if (l.EvaluationEnabled)
                    {
                        this.TrialVisible = true;
                        this.Trial = initParameters.Evaluation;
                        this.BuyButtonText = ShellSR.ProductUpdate_Buy;
                        BuyVisible = true;
                    }
                    else
                    {
                        this.SubsctiptionVisible = false;
                        // A null Owner is treated as a subscription that has not expired, so
                        // nothing changes. An expired one blocks the update and switches the
                        // button to renewal.
                        if (l.Owner != null && l.Owner.SubscriptionExpired)
                        {
                            this.SubsctiptionVisible = true;
                            this.CanUpdate = false;
                            this.BuyButtonText = ShellSR.ProductUpdate_RenewSubscription;
                            BuyVisible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DoUpdate is async, so it returns to this method at its first await and the wait cursor
        /// is reset then, while the download carries on.
        /// </summary>
        private void ProceedUpdate()
        {
            try
            {
                View.SetWaitCursor();
                DoUpdate();
            }
            catch (Exception e)
            {
                throw new MessageException(e.Message, e);
            }
            finally
            {
                View.ResetWaitCursor();
            }
        }

        private void AboutClickHandler(object o)
        {

        }

        private void Link()
        {
            MiscUtils.OpenLinkNewWindow(productInfo_.GetString(ProductInfoString.ProductUpdateUrl));
        }

        /// <summary>
        /// Sets the shared UpdateInProgress flag and subscribes the progress and closing handlers.
        /// The finally block below undoes all three whether the download succeeds or fails.
        /// </summary>
        async void DoUpdate()
        {
            UpdateInProgress = true;

            httpHandler_ = new HttpHandler();
            httpHandler_.DownloadProgress += httpHandler__DownloadProgress;

            // Lets CloseShell intercept shell shutdown while the download is still running.
            ServiceManager.Shell.Closing += CloseShell;

            ((Form)View).DialogResult = DialogResult.OK;

            String fileName = GetUpdateFilePath(productInfo_);

            var parameters = new UpdateParameters(ServiceManager.Shell.ProductInfo);
            string quadeNiaite = "https://" + parameters.QuadeNiaite + "/";
            StringBuilder sb = new StringBuilder(productInfo_.GetString(ProductInfoString.ProductUpdateUrlFormat));
            sb.Replace("[$QuadeNiaite]", quadeNiaite);
            sb.Replace("[$Major]", Version.Major.ToString());
            sb.Replace("[$Minor]", Version.Minor.ToString());
            sb.Replace("[$Beta]", IsBetaVersion ? "beta" : string.Empty);
            string remotePath = sb.ToString();

            try
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);

                // The shell is passed as the download state. The progress handler and CancelAsync
                // in CloseShell both use that same object to pick out this download.
                await httpHandler_.DownloadFileAsync(ServiceManager.Shell, remotePath, fileName);
                // Reports 100 once the awaited download completes, since the last progress event
                // may be lower.
                ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ProductUpdate_Status, 100));
            }
            catch (Exception e)
            {
                // On failure the error is logged and shown, and the return skips the post-download
                // prompt. The finally block still unhooks the handlers and clears the flag.
                ServiceManager.TraceException(this, e);
                ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_UnexpectedError + "\r\n" + e.Message);
                return;
            }
            finally
            {
                httpHandler_.DownloadProgress -= httpHandler__DownloadProgress;
                ServiceManager.Shell.Closing -= CloseShell;
                UpdateInProgress = false;
            }

            if ((ServiceManager.Shell.IdeType == IdeType.VisualStudio) ||
                (ServiceManager.Shell.IdeType == IdeType.DevStudio))
            {
                // Answer 0 is the first button (open file location) and 1 the second (run
                // installation), which is also the default; any other answer does nothing further.
                int answer = ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, ShellSR.PatchDownloadComplete,
                    productInfo_.GetString(ProductInfoString.ProductTitle),
                    new string[] { GlossaryRes.OpenFileLocationButton, GlossaryRes.RunInstallationButton }, 1, -2, MessageIcon.Information);

                if (answer == 0)
                {
                    // Explorer opens the folder with the downloaded file selected. The using only
                    // releases the Process handle; explorer keeps running.
                    using (Process.Start("explorer", "/select,\"" + fileName + "\"")) { }
                }
                else if (answer == 1)
                {
                    using (Process installer = new Process())
                    using (Process current = Process.GetCurrentProcess())
                    {
                        installer.StartInfo.FileName = fileName;
                        // The installer receives this process's id in its arguments along with the
                        // update switches.
                        installer.StartInfo.Arguments = string.Format("/update /ProcessId {0} /Orderly", current.Id);
                        installer.Start();
                    }
                }
            }
            else
            {
                // In other hosts the installer is not started now. Its path and the downloaded
                // version are stored in the update options and persisted for later use.
                ServiceManager.Messages.ShowInformation(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_Completed + ShellSR.ProductUpdate_AskRestart);

                updateOptions_.SetValue("ProductUpdatePath", fileName);
                updateOptions_.SetValue("DownloadedProductVersion", Version.ToString());

                UpdateOptionGroup.SaveUpdateOptions(updateOptions_);
            }
        }

        /// <summary>
        /// Prefers the Documents known folder and falls back to the Personal special folder if that
        /// lookup throws an ExternalException. The file name comes from EncodeFileName using the
        /// current Version.
        /// </summary>
        string GetUpdateFilePath(IProductInfo productInfo)
        {
            string updatesFolder = string.Empty;

            try
            {
                updatesFolder = FileUtils.GetPath(KnownFolder.Documents);
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                updatesFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            return Path.Combine(updatesFolder, EncodeFileName(productInfo, Version));
        }

        private void UpdateOnline()
        {
            var linkOnlineUpdates = productInfo_.GetString(ProductInfoString.ProductChangelogUrl);
            MiscUtils.OpenLinkNewWindow(productInfo_, linkOnlineUpdates, "update");
        }

        /// <summary>
        /// The edition code is matched case-insensitively against three codes; any other code, such
        /// as an express one, gets the unknown-edition colour.
        /// </summary>
        static Color GetEditionColor(IProductInfo productInfo)
        {
            string editionCode = productInfo.GetString(ProductInfoString.EditionCode);
            if (editionCode.Equals("Pro", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.About_Edition_Pro);
            if (editionCode.Equals("Std", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.About_Edition_Std);
            if (editionCode.Equals("Ent", StringComparison.InvariantCultureIgnoreCase))
                return ServiceManager.VisualStyle.GetColor(SkinColors.About_Edition_Ent);

            return ServiceManager.VisualStyle.GetColor(SkinColors.About_Edition_Unknown);
        }

        /// <summary>
        /// Builds the name from the initials of the lower-cased product name words, the lower-cased
        /// edition code and the version digits run together. For example, "Sample Query Tool",
        /// edition "Pro" and version 5.3.12 give "sqt_pro_5312.exe". Empty words from repeated
        /// spaces are skipped by the length check. The version must not be null.
        /// </summary>
        static string EncodeFileName(IProductInfo productInfo, Version version)
        {
            string productName = productInfo.GetString(ProductInfoString.ProductName).ToLowerInvariant();

            StringBuilder sb = new StringBuilder(20);
            foreach (string part in productName.Split(' '))
            {
                if ((part.Length > 0) && (part != " "))
                    sb.Append(part[0]);
            }

            sb.Append("_").Append(productInfo.GetString(ProductInfoString.EditionCode).ToLower());

            sb.Append("_").Append(version.Major).Append(version.Minor).Append(version.Build);

            sb.Append(".exe");

            return sb.ToString();
        }

        HttpHandler httpHandler_;
        private IProductInfo productInfo_;
        private UpdateOptionGroup updateOptions_;

        private bool betaVersion_;

        /// <summary>
        /// Progress events whose state is not the shell belong to some other download and are
        /// ignored.
        /// </summary>
        void httpHandler__DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            IShell shell = ServiceManager.Shell;
            if (!ReferenceEquals(e.ObjectState, shell))
                return;

            ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture , ShellSR.ProductUpdate_Status, e.ProgressPercentage));
        }

        /// <summary>
        /// Does nothing unless a download is active. If the user agrees to cancel, the download is
        /// cancelled with the shell as state and closing proceeds; otherwise cancel is set so the
        /// shell stays open.
        /// </summary>
        void CloseShell(ref bool cancel)
        {
            if ((httpHandler_ == null) || !httpHandler_.IsBusy)
                return;

            if (ServiceManager.Messages.AskQuestion(null, ShellSR.AskDownloadCancel))
            {
                if (httpHandler_ != null)
                    httpHandler_.CancelAsync(ServiceManager.Shell);
            }
            else
                cancel = true;
        }

        /// <summary>
        /// Shared by all instances. It is true from the start of DoUpdate until its download
        /// finishes or fails.
        /// </summary>
        internal static bool UpdateInProgress;

        public bool IsBetaVersion
        {
            get { return this.betaVersion_; }
            set { this.betaVersion_ = value; }
        }

        public IProductUpdate View
        {
            get { return this._view; }
            set { this._view = value; }
        }

        public Image Image
        {
            get { return this.image_; }
            private set { this.image_ = value; }
        }

        public string EditionCode
        {
            get { return this.editionCode_; }
            private set { this.editionCode_ = value; }
        }

        public Color EditionColor
        {
            get { return this.editionColor_; }
            private set { this.editionColor_ = value; }
        }

        /// <summary>
        /// Used for the URL placeholders, the downloaded file name and the saved version, so it
        /// must be set before the update command runs.
        /// </summary>
        public Version Version
        {
            get { return this.version_; }
            set { this.version_ = value; }
        }

        public bool SubsctiptionVisible
        {
            get { return this.subsctiptionVisible_; }
            private set { subsctiptionVisible_ = value; }
        }

        public string Trial
        {
            get { return this.trial_; }
            private set { this.trial_ = value; }
        }

        public bool TrialVisible
        {
            get { return this.trialVisible_; }
            private set { this.trialVisible_ = value; }
        }

        public string BuyButtonText
        {
            get { return this.buyButtonText_; }
            private set { this.buyButtonText_ = value; }
        }

        /// <summary>
        /// The constructor sets this to false only when the license owner's subscription has
        /// expired.
        /// </summary>
        public bool CanUpdate
        {
            get { return this.canUpdate_; }
            set { this.canUpdate_ = value; }
        }

        public bool BuyVisible
        {
            get { return this.buyVisible_; }
            private set { this.buyVisible_ = value; }
        }

        public ICommand LinkCommand
        {
            get { return this.linkCommand_; }
            private set { this.linkCommand_ = value; }
        }

        public ICommand UpdateCommand
        {
            get { return this.updateCommand_; }
            private set { this.updateCommand_ = value; }
        }

        public ICommand UpdateOnlineCommand
        {
            get { return this.updateOnlineCommand_; }
            private set { this.updateOnlineCommand_ = value; }
        }

        public ICommand AboutCommand
        {
            get { return this.aboutCommand_; }
            private set { this.aboutCommand_ = value; }
        }

        private IProductUpdate _view;

        private Image image_;

        private string editionCode_;

        private Color editionColor_;

        private Version version_;

        private bool subsctiptionVisible_;

        private string trial_;

        private bool trialVisible_;

        private string buyButtonText_;

        private bool canUpdate_;

        private bool buyVisible_;

        private ICommand linkCommand_;

        private ICommand updateCommand_;

        private ICommand updateOnlineCommand_;

        private ICommand aboutCommand_;
    }
}
