/*
 * View model for the product update dialog. It moves ActivePage from 0 (start) to 1 (download) and
 * then 2 (finish). The constructor formats version texts and picks the license action text from
 * the product edition, the evaluation flag and the update-allowed flag. StartInstall downloads the
 * installer into the Downloads folder and reports progress while cts is set. OnFormClosing uses
 * cts to tell that a download is running. DownloadError fills the finish page for both success and
 * failure. CloseAndInstall then closes the shell, and OnShellClosing launches the package from
 * DownloadResult, so that result must come from a completed download.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Devart.ComponentModel.MVVM;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Studio.CheckUpdate;
using Devart.Windows.Forms.Utils;

internal class UpdateViewModel : ViewModelBase
{
    private readonly IProductInfo myProduct;
    private readonly IProductUpdate myManager;
    private int myProgress;
    private string progressText;
    /// <summary>
    /// Sent with the download request together with the target version.
    /// </summary>
    private readonly string myToken;
    private int myActivePage;

    //finish page
    private int myImage;
    private string myFinishTitle;
    private string myErrorText;
    private string myFinishText;
    private bool myCanInstall;
    /// <summary>
    /// Non-null only while a download is being awaited. OnFormClosing treats null as no download in
    /// progress.
    /// </summary>
    private CancellationTokenSource cts;
    private UpdateFormView myView;
    private DownloadResult myDownloadResult;
    private readonly Version myProductVersion;
    private readonly string myCurrentVersionString;
    private readonly string myUpdateText;
    private readonly string myCurrentVersionText;
    /// <summary>
    /// True when any of the three license branches in the constructor matched.
    /// </summary>
    private readonly bool myCanUpdateLicense;
    private readonly string myUpdateButtonText;
    private readonly ToolTipModel myUpdateButtonToolTipModel;
    /// <summary>
    /// Stays true unless the renewal branch runs, and is returned by GetIsUpdateAllowed.
    /// </summary>
    private readonly bool isTextBoxClean;
    /// <summary>
    /// Stays -1 unless the renewal branch sets it to 43, and is returned by GetImageIndex.
    /// </summary>
    private readonly int updateButtonTabIndex = -1;
    /// <summary>
    /// Starts as the Cancel caption and is switched to Close only when the download fails.
    /// </summary>
    private string finishCancelButton = GlossaryRes.CancelButton;

    public UpdateViewModel(CheckUpdateEventArgs e, IProductUpdate manager)
    {
        myProduct = e.Product;
        myManager = manager;
        myToken = e.DownloadToken;
        myProductVersion = e.LatestVersion;

        myActivePage = 0;

        FinishTitle = ShellRes.UpdateFormFinishPage_lbFinishTitle_Text;
        FinishErrorText = String.Empty;

        AboutFormInitParameters.FromProductInfo(myProduct);

        myCanUpdateLicense = false;

        isTextBoxClean = true;

        myCurrentVersionString = string.Format("{0}.{1}.{2}", GetLatestVersion().Major, GetLatestVersion().Minor, GetLatestVersion().Build);
        myUpdateText = string.Format(ShellRes.UpdateFormStartPage_lbNewVersion_Text, GetLatestVersionText());
        myCurrentVersionText = string.Format(ShellRes.UpdateFormStartPage_lbCurrentVersion_Text,
                                             string.Format("{0}.{1}.{2}", myProduct.Version.Major, myProduct.Version.Minor, myProduct.Version.Build));

        ILicenseInfo licInfo = myProduct as ILicenseInfo;
        if (licInfo != null)
        {
            // Branches are tested in order and the first match wins: an edition string containing
            // "Exp" (ordinal, case-sensitive), then an evaluation license, then updates not
            // allowed. A licensed product that may update matches none, so the action text stays
            // null and myCanUpdateLicense stays false.
            var productEdition = myProduct.GetString("ProductEditionSite");
            if (productEdition.Contains("Exp"))
            {
                myUpdateButtonText = ShellSR.ProductUpdate_ExtendExpress;
                myCanUpdateLicense = true;
            }
            else if (licInfo.EvaluationEnabled)
            {
                myUpdateButtonText = ShellSR.ProductUpdate_Buy;
                myCanUpdateLicense = true;
            }
            else if (!e.UpdateAllowed)
            {
                isTextBoxClean = false;
                myUpdateButtonToolTipModel = new ToolTipModel(ShellSR.ProductUpdate_RenewSubscriptionHint);
                myUpdateButtonText = ShellSR.ProductUpdate_RenewSubscription;
                updateButtonTabIndex = 43;
                myCanUpdateLicense = true;
            }
        }

    }

    public UpdateFormView View
    {
        get { return myView; }
        set { myView = value; }
    }

    /// <summary>
    /// View must be set before this call, because the image is scaled by the view's scale factor.
    /// </summary>
    public Image GetProductImage() => myProduct.GetImage(ProductImage.ProductUpdateForm, View.ScaleFactor.Width, View.ScaleFactor.Height);

    public Version GetLatestVersion() => myProductVersion;

    public string GetLatestVersionText() => myCurrentVersionString;

    /// <summary>
    /// This setter and the notifying setters below raise PropertyChanged only when the value
    /// actually changes.
    /// </summary>
    public int Progress
    {
        get { return myProgress; }
        private set
        {
            if (myProgress != value)
            {
                myProgress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }
    }

    public string ProgressText
    {
        get { return progressText; }
        private set
        {
            if (progressText != value)
            {
                progressText = value;
                OnPropertyChanged(nameof(ProgressText));
            }
        }
    }

    public int ActivePage
    {
        get { return myActivePage; }
        private set
        {
            if (myActivePage != value)
            {
                myActivePage = value;
                OnPropertyChanged(nameof(ActivePage));
            }
        }
    }

    public string GetNewVersionText() => myUpdateText;

    public string GetCurrentVersionText() => myCurrentVersionText;

    public string GetActionText() => myUpdateButtonText;
    public ToolTipModel GetHint() => myUpdateButtonToolTipModel;

    public int GetImageIndex() => updateButtonTabIndex;

    public bool GetIsUpdateAllowed() => isTextBoxClean;

    public bool CanInstall
    {
        get { return myCanInstall; }
        set
        {
            if (myCanInstall != value)
            {
                myCanInstall = value;
                OnPropertyChanged(nameof(CanInstall));
            }
        }
    }

    public string FinishCancelButton
    {
        get => finishCancelButton;
        set
        {
            if (finishCancelButton != value)
            {
                finishCancelButton = value;
                OnPropertyChanged(nameof(FinishCancelButton));
            }
        }
    }

    public bool GetCanUpdateLicense() => myCanUpdateLicense;

    public int FinishImage
    {
        get { return myImage; }
        set
        {
            if (myImage != value)
            {
                myImage = value;
                OnPropertyChanged(nameof(FinishImage));
            }
        }
    }

    public string FinishTitle
    {
        get { return myFinishTitle; }
        set
        {
            if (myFinishTitle != value)
            {
                myFinishTitle = value;
                OnPropertyChanged(nameof(FinishTitle));
            }
        }
    }

    public string FinishErrorText
    {
        get { return myErrorText; }
        set
        {
            if (myErrorText != value)
            {
                myErrorText = value;
                OnPropertyChanged(nameof(FinishErrorText));
            }
        }
    }

    public string FinishText
    {
        get { return myFinishText; }
        set
        {
            if (myFinishText != value)
            {
                myFinishText = value;
                OnPropertyChanged(nameof(FinishText));
            }
        }
    }

    /// <summary>
    /// The setter does not notify. The value is read only by OnShellClosing when the installer is
    /// launched.
    /// </summary>
    private DownloadResult DownloadResult
    {
        get { return myDownloadResult; }
        set
        {
            myDownloadResult = value;
        }
    }

    /// <summary>
    /// Both link methods read a URL string from the product and open it in a new window labelled
    /// "Help".
    /// </summary>
    public void OpenRevisionHistory()
    {
        MiscUtils.OpenLinkNewWindow(myProduct.GetString("RevisionHistory"), "Help");
    }

    public void OpenOrderPage()
    {
        MiscUtils.OpenLinkNewWindow(myProduct.GetString("OrderLink"), "Help");
    }

    /// <summary>
    /// ActivePage switches to the download page before progress events are wired. Any exception
    /// from the download is caught and turned into an error message. DownloadError runs after the
    /// finally block on both outcomes.
    /// </summary>
    public async void StartInstall()
    {
        string path = GetDownloadPath(myProduct, GetLatestVersion());
        string error = null;

        try
        {
            ActivePage = 1;

            myManager.Progress += DownloadProgress;
            cts = new CancellationTokenSource();
            DownloadResult = await myManager.DownloadProductAsync(path, GetLatestVersion(), myToken, cts.Token);
        }
        catch (Exception exception)
        {
            error = exception.Message;
        }
        finally
        {
            // Clearing cts before the finish page appears means closing the dialog no longer asks
            // about cancelling. Unsubscribing stops progress events from a finished download.
            cts = null;
            myManager.Progress -= DownloadProgress;
        }

        DownloadError(error);
    }

    /// <summary>
    /// Without a running download the form closes with no prompt. If the user declines the
    /// question, the close is cancelled and the download continues. Otherwise the token is
    /// cancelled and the form closes.
    /// </summary>
    public void OnFormClosing(FormClosingEventArgs e)
    {
        if (cts == null)
            return;

        e.Cancel = !ServiceManager.Messages.AskQuestion(View, ShellSR.AskDownloadCancel);

        if (e.Cancel == false)
            cts?.Cancel();
    }

    /// <summary>
    /// The handler is subscribed before Close so that it runs during the shell's closing sequence.
    /// </summary>
    public void CloseAndInstall()
    {
        View.DialogResult = DialogResult.OK;

        ServiceManager.Shell.Closing += OnShellClosing;
        ServiceManager.Shell.Close();
    }

    /// <summary>
    /// Passes the current process id so the installer can wait for this process; a failed start is
    /// reported and keeps the shell open.
    /// </summary>
    void OnShellClosing(ref bool cancel)
    {
        Process pi = new Process();
        pi.StartInfo.FileName = DownloadResult.GetPackagePath();
        // For a current process id of 4242, this gives "/update /ProcessId 4242 /Orderly".
        pi.StartInfo.Arguments = string.Format("/update /ProcessId {0} /Orderly", Process.GetCurrentProcess().Id);

        try
        {
            pi.Start();
        }
        catch (Exception ex)
        {
            // Unsubscribing keeps a later shell close from trying to launch the installer again.
            cancel = true;
            ServiceManager.Shell.Closing -= OnShellClosing;
            ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_UnexpectedError + "\r\n" + ex.Message);
        }
    }

    /// <summary>
    /// Uses the Downloads known folder, and falls back to the Personal folder when the lookup
    /// raises ExternalException. The file name comes from GetISOFileName.
    /// </summary>
    private string GetDownloadPath(IProductInfo product, Version productVersion)
    {
        string folderPath = string.Empty;
        try
        {
            folderPath = FileUtils.GetPath(KnownFolder.Downloads);
        }
        catch (System.Runtime.InteropServices.ExternalException)
        {
            folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        return Path.Combine(folderPath, GetISOFileName(product, productVersion));
    }

    /// <summary>
    /// Takes the lowercase first letter of each word, then an underscore and the Major, Minor and
    /// Build numbers with no separators. For example, "Sample Data Tool" at version 3.1.24 gives
    /// "sdt_3124.exe". The empty entries produced by repeated spaces are skipped by the length
    /// check.
    /// </summary>
    private string GetISOFileName(IProductInfo product, Version productVersion)
    {
        string name = product.GetString("ProductName").ToLowerInvariant();
        string[] words = name.Split(' ');
        StringBuilder builder = new StringBuilder(20);

        foreach (string word in words)
        {
            if (word.Length > 0 && word != " ")
                builder.Append(word[0]);
        }

        builder.Append("_").Append(productVersion.Major)
            .Append(productVersion.Minor)
            .Append(productVersion.Build);
        builder.Append(".exe");

        return builder.ToString();
    }

    /// <summary>
    /// A report with no total shows the received bytes with an empty total.
    /// </summary>
    private void DownloadProgress(object sender, CheckForUpdateProgressReportEventArgs args)
    {
        // The percentage goes through the notifying setter and is then passed on to the owning
        // window by ReportProgress.
        Progress = args.GetProgressPercentage();
        ProgressText = string.Format(CultureInfo.CurrentCulture, ShellSR.ProductUpdate_Status,
                                     GetBytesReadableValue(args.GetBytesReceived()),
                                     args.GetTotalBytes().HasValue ? GetBytesReadableValue(args.GetTotalBytes().Value) : string.Empty);

        ReportProgress(Progress);
    }

    private void ReportProgress(int p)
    {
        // The value reaches the owner only when the owner implements IProgress<int>. Otherwise it
        // is dropped.
        var progressReporter = View.Owner as IProgress<int>;
        if (progressReporter != null)
            progressReporter.Report(p);
    }

    /// <summary>
    /// A null or empty error means success. On success, FinishTitle keeps its constructor value and
    /// the cancel button keeps its Cancel caption.
    /// </summary>
    private void DownloadError(string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            FinishImage = 20;

            FinishTitle = ShellSR.ProductUpdate_Error;
            FinishErrorText = ShellSR.ProductUpdate_UnexpectedError + "\r\n" + error;
            CanInstall = false;

            FinishCancelButton = GlossaryRes.CloseButton;
        }
        else
        {
            FinishImage = 70;

            FinishText = String.Format(ShellRes.UpdateFormFinishPage_lbFinishRestart_Text, myProduct.GetString("ProductName"), GetLatestVersionText());
            CanInstall = true;
        }

        ActivePage = 2;
        // The owner's progress is reset to 0 once the finish page is shown, whatever the outcome.
        ReportProgress(0);
    }

    /// <summary>
    /// Divides by 1024 but moves to the next unit once the value reaches 1000. For example, 1000
    /// gives "0.98 KB", and 5242880 becomes 5120 and then 5, giving "5.00 MB". Bytes show no
    /// decimals, and values beyond the TB step stay in TB. The number is formatted with the current
    /// culture.
    /// </summary>
    private static string GetBytesReadableValue(long value)
    {
        string[] sizes = { "Bytes", "KB", "MB", "GB", "TB" };

        decimal tempSize = value;
        for (int i = 0; i < sizes.Length; i++)
        {
            if (tempSize < 1000 || i == sizes.Length - 1)
                return tempSize.ToString(i == 0 ? "F0" : "F2") + " " + sizes[i];
            tempSize /= 1024;
        }

        return String.Empty;
    }
}
