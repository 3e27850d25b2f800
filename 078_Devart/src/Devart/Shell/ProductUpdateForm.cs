/*
 * Shows a dialog for downloading a newer product build, then either saving the installer or
 * recording it for installation after a restart. The constructor loads saved options into the
 * controls and works out whether automatic update is allowed. Refresh fetches file information
 * asynchronously; Update downloads the installer, fetching the file name first if it is still
 * unknown. The first progress event closes the dialog while the download goes on, and progress is
 * reported on the status bar. The completion handler writes the file, records the result in the
 * update options and clears the shared DownloadActive flag. Closing the dialog writes the folder,
 * checkbox and login choices back to the options.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;

namespace Devart.Shell
{
  /// <summary>
  /// Implements the product update form.
  /// </summary>
  public class ProductUpdateForm : SizeableDialog
  {
    /// <summary>
    /// Static flag shared by all instances. It is set when StartUpdateProduct begins a download and
    /// cleared in the finally block of httpHandler_DownloadDataCompleted, so other code can see
    /// that an installer download is running.
    /// </summary>
    internal static bool DownloadActive = false;
    /// <summary>
    /// Handler for the installer download only. Refresh requests use their own handler kept in
    /// btRefresh.Tag. This field is null when no download is running, which turns Shell_IdeClosing
    /// and btCancel_Click into no-ops.
    /// </summary>
    private HttpHandler httpHandler;
    /// <summary>
    /// Installer file name taken from the server's file info. While it is empty, Update fetches
    /// file info before it starts downloading.
    /// </summary>
    private string fileName;
    /// <summary>
    /// True only while the password box still holds the value read from the options. Any edit
    /// clears it through edPassword_TextChanged.
    /// </summary>
    private bool passwordLoaded;
    private bool registeredProduct;
    /// <summary>
    /// Counts authentication or security failures. HandleBackoff cancels the dialog on the third
    /// one.
    /// </summary>
    private int authBackoff;
    private UpdateOptionGroup options;
    /// <summary>
    /// True when the requested channel matches the installed build type and the CanAutoUpdate
    /// option allows it. When false, the installer can only be saved, never launched.
    /// </summary>
    private bool canAutoUpdate;
    private IProductInfo productInfo;
    private bool betaVersion;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Fills every control from productInfo and options. The public constructor then supplies the
    /// new version and the file info.
    /// </summary>
    private ProductUpdateForm(bool betaVersion, UpdateOptionGroup options, IProductInfo productInfo) {
      InitializeComponent();
      InitializeResource();

      // Makes the whole localized link text clickable.
      lbHistoryLink.Links.Add(0, lbHistoryLink.Text.Length, null);

      this.betaVersion = betaVersion;
      this.options = options;

      if (ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase)) {
        // "Последняя версия" -> Refresh
        this.btRefresh.Left = 270;
        this.btRefresh.Width = 108;
        this.lcRefresh.Left = 237;
      }
      
      // A null productInfo falls back to the shell's own product info.
      if (productInfo == null)
        productInfo = ServiceManager.Shell.ProductInfo;

      this.productInfo = productInfo;
      
      pbLogo.BackgroundImage = productInfo.GetImage(ProductImage.Banner115x48x24);
      lbState.Text = productInfo.GetString(ProductInfoString.ProductName);
      lbProductState.Text = betaVersion ? "Beta" : "Release";
      
      ILaysenseInfo li = productInfo as ILaysenseInfo;
      // Any license status other than RegularLicense adds a trial suffix, for example "Release
      // (Trial)".
      if (li != null && li.LaysenseStatus != LaysenseStatus.RegularLicense) {
        lbProductState.Text = string.Format("{0} (Trial)", lbProductState.Text);
      }
      lbCurrentVersion.Text = string.Format(CultureInfo.CurrentCulture, "{0}.{1}.{2}", 
        productInfo.Version.Major, productInfo.Version.Minor, productInfo.Version.Build);

      edFilePath.Text = (string)options.GetValue("ProductUpdateFolder");
      // Example: betaVersion true on an installed Release build gives false, whatever the option
      // says.
      canAutoUpdate = (betaVersion && productInfo.BuildType == BuildType.Beta || !betaVersion && productInfo.BuildType == BuildType.Release) && (bool)options.GetValue("CanAutoUpdate");
      chkSaveFile.Enabled = canAutoUpdate;
      // Without auto update, saving is forced on and the checkbox is disabled, so the downloaded
      // file always lands somewhere the user can find it.
      chkSaveFile.Checked = !canAutoUpdate || (bool)options.GetValue("ProductSaveInstallation");
      
      // Just-download can only be changed when auto update is allowed and saving is on. Otherwise
      // it is forced on.
      chkJustDownload.Enabled = canAutoUpdate && chkSaveFile.Checked;
      chkJustDownload.Checked = !canAutoUpdate || (bool)options.GetValue("ProductJustDownload");

      this.registeredProduct = UpdateHelper.IsShellRegistered(productInfo);
      gbAuthentication.Visible = this.registeredProduct;
      if (this.registeredProduct) {
        chkSaveAuth.Checked = (bool)options.GetValue("ProductSaveLoginInfo");
        if (chkSaveAuth.Checked) {
          edLogin.Text = (string)options.GetValue("ProductUserLogin");
          edPasssword.Text = (string)options.GetValue("ProductUserPassword");
          // This is set after the Text assignments, because those fire edPassword_TextChanged,
          // which would clear the flag again.
          passwordLoaded = true;
        }
      }
    }

    /// <summary>
    /// Sets the new-version label and resolves the file size, file name and target folder from
    /// fileInfo, which may be null.
    /// </summary>
    public ProductUpdateForm(string latestVersion, bool downloadBeta, HttpFileInfo? fileInfo, UpdateOptionGroup options, IProductInfo productInfo) : this(downloadBeta, options, productInfo) {
      lbVersion.Text = latestVersion;
      UpdateFileSize(fileInfo);
    }

    protected override string HelpKeyword {
      get { return CommonHelpKeywords.UpdateManager; }
    }

    /// <summary>
    /// Returns null for a non-regular license with no login. Otherwise it returns the edition
    /// string from productInfo.
    /// </summary>
    public static string GetProductEdition(IProductInfo productInfo, string login) {
      ILaysenseInfo laysenseInfo = productInfo as ILaysenseInfo;
      if (laysenseInfo != null && laysenseInfo.LaysenseStatus != LaysenseStatus.RegularLicense && 
        string.IsNullOrEmpty(login))
        return null;

      return productInfo.GetString(ProductInfoString.ProductEdition);
    }

    #region Overrides
    protected override void OnHandleCreated(EventArgs e) {
      base.OnHandleCreated(e);

      // for Skins!
      chkSaveFile.Properties.Appearance.BackColor = BackColor;
    }

    /// <summary>
    /// Spinners are stopped even when closing is cancelled. Options are saved only if the close
    /// goes ahead.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e) {
      base.OnClosing(e);

      lcRefresh.Active = lcUpdate.Active = false;

      if (e.Cancel)
        return;

      // Cancel downloading version information.
      if (btRefresh.Tag != null)
        // Reset Asynchonous activity.
        btRefresh_Click(btRefresh, EventArgs.Empty);

      // A folder that does not exist is not stored, so the previous value in the options is kept.
      if (Directory.Exists(edFilePath.Text))
        options.SetValue("ProductUpdateFolder", edFilePath.Text);

      options.SetValue("ProductSaveInstallation", chkSaveFile.Checked);
      options.SetValue("ProductJustDownload", chkJustDownload.Checked);

      if (registeredProduct) {
        options.SetValue("ProductSaveLoginInfo", chkSaveAuth.Checked);
        options.SetValue("ProductUserLogin", chkSaveAuth.Checked ? edLogin.Text : string.Empty);

        // The password is stored only when saving login info is on and a login is given. An
        // unedited loaded value is stored as it is; a typed one goes through HashPassword first.
        string pwd = string.Empty;
        if (chkSaveAuth.Checked && !string.IsNullOrEmpty(edLogin.Text))
          pwd = passwordLoaded ? edPasssword.Text :
            ProductUpdateUrlGenerator.HashPassword(edPasssword.Text);

        options.SetValue("ProductUserPassword", pwd);
      }

      UpdateOptionGroup.SaveUpdateOptions(options);
    }

    /// <summary>
    /// Only an InnerException of AuthenticationException or SecurityException counts. Other errors
    /// leave the counter unchanged.
    /// </summary>
    private void HandleBackoff(Exception e) {
      if (e.InnerException is AuthenticationException || e.InnerException is SecurityException) {
        authBackoff++;
        if (authBackoff >= 3)
          DialogResult = DialogResult.Cancel;
      }
    }
    #endregion

    /// <summary>
    /// A missing or zero size shows the not-available text. Otherwise the size goes through the
    /// resource format, which in the designer is "{0:F} MB", so 12.5 becomes "12.50 MB". The file
    /// name changes only when info is present.
    /// </summary>
    private void UpdateFileSize(HttpFileInfo? fileInfo) {
      double size = 0;
      if (fileInfo != null && fileInfo.HasValue) 
        size = fileInfo.Value.Size;
      
      if (size == 0)
        lbSize.Text = ShellSR.FileSizeNotAvailableFromSite;
      else 
        lbSize.Text = string.Format(CultureInfo.CurrentCulture, ShellRes.ProductUpdateForm_lbSize_Text, size);

      if (fileInfo != null && fileInfo.HasValue)
        fileName = Path.GetFileName(fileInfo.Value.Name);

      // The fallback folder is the user's Personal folder.
      string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      string lastDir = edFilePath.Text;
      
      if (!string.IsNullOrEmpty(lastDir)) {
        string path = lastDir;
        // ValidatePath may rewrite path. A Relative result or a folder that does not exist falls
        // back to the Personal folder.
        if (FileUtils.ValidatePath(ref path, desktopPath, ValidatePathOptions.AcceptToExistsDir) == ValidatePathResult.Relative || !Directory.Exists(path))
          path = desktopPath;

        lastDir = path;
      }

      if (string.IsNullOrEmpty(lastDir))
        lastDir = desktopPath;

      edFilePath.Text = lastDir;
    }

    /// <summary>
    /// Starts an asynchronous file-info request with this form as the user state. Its completion
    /// goes to whichever handler the caller subscribed.
    /// </summary>
    private void UpdateHttpHandler(HttpHandler httpHandler) {
      string productName = productInfo.GetString(ProductInfoString.ShellServerName);
      string login = edLogin.Text;
      string password = edPasssword.Text;

      ILaysenseInfo laysenseInfo = productInfo as ILaysenseInfo;
      // True when the license status is anything other than RegularLicense.
      bool registered = laysenseInfo != null && (laysenseInfo.LaysenseStatus != LaysenseStatus.RegularLicense);
      bool shellRegistered = UpdateHelper.IsShellRegistered(productInfo);

      // Picks the channel to query. Beta is used when beta was requested. An installed Beta build
      // asks for Release when release was requested. Any other build asks for its own type.
      BuildType buildType;
      if (betaVersion)
        buildType = BuildType.Beta;
      else if (productInfo.BuildType == BuildType.Beta)
        buildType = BuildType.Release;
      else
        buildType = productInfo.BuildType;

      string vsVersion = productInfo.GetString(ProductInfoString.ShShellVersion);

      // The restricted call is used for a registered shell or when a login was typed. It also
      // passes !passwordLoaded, which is true when the password was typed in this session.
      if (shellRegistered || !string.IsNullOrEmpty(login))
        httpHandler.GetRestrictedFileInfoAsync(this, productName, buildType, vsVersion, 
          GetProductEdition(productInfo, login), 
          registered, ServiceManager.Shell.LocaleInfo, login, password, !passwordLoaded, productInfo.IsX86);
      else
        httpHandler.GetFileInfoAsync(this, productName, buildType, vsVersion, 
          GetProductEdition(productInfo, null), registered, ServiceManager.Shell.LocaleInfo, productInfo.IsX86);
    }

    /// <summary>
    /// Uses ServiceManager.Shell as the user state. The progress and completion handlers ignore
    /// events carrying any other state.
    /// </summary>
    private void StartUpdateProduct() {
      DownloadActive = true;

      string productName = productInfo.GetString(ProductInfoString.ShellServerName);

      ILaysenseInfo registered = productInfo as ILaysenseInfo;
      bool lic = registered != null && registered.LaysenseStatus != LaysenseStatus.RegularLicense;

      httpHandler = new HttpHandler();
      httpHandler.DownloadProgress += new EventHandler<DownloadProgressChangedEventArgs>(UpdateExe_DownloadProgressChanged);
      httpHandler.DownloadDataCompleted += new EventHandler<DownloadCompletedEventArgs<byte[]>>(httpHandler_DownloadDataCompleted);

      string login = edLogin.Text;
      string password = edPasssword.Text;

      BuildType buildType;
      if (betaVersion)
        buildType = BuildType.Beta;
      else if (productInfo.BuildType == BuildType.Beta)
        buildType = BuildType.Release;
      else
        buildType = productInfo.BuildType;

      string vsVersion = productInfo.GetString(ProductInfoString.ShShellVersion);

      if (UpdateHelper.IsShellRegistered(productInfo) || !string.IsNullOrEmpty(login))
        httpHandler.DownloadRestrictedFileAsync(
          ServiceManager.Shell, productName, 
          buildType, vsVersion, GetProductEdition(productInfo, login), 
          lic, ServiceManager.Shell.LocaleInfo, 
          login, password, !passwordLoaded, productInfo.IsX86);
      else
        httpHandler.DownloadFileAsync(ServiceManager.Shell, 
          productName, buildType, vsVersion, 
          GetProductEdition(productInfo, null), lic, ServiceManager.Shell.LocaleInfo, productInfo.IsX86);
    }

    #region Event handlers
    #region Form Event handlers
    /// <summary>
    /// The folder controls follow the save checkbox, and just-download stays available only while
    /// saving is on and auto update is allowed.
    /// </summary>
    private void chkSaveFile_CheckedChanged(object sender, EventArgs e) {
      edFilePath.Enabled = btBrowse.Enabled = lbFileName.Enabled = chkSaveFile.Checked;
      chkJustDownload.Enabled = canAutoUpdate && chkSaveFile.Checked;
    }

    /// <summary>
    /// Works as a toggle. While a request is pending, Tag holds its handler and the button reads
    /// Cancel. A second click cancels that request with this form as the state.
    /// </summary>
    private void btRefresh_Click(object sender, EventArgs e) {
      HttpHandler httpHandler = btRefresh.Tag as HttpHandler;
      if (httpHandler != null) {
        btRefresh.Tag = null;
        httpHandler.CancelAsync(this);
        return;
      }

      httpHandler = new HttpHandler();
      httpHandler.DownloadInfoCompleted += new EventHandler<DownloadCompletedEventArgs<HttpFileInfo?>>(httpHandler_DownloadInfoCompleted);
      
      lcRefresh.Visible = lcRefresh.Active = true;
      btRefresh.Text = GlossaryRes.CancelButton;
      btRefresh.Tag = httpHandler;

      UpdateHttpHandler(httpHandler);
    }

    private void btBrowse_Click(object sender, EventArgs e) {
      AskDirectory();
    }

    private bool AskDirectory() {
      FolderBrowserDialog dlg = new FolderBrowserDialog();
      dlg.SelectedPath = edFilePath.Text;
      dlg.Description = ShellSR.ProductUpdate_SelectLocation;
      dlg.ShowNewFolderButton = true;
      if (dlg.ShowDialog() == DialogResult.OK) {
        edFilePath.Text = dlg.SelectedPath;
        return true;
      }
      return false;
    }

    /// <summary>
    /// The folder is checked only when saving is on. Without saving, the file goes to a temporary
    /// path.
    /// </summary>
    private void btUpdate_Click(object sender, EventArgs e) {
      if (chkSaveFile.Checked && !Directory.Exists(edFilePath.Text)) {
        ServiceManager.Messages.ShowError(this,
          string.Format(CultureInfo.CurrentCulture, ErrorsRes.FolderNotExists, edFilePath.Text));
        return;
      }
      btUpdate.Enabled = false;
      lcUpdate.Visible = lcUpdate.Active = true;
      
      // After a Refresh the file name is already known. Otherwise file info is fetched first and
      // the download starts from httpHandler_DownloadAndUpdateInfoCompleted.
      if (string.IsNullOrEmpty(fileName)) {
        HttpHandler httpHandler = new HttpHandler();
        httpHandler.DownloadInfoCompleted += new EventHandler<DownloadCompletedEventArgs<HttpFileInfo?>>(httpHandler_DownloadAndUpdateInfoCompleted);
        UpdateHttpHandler(httpHandler);
      } else  
        StartUpdateProduct();
    }

    /// <summary>
    /// Restores the Update button on cancel or error. A response without file info shows the
    /// unexpected-error message instead of starting the download.
    /// </summary>
    private void httpHandler_DownloadAndUpdateInfoCompleted(object sender, DownloadCompletedEventArgs<HttpFileInfo?> e) {
      if (e.Cancelled || e.Error != null) {
        lcUpdate.Visible = lcUpdate.Active = false;
        btUpdate.Enabled = true;

        if (e.Cancelled)
          return;

        if (e.Error != null) {
          ServiceManager.HandleException(this, e.Error);
          HandleBackoff(e.Error);
          return;
        }
      }
      if (!e.Result.HasValue) {
        lcUpdate.Visible = lcUpdate.Active = false;
        btUpdate.Enabled = true;
        ServiceManager.Messages.ShowMessage(this, ShellSR.ProductUpdate_UnexpectedError);
        return;
      }

      fileName = Path.GetFileName(e.Result.Value.Name);
      StartUpdateProduct();
    }

    /// <summary>
    /// On the first progress event of the installer download, this watches IDE closing and closes
    /// the dialog with OK through a posted WM_CLOSE. The DialogResult check stops this from
    /// repeating. Later events only update the status bar.
    /// </summary>
    private void UpdateExe_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
      IShell shell = ServiceManager.Shell;
      if (e.UserState != shell)
        return;

      // Need update window.
      // If handle is not ready then ignore...
      if (IsHandleCreated && DialogResult != DialogResult.OK) {
        // close if user decide ide closing...
        shell.IdeClosing += Shell_IdeClosing;
        DialogResult = DialogResult.OK;
        UnsafeNativeMethods.PostMessage(Handle, UnsafeNativeMethods.WM_CLOSE, 0, 0);
        Application.DoEvents();
      }
      ServiceManager.StatusBar.SetText(
        string.Format(CultureInfo.CurrentCulture, ShellSR.ProductUpdate_Status, e.BytesReceived, e.ProgressPercentage)
        );
    }

    private void httpHandler_DownloadDataCompleted(object sender, DownloadCompletedEventArgs<byte[]> e) {
      try {
        // This early return still runs the finally block, which saves the options and clears
        // DownloadActive.
        if (e.UserState != ServiceManager.Shell)
          return;

        lcUpdate.Visible = lcUpdate.Active = false;
        btUpdate.Enabled = true;

        // Detaches all handlers and nulls the field, so a later IDE close or Cancel click no
        // longer tries to cancel a finished download.
        ServiceManager.Shell.IdeClosing -= Shell_IdeClosing;
        httpHandler.DownloadDataCompleted -= httpHandler_DownloadDataCompleted;
        httpHandler.DownloadProgress -= UpdateExe_DownloadProgressChanged;
        httpHandler = null;
        ServiceManager.StatusBar.Clear();

        if (e.Cancelled)   // if Cancel
          return;

        if (e.Error != null) {
          ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, e.Error.Message);
          HandleBackoff(e.Error);
          return;
        }

        if (e.Result == null) {
          ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_UnexpectedError);
          return;
        }

        bool saveExe = chkSaveFile.Checked;
        string installFilePath = string.Empty;
        // Retries until the write succeeds. After a write error the user is asked whether to
        // retry, then asked for a folder. Declining either one abandons the file.
        while (true) {
          try {
            if (string.IsNullOrEmpty(installFilePath))
              installFilePath = saveExe ? Path.Combine(edFilePath.Text, fileName) : 
                Devart.Shell.Utils.FileUtils.GetTempFilePath(fileName);

            File.WriteAllBytes(installFilePath, e.Result);
            break;
          }
          catch (IOException) {
          }
          catch (UnauthorizedAccessException) {
          }
          catch (SecurityException) {
          }
          catch (NotSupportedException) {
          }

          if (!ServiceManager.Messages.AskQuestion(ServiceManager.MainWindow, ShellSR.ProductUpdate_SaveFileError) ||
              !AskDirectory()) {
            return;
          }
          // Every retry writes into the chosen folder, even when the first attempt used a
          // temporary path.
          installFilePath = Path.Combine(edFilePath.Text, fileName);
        }

        // When the file was saved and just-download is on, pending-update options are cleared and
        // the file location is shown. Otherwise the path, the version and the registration state
        // are recorded, and the user is asked to restart.
        if (saveExe && chkJustDownload.Checked) {
          options.SetValue("ProductUpdatePath", string.Empty);
          options.SetValue("DownloadedProductVersion", string.Empty);
          ServiceManager.Messages.ShowMessageFormatted(ServiceManager.Windows.DialogOwner, 
            ShellSR.ProductUpdate_Completed + ShellSR.ProductUpdate_FileLocation, installFilePath);
        }
        else {
          options.SetValue("ProductUpdatePath", installFilePath);
          options.SetValue("DownloadedProductVersion", lbVersion.Text);
          options.SetValue("IsRegisteredProduct", UpdateHelper.IsShellRegistered(productInfo));
          
          ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, ShellSR.ProductUpdate_Completed + ShellSR.ProductUpdate_AskRestart);
        }
      } finally {
        UpdateOptionGroup.SaveUpdateOptions(options);
        DownloadActive = false;
      }
    }

    /// <summary>
    /// Does nothing unless a download is running. If the user agrees, the download is cancelled;
    /// otherwise the IDE close is cancelled through the ref parameter.
    /// </summary>
    private void Shell_IdeClosing(ref bool cancel) {
      if (httpHandler == null || !httpHandler.IsBusy)
        return;
      bool res = ServiceManager.Messages.AskQuestion(null, ShellSR.AskDownloadCancel);
      if (res) {
        if (httpHandler != null)
          httpHandler.CancelAsync(ServiceManager.Shell);
      }
      else {
        cancel = true;
      }
    }

    /// <summary>
    /// Cancels with the Shell state so that httpHandler_DownloadDataCompleted does not skip the
    /// event. The button's DialogResult then closes the form.
    /// </summary>
    private void btCancel_Click(object sender, EventArgs e) {
      if (httpHandler != null && httpHandler.IsBusy)
        httpHandler.CancelAsync(ServiceManager.Shell);
    }

    private void btHelp_Click(object sender, EventArgs e) {
      ShowHelp();
    }
    #endregion Form Event handlers
    /// <summary>
    /// Clears the password box's undo history and marks the password as typed, so OnClosing hashes
    /// it before storing it.
    /// </summary>
    private void edPassword_TextChanged(object sender, EventArgs e) {
      edPasssword.MaskBox.ClearUndo();
      passwordLoaded = false;
    }

    private void lbHistoryLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      lbHistoryLink.LinkVisited = true;
      IdeType ideType = ServiceManager.Shell.IdeType;
      string link = null;
      if (ideType == IdeType.Borland)
        link = productInfo.GetString(ProductInfoString.HelpUrl) + "/bds/revision_history.html";
      else if (ideType == IdeType.DotNet)
        link = productInfo.GetString(ProductInfoString.HelpUrl) + "/revision_history.html";
      else
        link = productInfo.GetString(ProductInfoString.HelpUrl) + "/revision_history.html";
      // Removes any "/ru" segment from the help URL before the link is opened.
      link = link.Replace("/ru", String.Empty);
      MiscUtils.OpenLinkNewWindow(link);
    }
    #endregion Event handlers

    #region Dispose & Designer
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Builds the control tree. Texts set here are replaced by InitializeResource, which the
    /// constructor calls next.
    /// </summary>
    private void InitializeComponent() {
      flowLayoutPanel = new FlowLayoutPanel();
      gbProductInfo = new GroupControl();
      lbBannerSeparator = new LineControl();
      lbCurrentVersion = new LabelControl();
      lbCurrentVersionCaption = new LabelControl();
      lbHistoryLink = new CustomLinkLabel();
      lcRefresh = new LoadingCircle();
      btRefresh = new SimpleButton();
      lbSize = new LabelControl();
      lbVersion = new LabelControl();
      lbState = new LabelControl();
      lbProductState = new LabelControl();
      lbProductStateCaption = new LabelControl();
      lbSizeCaption = new LabelControl();
      lbProductCaption = new LabelControl();
      lbVersionCaption = new LabelControl();
      gbAuthentication = new GroupControl();
      edLogin = new TextEdit();
      lbLogin = new LabelControl();
      chkSaveAuth = new CheckEdit();
      lbPassword = new LabelControl();
      edPasssword = new TextEdit();
      gbBackup = new GroupControl();
      btBrowse = new SimpleButton();
      edFilePath = new TextEdit();
      chkSaveFile = new CheckEdit();
      lbFileName = new LabelControl();
      pButtons = new Panel();
      btHelp = new SimpleButton();
      lcUpdate = new LoadingCircle();
      lbSeparator = new LineControl();
      chkJustDownload = new CheckEdit();
      btCancel = new SimpleButton();
      btUpdate = new SimpleButton();
      pbLogo = new PictureBox();
      lbBanner = new LabelControl();
      pBanner = new PanelControl();
      this.flowLayoutPanel.SuspendLayout();
      this.gbProductInfo.SuspendLayout();
      this.gbAuthentication.SuspendLayout();
      this.gbBackup.SuspendLayout();
      this.pButtons.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
      this.pBanner.SuspendLayout();
      this.SuspendLayout();
      // 
      // flowLayoutPanel
      // 
      this.flowLayoutPanel.AutoSize = true;
      this.flowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.flowLayoutPanel.Controls.Add(gbProductInfo);
      this.flowLayoutPanel.Controls.Add(gbAuthentication);
      this.flowLayoutPanel.Controls.Add(gbBackup);
      this.flowLayoutPanel.Controls.Add(pButtons);
      this.flowLayoutPanel.Dock = DockStyle.Fill;
      this.flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.flowLayoutPanel.Location = new Point(0, 73);
      this.flowLayoutPanel.Margin = new Padding(0);
      this.flowLayoutPanel.Name = "flowLayoutPanel";
      this.flowLayoutPanel.Padding = new Padding(8, 0, 8, 8);
      this.flowLayoutPanel.Size = new Size(408, 393);
      this.flowLayoutPanel.TabIndex = 9;
      // 
      // gbProductInfo
      // 
      this.gbProductInfo.Controls.Add(lbCurrentVersion);
      this.gbProductInfo.Controls.Add(lbCurrentVersionCaption);
      this.gbProductInfo.Controls.Add(lbHistoryLink);
      this.gbProductInfo.Controls.Add(lcRefresh);
      this.gbProductInfo.Controls.Add(btRefresh);
      this.gbProductInfo.Controls.Add(lbSize);
      this.gbProductInfo.Controls.Add(lbVersion);
      this.gbProductInfo.Controls.Add(lbState);
      this.gbProductInfo.Controls.Add(lbProductState);
      this.gbProductInfo.Controls.Add(lbProductStateCaption);
      this.gbProductInfo.Controls.Add(lbSizeCaption);
      this.gbProductInfo.Controls.Add(lbProductCaption);
      this.gbProductInfo.Controls.Add(lbVersionCaption);
      this.gbProductInfo.Location = new Point(11, 3);
      this.gbProductInfo.Name = "gbProductInfo";
      this.gbProductInfo.Size = new System.Drawing.Size(386, 137);
      this.gbProductInfo.TabIndex = 19;
      this.gbProductInfo.TabStop = false;
      this.gbProductInfo.Text = "Product information";
      // 
      // lbCurrentVersion
      // 
      this.lbCurrentVersion.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbCurrentVersion.Location = new Point(100, 39);
      this.lbCurrentVersion.Name = "lbCurrentVersion";
      this.lbCurrentVersion.Size = new Size(0, 13);
      this.lbCurrentVersion.TabIndex = 11;
      // 
      // lbCurrentVersionCaption
      // 
      this.lbCurrentVersionCaption.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbCurrentVersionCaption.Location = new Point(12, 39);
      this.lbCurrentVersionCaption.Name = "lbCurrentVersionCaption";
      this.lbCurrentVersionCaption.Size = new Size(86, 13);
      this.lbCurrentVersionCaption.TabIndex = 10;
      this.lbCurrentVersionCaption.Text = "Current version:";
      // 
      // lbHistoryLink
      // 
      this.lbHistoryLink.AutoSize = true;
      this.lbHistoryLink.LinkArea = new System.Windows.Forms.LinkArea(0, 100);
      this.lbHistoryLink.Location = new Point(11, 115);
      this.lbHistoryLink.Name = "lbHistoryLink";
      this.lbHistoryLink.Size = new Size(107, 18);
      this.lbHistoryLink.TabIndex = 7;
      this.lbHistoryLink.TabStop = true;
      this.lbHistoryLink.Text = "View revision history";
      this.lbHistoryLink.UseCompatibleTextRendering = true;
      this.lbHistoryLink.LinkClicked += new LinkLabelLinkClickedEventHandler(lbHistoryLink_LinkClicked);
      // 
      // lcRefresh
      // 
      this.lcRefresh.Active = true;
      this.lcRefresh.BackColor = Color.Transparent;
      this.lcRefresh.InnerCircleRadius = 5;
      this.lcRefresh.Location = new Point(272, 91);
      this.lcRefresh.Name = "lcRefresh";
      this.lcRefresh.NumberSpoke = 13;
      this.lcRefresh.OuterCircleRadius = 10;
      this.lcRefresh.RotationSpeed = 50;
      this.lcRefresh.Size = new Size(27, 23);
      this.lcRefresh.SpokeThickness = 2;
      this.lcRefresh.Active = false;
      this.lcRefresh.TabIndex = 8;
      this.lcRefresh.Visible = false;
      // 
      // btRefresh
      // 
      this.btRefresh.Location = new Point(305, 91);
      this.btRefresh.Name = "btRefresh";
      this.btRefresh.Size = new Size(75, 23);
      this.btRefresh.TabIndex = 9;
      this.btRefresh.Text = "&Refresh";
      this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
      // 
      // lbSize
      // 
      this.lbSize.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbSize.Location = new Point(66, 96);
      this.lbSize.Name = "lbSize";
      this.lbSize.Size = new Size(50, 13);
      this.lbSize.TabIndex = 6;
      this.lbSize.Text = "{0:F} MB";
      // 
      // lbState
      // 
      this.lbState.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbState.Location = new Point(55, 20);
      this.lbState.Name = "lbProductName";
      this.lbState.Size = new Size(0, 13);
      this.lbState.TabIndex = 2;
      // 
      // lbVersion
      // 
      this.lbVersion.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbVersion.Location = new Point(100, 58);
      this.lbVersion.Name = "lbVersion";
      this.lbVersion.Size = new Size(0, 13);
      this.lbVersion.TabIndex = 4;
      // 
      // lbProductState
      // 
      this.lbProductState.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbProductState.Location = new Point(100, 77);
      this.lbProductState.Name = "lbProductState";
      this.lbProductState.Size = new Size(0, 13);
      this.lbProductState.TabIndex = 2;
      //
      // lbProductStateCaption
      //
      this.lbProductStateCaption.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbProductStateCaption.Location = new Point(12, 77);
      this.lbProductStateCaption.Name = "lbProductStateCaption";
      this.lbProductStateCaption.Size = new Size(48, 13);
      this.lbProductStateCaption.TabIndex = 5;
      this.lbProductStateCaption.Text = "Product state:";
      //
      // lbSizeCaption
      //
      this.lbSizeCaption.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbSizeCaption.Location = new Point(12, 96);
      this.lbSizeCaption.Name = "lbSizeCaption";
      this.lbSizeCaption.Size = new Size(48, 13);
      this.lbSizeCaption.TabIndex = 5;
      this.lbSizeCaption.Text = "File size:";
      // 
      // lbProductCaption
      // 
      this.lbProductCaption.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbProductCaption.Location = new Point(12, 20);
      this.lbProductCaption.Name = "lbProductCaption";
      this.lbProductCaption.Size = new Size(38, 13);
      this.lbProductCaption.TabIndex = 1;
      this.lbProductCaption.Text = "Name:";
      // 
      // lbVersionCaption
      // 
      this.lbVersionCaption.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbVersionCaption.Location = new Point(12, 58);
      this.lbVersionCaption.Name = "lbVersionCaption";
      this.lbVersionCaption.Size = new Size(70, 13);
      this.lbVersionCaption.TabIndex = 3;
      this.lbVersionCaption.Text = "New version:";
      // 
      // gbAuthentication
      // 
      this.gbAuthentication.Controls.Add(edLogin);
      this.gbAuthentication.Controls.Add(lbLogin);
      this.gbAuthentication.Controls.Add(chkSaveAuth);
      this.gbAuthentication.Controls.Add(lbPassword);
      this.gbAuthentication.Controls.Add(edPasssword);
      this.gbAuthentication.Location = new Point(11, 131);
      this.gbAuthentication.Name = "gbAuthentication";
      this.gbAuthentication.Size = new System.Drawing.Size(386, 95);
      this.gbAuthentication.TabIndex = 20;
      this.gbAuthentication.TabStop = false;
      this.gbAuthentication.Text = "Devart authentication (registered users only)";
      // 
      // edLogin
      // 
      this.edLogin.Location = new Point(88, 24);
      this.edLogin.Name = "edLogin";
      this.edLogin.Size = new Size(209, 21);
      this.edLogin.TabIndex = 2;
      // 
      // lbLogin
      // 
      this.lbLogin.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbLogin.Location = new Point(12, 27);
      this.lbLogin.Name = "lbLogin";
      this.lbLogin.Size = new Size(36, 13);
      this.lbLogin.TabIndex = 1;
      this.lbLogin.Text = "&Login:";
      // 
      // chkSaveAuth
      // 
      this.chkSaveAuth.Checked = true;
      this.chkSaveAuth.CheckState = CheckState.Checked;
      this.chkSaveAuth.Location = new Point(88, 70);
      this.chkSaveAuth.Name = "chkSaveAuth";
      this.chkSaveAuth.Properties.AutoWidth = true;
      this.chkSaveAuth.Size = new Size(102, 18);
      this.chkSaveAuth.TabIndex = 5;
      this.chkSaveAuth.Text = "Sa&ve login info";
      // 
      // lbPassword
      // 
      this.lbPassword.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbPassword.Location = new Point(12, 50);
      this.lbPassword.Name = "lbPassword";
      this.lbPassword.Size = new Size(57, 13);
      this.lbPassword.TabIndex = 3;
      this.lbPassword.Text = "&Password:";
      // 
      // edPasssword
      // 
      this.edPasssword.Location = new Point(88, 47);
      this.edPasssword.Properties.MaxLength = 255;
      this.edPasssword.Name = "edPasssword";
      this.edPasssword.Properties.PasswordChar = '*';
      this.edPasssword.Size = new Size(209, 21);
      this.edPasssword.TabIndex = 4;
      this.edPasssword.TextChanged += new System.EventHandler(this.edPassword_TextChanged);
      // 
      // gbBackup
      // 
      this.gbBackup.Controls.Add(btBrowse);
      this.gbBackup.Controls.Add(edFilePath);
      this.gbBackup.Controls.Add(chkSaveFile);
      this.gbBackup.Controls.Add(lbFileName);
      this.gbBackup.Location = new Point(11, 232);
      this.gbBackup.Name = "gbBackup";
      this.gbBackup.Size = new System.Drawing.Size(386, 89);
      this.gbBackup.TabIndex = 26;
      this.gbBackup.TabStop = false;
      // 
      // btBrowse
      // 
      this.btBrowse.Enabled = false;
      this.btBrowse.Location = new Point(305, 59);
      this.btBrowse.Name = "btBrowse";
      this.btBrowse.Size = new Size(75, 23);
      this.btBrowse.TabIndex = 9;
      this.btBrowse.Text = "&Browse...";
      this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
      // 
      // edFilePath
      // 
      this.edFilePath.Enabled = false;
      this.edFilePath.Location = new Point(11, 60);
      this.edFilePath.Name = "edFilePath";
      this.edFilePath.Size = new Size(286, 21);
      this.edFilePath.TabIndex = 8;
      // 
      // chkSaveFile
      // 
      this.chkSaveFile.Location = new Point(6, 22);
      this.chkSaveFile.Name = "chkSaveFile";
      this.chkSaveFile.Properties.AutoWidth = true;
      this.chkSaveFile.Size = new Size(171, 18);
      this.chkSaveFile.TabIndex = 6;
      this.chkSaveFile.Text = "&Save downloaded installation";
      this.chkSaveFile.CheckedChanged += new System.EventHandler(this.chkSaveFile_CheckedChanged);
      // 
      // lbFileName
      // 
      this.lbFileName.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbFileName.Enabled = false;
      this.lbFileName.Location = new Point(11, 44);
      this.lbFileName.Name = "lbFileName";
      this.lbFileName.Size = new Size(56, 13);
      this.lbFileName.TabIndex = 7;
      this.lbFileName.Text = "&File name:";
      // 
      // pButtons
      // 
      this.pButtons.Controls.Add(btHelp);
      this.pButtons.Controls.Add(lcUpdate);
      this.pButtons.Controls.Add(lbSeparator);
      this.pButtons.Controls.Add(chkJustDownload);
      this.pButtons.Controls.Add(btCancel);
      this.pButtons.Controls.Add(btUpdate);
      this.pButtons.Location = new Point(11, 309);
      this.pButtons.Name = "pButtons";
      this.pButtons.Size = new System.Drawing.Size(386, 73);
      this.pButtons.TabIndex = 27;
      // 
      // btHelp
      // 
      this.btHelp.Location = new Point(0, 50);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new Size(75, 23);
      this.btHelp.TabIndex = 30;
      this.btHelp.Text = "&Help";
      this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
      // 
      // lcUpdate
      // 
      this.lcUpdate.Active = false;
      this.lcUpdate.BackColor = Color.Transparent;
      this.lcUpdate.InnerCircleRadius = 5;
      this.lcUpdate.Location = new Point(193, 49);
      this.lcUpdate.Name = "lcUpdate";
      this.lcUpdate.NumberSpoke = 12;
      this.lcUpdate.OuterCircleRadius = 11;
      this.lcUpdate.RotationSpeed = 100;
      this.lcUpdate.Size = new Size(27, 23);
      this.lcUpdate.SpokeThickness = 2;
      this.lcUpdate.TabIndex = 28;
      this.lcUpdate.Visible = false;
      // 
      // lbSeparator
      // 
      this.lbSeparator.Location = new Point(0, 33);
      this.lbSeparator.Name = "lbSeparator";
      this.lbSeparator.Size = new Size(386, 2);
      this.lbSeparator.TabIndex = 29;
      // 
      // chkJustDownload
      // 
      this.chkJustDownload.Enabled = false;
      this.chkJustDownload.Location = new Point(4, 2);
      this.chkJustDownload.Name = "chkJustDownload";
      this.chkJustDownload.Properties.AutoWidth = true;
      this.chkJustDownload.Size = new Size(248, 18);
      this.chkJustDownload.TabIndex = 25;
      this.chkJustDownload.Text = "&Just download file (do not launch installation)";
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new Point(311, 50);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 23);
      this.btCancel.TabIndex = 27;
      this.btCancel.Text = "Cancel";
      this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
      // 
      // btUpdate
      // 
      this.btUpdate.Location = new Point(226, 50);
      this.btUpdate.Name = "btUpdate";
      this.btUpdate.Size = new Size(75, 23);
      this.btUpdate.TabIndex = 26;
      this.btUpdate.Text = "&Update";
      this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
      // 
      // pbLogo
      // 
      this.pbLogo.BackgroundImageLayout = ImageLayout.Center;
      this.pbLogo.Location = new Point(12, 12);
      this.pbLogo.Name = "pbLogo";
      this.pbLogo.Size = new Size(48, 48);
      this.pbLogo.TabIndex = 7;
      this.pbLogo.TabStop = false;
      // 
      // lbBanner
      // 
      this.lbBanner.ForeColor = CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.WindowText];
      this.lbBanner.AutoSize = true;
      this.lbBanner.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      this.lbBanner.Location = new Point(70, 25);
      this.lbBanner.Name = "lbBanner";
      this.lbBanner.Size = new Size(252, 24);
      this.lbBanner.TabIndex = 4;
      this.lbBanner.Text = "The new version is available!";
      // 
      // lbBannerSeparator
      // 
      this.lbBannerSeparator.AutoSizeMode = LabelAutoSizeMode.None;
      this.lbBannerSeparator.Dock = DockStyle.Bottom;
      this.lbBannerSeparator.Size = new Size(4, 1);
      // 
      // pBanner
      // 
      this.pBanner.BackColor = CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.Window];
      this.pBanner.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.pBanner.Controls.Add(this.lbBannerSeparator);
      this.pBanner.Controls.Add(this.lbBanner);
      this.pBanner.Controls.Add(this.pbLogo);
      this.pBanner.Dock = DockStyle.Top;
      this.pBanner.Location = new Point(0, 0);
      this.pBanner.Name = "pBanner";
      this.pBanner.Size = new Size(408, 73);
      this.pBanner.TabIndex = 8;
      // 
      // ProductUpdateForm
      // 
      this.AcceptButton = this.btUpdate;
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(408, 466);
      this.Controls.Add(this.flowLayoutPanel);
      this.Controls.Add(this.pBanner);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = "ProductUpdateForm";
      this.Text = "Product Update Manager";
      this.flowLayoutPanel.ResumeLayout(false);
      this.gbProductInfo.ResumeLayout(false);
      this.gbProductInfo.PerformLayout();
      this.gbAuthentication.ResumeLayout(false);
      this.gbAuthentication.PerformLayout();
      this.gbBackup.ResumeLayout(false);
      this.gbBackup.PerformLayout();
      this.pButtons.ResumeLayout(false);
      this.pButtons.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
      this.pBanner.ResumeLayout(false);
      this.pBanner.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Replaces the designer texts with localized resource strings. It must run after
    /// InitializeComponent, because it writes to controls created there.
    /// </summary>
    private void InitializeResource() {
      Text = ShellRes.ProductUpdateForm_this_Text;
      lbLogin.Text = ShellRes.ProductUpdateForm_lbLogin_Text;
      lbPassword.Text = ShellRes.ProductUpdateForm_lbPassword_Text;
      gbProductInfo.Text = ShellRes.ProductUpdateForm_gbProductInfo_Text;
      lbSizeCaption.Text = ShellRes.ProductUpdateForm_lbSizeCaption_Text;
      lbProductCaption.Text = ShellRes.ProductUpdateForm_lbProductCaption_Text;
      lbVersionCaption.Text = ShellRes.ProductUpdateForm_lbVersionCaption_Text;
      btUpdate.Text = ShellRes.ProductUpdateForm_btUpdate_Text;
      btCancel.Text = ShellRes.ProductUpdateForm_btCancel_Text;
      chkSaveFile.Text = ShellRes.ProductUpdateForm_chkSaveFile_Text;
      btBrowse.Text = ShellRes.ProductUpdateForm_btBrowse_Text;
      lbBanner.Text = ShellRes.ProductUpdateForm_lbBanner_Text;
      lbSize.Text = ShellRes.ProductUpdateForm_lbSize_Text;
      lbFileName.Text = ShellRes.ProductUpdateForm_lbFileName_Text;
      btRefresh.Text = ShellRes.ProductUpdateForm_btRefresh_Text;
      chkJustDownload.Text = ShellRes.ProductUpdateForm_chkJustDownload_Text;
      gbAuthentication.Text = ShellRes.ProductUpdateForm_gbAuthentication_Text;
      chkSaveAuth.Text = ShellRes.ProductUpdateForm_chkSaveAuth_Text;
      btHelp.Text = ShellRes.ProductUpdateForm_btHelp_Text;
      lbHistoryLink.Text = ShellRes.ProductUpdateForm_lbHistoryLink_Text;
      lbCurrentVersionCaption.Text = ShellRes.ProductUpdateForm_lbCurrentVersionCaption_Text;
      lbProductStateCaption.Text = ShellRes.ProductUpdateForm_lbProductStateCaption_Text;
    }

    /// <summary>
    /// Resets the Refresh toggle before looking at the outcome, so the button works again after a
    /// cancel or an error. On success it updates the size, the file name and the folder.
    /// </summary>
    void httpHandler_DownloadInfoCompleted(object sender, DownloadCompletedEventArgs<HttpFileInfo?> e) {
      btRefresh.Tag = null;
      lcRefresh.Visible = lcRefresh.Active = false;
      btRefresh.Text = ShellRes.ProductUpdateForm_btRefresh_Text;
      if (e.Cancelled)
        return;

      if (e.Error != null) {
        ServiceManager.HandleException(this, e.Error);
        HandleBackoff(e.Error);
        return;
      }

      UpdateFileSize(e.Result);
    }

    private LabelControl lbBanner;
    private SimpleButton btUpdate;
    private SimpleButton btCancel;
    private PictureBox pbLogo;
    private FlowLayoutPanel flowLayoutPanel;
    private LineControl lbBannerSeparator;
    private LineControl lbSeparator;
    private GroupControl gbProductInfo;
    private LoadingCircle lcRefresh;
    private SimpleButton btRefresh;
    private LabelControl lbSize;
    private LabelControl lbState;
    private LabelControl lbProductState;
    private LabelControl lbVersion;
    private LabelControl lbSizeCaption;
    private LabelControl lbProductCaption;
    private LabelControl lbVersionCaption;
    private GroupControl gbAuthentication;
    private TextEdit edLogin;
    private LabelControl lbLogin;
    private LabelControl lbPassword;
    private GroupControl gbBackup;
    private SimpleButton btBrowse;
    private TextEdit edFilePath;
    private CheckEdit chkSaveFile;
    private LabelControl lbFileName;
    private Panel pButtons;
    private SimpleButton btHelp;
    private LoadingCircle lcUpdate;
    private CheckEdit chkJustDownload;
    private CheckEdit chkSaveAuth;
    private TextEdit edPasssword;
    private PanelControl pBanner;
    private CustomLinkLabel lbHistoryLink;
    private LabelControl lbCurrentVersion;
    private LabelControl lbCurrentVersionCaption;
    private LabelControl lbProductStateCaption;
    #endregion
  }
}
