/*
 * Drives the product update dialog through three pages: 0 at start, 1 while downloading and 2 for
 * the result. The constructor builds the version texts and picks the buy or renew button from the
 * check arguments and the license. StartDownload hooks UpdateChecker's progress event, awaits
 * DownloadUpdateAsync and then calls ShowFinishPage. The cancellationSource field is non-null only
 * while a download runs, and OnFormClosing relies on that to decide whether to ask before
 * cancelling. Install hooks the shell's Closing event and then closes the shell, so OnShellClosing
 * can launch the downloaded installer while the application shuts down.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Input;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Studio.CheckUpdate;
using Microsoft.Win32;

namespace RP
{
    class ProductUpdateViewModel : ViewModelBase
    {
        private readonly IProductInfo product;
        private readonly UpdateOptionGroup options;
        private readonly UpdateChecker updateChecker;
        private int progress;
        private string progressText;
        private string downloadToken;
        private int activePage;
        private bool canInstall;
        private CancellationTokenSource cancellationSource;
        private UPT view;
        private string finishCancelButton = GlossaryRes.CancelButton;
        private readonly Image logo;
        private readonly Version newVersion;
        private readonly string newVersionString;
        private readonly string newVersionText;
        private readonly string currentVersionText;
        private readonly bool subscriptionVisible;
        private readonly string buyButtonText;
        private bool canUpdate;
        private readonly bool buyVisible;
        private hbI downloadResult;
        private readonly ICommand openWebsiteCommand;
        private readonly ICommand openDownloadsCommand;
        private readonly ICommand downloadCommand;
        private readonly ICommand closingCommand;
        private readonly ICommand installCommand;
public ProductUpdateViewModel(fb args, UpdateChecker checker)
{
product = args.W3();
options = args.Options;
updateChecker = checker;
downloadToken = args.sN();
newVersion = args.bR();
logo = product.GetImage(ProductImage.Logo);
openWebsiteCommand = new RelayCommand(OpenWebsite);
openDownloadsCommand = new RelayCommand(OpenDownloads);
downloadCommand = new RelayCommand(StartDownload);
closingCommand = new RelayCommand<System.Windows.Forms.FormClosingEventArgs>(OnFormClosing);
installCommand = new RelayCommand(Install);
// Finish-page defaults are set now so page 2 has a title and image even before a download ends;
// ShowFinishPage overwrites them on error.
this.FinishTitle = ShellRes.UpdateForm_lbFinishTitle_Text;
this.FinishImage = ServiceManager.Images.GetImage(70, 96, 96);
this.FinishErrorText = string.Empty;
ILicenseInfo licenseInfo = product as ILicenseInfo;
AboutFormInitParameters.FromProductInfo(product);
buyVisible = false;
this.CanUpdate = true;
subscriptionVisible = false;
newVersionString = string.Format("{0}.{1}.{2}", NewVersion.Major, NewVersion.Minor, NewVersion.Build);
newVersionText = string.Format(ShellRes.UpdateForm_lbNewVersion_Text, NewVersionString);
currentVersionText = string.Format(ShellRes.UpdateForm_lbCurrentVersion_Text, string.Format("{0}.{1}.{2}", product.Version.Major, product.Version.Minor, product.Version.Build));
// When args.pG() is false, updating is turned off and the renew button is shown. Otherwise a
// licensed product gets the extend text if its version string contains "Exp", or the Buy text if
// evaluation is enabled. In every other case buyVisible stays false and buyButtonText stays null.
if (!args.pG())
{
subscriptionVisible = true;
this.CanUpdate = false;
buyButtonText = ShellSR.ProductUpdate_RenewSubscription;
buyVisible = true;
}
else
if (licenseInfo != null)
{
// The express check comes first, so an express edition that also has evaluation enabled shows the
// extend text. Contains here is case-sensitive.
if (product.GetString(ProductInfoString.Version).Contains("Exp"))
{
buyButtonText = ShellSR.ProductUpdate_ExtendExpress;
buyVisible = true;
}
else
if (licenseInfo.EvaluationEnabled)
{
buyButtonText = ShellSR.ProductUpdate_Buy;
buyVisible = true;
}
}
}
public UPT View
{
get
{
return view;
}
set
{
view = value;
}
}
        public Image Logo
        {
            get
            {
                return logo;
            }
        }
        
        public Version NewVersion
        {
            get
            {
                return newVersion;
            }
        }
        
        public string NewVersionString
        {
            get
            {
                return newVersionString;
            }
        }
        
/// <summary>
/// Progress, ProgressText and ActivePage can be set only inside this class, and each raises
/// PropertyChanged only when its value actually changes.
/// </summary>
public int Progress
{
get
{
return progress;
}
private set
{
if (progress != value)
{
progress = value;
OnPropertyChanged("Progress");
}
}
}
public string ProgressText
{
get
{
return progressText;
}
private set
{
if (progressText != value)
{
progressText = value;
OnPropertyChanged("ProgressText");
}
}
}
public int ActivePage
{
get
{
return activePage;
}
private set
{
if (activePage != value)
{
activePage = value;
OnPropertyChanged("ActivePage");
}
}
}
public string NewVersionText
{
get
{
return newVersionText;
}
}
public string CurrentVersionText
{
get
{
return currentVersionText;
}
}
public bool SubsctiptionVisible
{
get
{
return subscriptionVisible;
}
}
public string BuyButtonText
{
get
{
return buyButtonText;
}
}
public bool CanUpdate
{
get
{
return canUpdate;
}
// Unlike the other settable properties, this setter raises no change notification. Within this
// class it is set only in the constructor.
set
{
canUpdate = value;
}
}
public bool CanInstall
{
get
{
return canInstall;
}
set
{
if (canInstall != value)
{
canInstall = value;
OnPropertyChanged("CanInstall");
}
}
}
public string FinishCancelButton
{
get
{
return finishCancelButton;
}
set
{
if (finishCancelButton != value)
{
finishCancelButton = value;
OnPropertyChanged("FinishCancelButton");
}
}
}
public bool BuyVisible
{
get
{
return buyVisible;
}
}
        private Image finishImage;
public Image FinishImage
{
get
{
return finishImage;
}
set
{
if (finishImage != value)
{
finishImage = value;
OnPropertyChanged("FinishImage");
}
}
}
        private string finishTitle;
public string FinishTitle
{
get
{
return finishTitle;
}
set
{
if (finishTitle != value)
{
finishTitle = value;
OnPropertyChanged("FinishTitle");
}
}
}
        private string finishErrorText;
public string FinishErrorText
{
get
{
return finishErrorText;
}
set
{
if (finishErrorText != value)
{
finishErrorText = value;
OnPropertyChanged("FinishErrorText");
}
}
}
        private string finishText;
public string FinishText
{
get
{
return finishText;
}
set
{
if (finishText != value)
{
finishText = value;
OnPropertyChanged("FinishText");
}
}
}
        public ICommand OpenWebsiteCommand
        {
            get
            {
                return openWebsiteCommand;
            }
        }
        
        public ICommand OpenDownloadsCommand
        {
            get
            {
                return openDownloadsCommand;
            }
        }
        
        public ICommand DownloadCommand
        {
            get
            {
                return downloadCommand;
            }
        }
        
        public ICommand ClosingCommand
        {
            get
            {
                return closingCommand;
            }
        }
        
        public ICommand InstallCommand
        {
            get
            {
                return installCommand;
            }
        }
        
        private hbI DownloadResult
        {
            get
            {
                return downloadResult;
            }
            set
            {
                downloadResult = value;
            }
        }
        
        private void OpenWebsite()
        {
            MiscUtils.OpenLinkNewWindow(product.GetString(ProductInfoString.Website));
        }
        
        private void OpenDownloads()
        {
            MiscUtils.OpenLinkNewWindow(product.GetString(ProductInfoString.WebDownloads), "update");
        }
        
        /// <summary>
        /// Progress is subscribed before the await so that the first progress reports reach the
        /// view. Any exception's message is kept and passed to ShowFinishPage, which then shows the
        /// error page rather than the restart text.
        /// </summary>
        private async void StartDownload()
        {
            string destinationFilePath = this.GetDownloadFilePath(product, NewVersion);
            string errorMessage = null;
            try
            {
                this.ActivePage = 1;
                updateChecker.DownloadProgressChanged += OnDownloadProgressChanged;
                this.cancellationSource = new CancellationTokenSource();
                hbI result = await this.updateChecker.DownloadUpdateAsync(destinationFilePath, NewVersion, downloadToken, this.cancellationSource.Token);
                this.DownloadResult = result;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            finally
            {
                // Clearing the source tells OnFormClosing that no download is running, so closing
                // no longer asks. Unsubscribing stops a later download from sending updates to
                // this view model twice.
                this.cancellationSource = null;
                updateChecker.DownloadProgressChanged -= OnDownloadProgressChanged;
            }
            this.ShowFinishPage(errorMessage);
        }
        
        /// <summary>
        /// With no download running, the form closes without a prompt. Otherwise, answering no sets
        /// e.Cancel and keeps the form open, and answering yes cancels the token and lets the form
        /// close.
        /// </summary>
        private void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            if (this.cancellationSource == null)
            {
                return;
            }
            e.Cancel = !ServiceManager.Messages.AskQuestion(this.View, ShellSR.AskDownloadCancel);
            if (!e.Cancel)
            {
                this.cancellationSource?.Cancel();
            }
        }
        
        private void Install()
        {
            this.View.DialogResult = System.Windows.Forms.DialogResult.OK;
            // The handler is attached before Close so that it runs while the shell shuts down,
            // which is when the installer is started.
            ServiceManager.Shell.Closing += OnShellClosing;
            ServiceManager.Shell.Close();
        }
        
        private void OnShellClosing(ref bool cancel)
        {
            Process process = new Process();
            process.StartInfo.FileName = this.DownloadResult.btt();
            // For a current process id of 4120, the arguments become "/update /ProcessId 4120
            // /Orderly".
            process.StartInfo.Arguments = string.Format("/update /ProcessId {0} /Orderly", Process.GetCurrentProcess().Id);
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                // If the installer can't start, the shell close is cancelled and the handler is
                // detached, so a later close neither blocks nor tries to launch it again.
                cancel = true;
                ServiceManager.Shell.Closing -= OnShellClosing;
                System.Windows.Forms.MessageBox.Show(ShellSR.ProductUpdate_UnexpectedError + "\r\n" + ex.Message, ShellSR.ProductUpdate_Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        
        private string GetDownloadFilePath(IProductInfo productInfo, Version version)
        {
            string path = string.Empty;
            try
            {
                path = FileUtils.GetPath(KnownFolder.MyDocuments);
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                // If the known-folder lookup throws ExternalException, the path falls back to the
                // Personal special folder.
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            return System.IO.Path.Combine(path, GetInstallerFileName(productInfo, version));
        }
        
        /// <summary>
        /// Builds a name from the initials of each word of the company, the lowercased version
        /// string and the joined version digits. For example, company "Big Blue Tools", version
        /// string "Pro" and version 5.2.104 give "bbt_pro_52104.exe". Empty pieces from repeated
        /// spaces are skipped.
        /// </summary>
        private string GetInstallerFileName(IProductInfo productInfo, Version version)
        {
            string text = productInfo.GetString(ProductInfoString.Company).ToLowerInvariant();
            StringBuilder stringBuilder = new StringBuilder(20);
            string[] array = text.Split(new char[]
            {
                ' '
            });
            foreach (string text2 in array)
            {
                if (text2.Length > 0 && text2 != " ")
                {
                    stringBuilder.Append(text2[0]);
                }
            }
            stringBuilder.Append("_").Append(productInfo.GetString(ProductInfoString.Version).ToLower());
            stringBuilder.Append("_").Append(version.Major).Append(version.Minor).Append(version.Build);
            stringBuilder.Append(".exe");
            return stringBuilder.ToString();
        }
        
        /// <summary>
        /// Runs for each progress event that UpdateChecker relays. Both byte counts go through
        /// FormatSize before being put into the status text.
        /// </summary>
        private void OnDownloadProgressChanged(object sender, UpdateDownloadProgressEventArgs e)
        {
            this.Progress = e.W4x();
            this.ProgressText = string.Format(System.Globalization.CultureInfo.CurrentCulture, ShellSR.ProductUpdate_Status, FormatSize(e.z4E()), FormatSize(e.Ftz().Value));
        }
        
        /// <summary>
        /// With an error, the page shows the error image and message, disables Install and relabels
        /// the button to Close. Without one, it shows the restart text and enables Install. The
        /// page switches last, so it appears with its final values already set.
        /// </summary>
        private void ShowFinishPage(string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                this.FinishImage = ServiceManager.Images.GetImage(20, 96, 96);
                this.FinishTitle = ShellSR.ProductUpdate_Error;
                this.FinishErrorText = ShellSR.ProductUpdate_UnexpectedError + "\r\n" + errorMessage;
                this.CanInstall = false;
                this.FinishCancelButton = GlossaryRes.CloseButton;
            }
            else
            {
                this.FinishText = string.Format(ShellRes.UpdateForm_lbFinishRestart_Text, product.GetString(ProductInfoString.ProductName), NewVersion);
                this.CanInstall = true;
            }
            this.ActivePage = 2;
        }
        
        /// <summary>
        /// Divides by 1024 while the rounded quotient is at least 1. For example, 1536 becomes 1.5
        /// and stops there, giving "1.5 KB". Math.Round on decimal rounds to even, so 512 gives
        /// 0.5, which rounds to 0, and the result stays "512.0 Bytes". For 513, 0.501 rounds to 1,
        /// giving "0.5 KB".
        /// </summary>
        private static string FormatSize(long size)
        {
            string[] array = new string[]
            {
                "Bytes",
                "KB",
                "MB",
                "GB",
                "TB",
                "PB"
            };
            int num = 0;
            decimal num2 = size;
            while (System.Math.Round(num2 / 1024m) >= 1m)
            {
                num2 /= 1024m;
                num++;
            }
            return string.Format("{0:n1} {1}", num2, array[num]);
        }
    }
}
