/*
 * Shows a dialog that offers a newer product build, takes login details for registered users, lets
 * the user choose whether to keep the installer in a folder, and downloads it. Refresh and Update
 * both go through GetFileInfo, which sends a restricted or a public request depending on
 * registration state or a typed login. Update then calls StartProductUpdate, whose HttpHandler
 * events report progress in the status bar and hide the dialog once the first progress event
 * arrives. The completion handler writes the bytes to the chosen folder or a temp path and records
 * the outcome in the UpdateOptionGroup. Options are loaded in the constructor and written back in
 * OnClosing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using Devart.Shell.Utils;
using Microsoft.Win32;
using System.Net;
using Devart.Shell.Controls;
using System.Security.Authentication;
using System.Security;
using System.Drawing;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// The product specific update dialog.
  /// </summary>
  public class StudioUpdateForm : SizeableDialog
  {
    /// <summary>
    /// Only disposed in Dispose; the designer code never assigns it, so it stays null unless
    /// something else sets it.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
    private System.Windows.Forms.GroupBox gbProductInfo;
    private Devart.Shell.Controls.LoadingCircle lcRefresh;
    private System.Windows.Forms.Button btRefresh;
    private System.Windows.Forms.Label lbSize;
    private System.Windows.Forms.Label lbVersion;
    private System.Windows.Forms.Label lbProductName;
    private System.Windows.Forms.Label lbSizeCaption;
    private System.Windows.Forms.Label lbProductCaption;
    private System.Windows.Forms.Label lbVersionCaption;
    private System.Windows.Forms.GroupBox gbAuthentication;
    private System.Windows.Forms.TextBox edLogin;
    private System.Windows.Forms.Label lbLogin;
    private System.Windows.Forms.CheckBox chkSaveAuth;
    private System.Windows.Forms.Label lbPassword;
    private System.Windows.Forms.TextBox edPasssword;
    private System.Windows.Forms.GroupBox gbBackup;
    private System.Windows.Forms.Button btBrowse;
    private System.Windows.Forms.TextBox edFilePath;
    private System.Windows.Forms.CheckBox chkSaveFile;
    private System.Windows.Forms.Label lbFileName;
    private System.Windows.Forms.Panel pButtons;
    private System.Windows.Forms.Button btHelp;
    private Devart.Shell.Controls.LoadingCircle lcUpdate;
    private System.Windows.Forms.Label lbSeparator;
    private System.Windows.Forms.CheckBox chkJustDownload;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.Button btUpdate;
    private System.Windows.Forms.PictureBox pbLogo;
    private System.Windows.Forms.Label lbBanner;
    private System.Windows.Forms.Panel pBanner;
    private System.Windows.Forms.LinkLabel lbHistoryLink;
    private System.Windows.Forms.Label lbCurrentVersion;
    private System.Windows.Forms.Label lbCurrentVersionCaption;

    /// <summary>
    /// Set to true in StartProductUpdate and back to false in the finally block of
    /// httpHandler_DownloadDataCompleted; it is static, so it is shared by every instance of the
    /// dialog.
    /// </summary>
    internal static bool IsDownloading;

    /// <summary>
    /// Handler for the installer download itself, kept so that btCancel_Click and Shell_IdeClosing
    /// can cancel it; it is set back to null when its completion is handled.
    /// </summary>
    private HttpHandler downloadHttpHandler;
    /// <summary>
    /// Name of the installer file, taken from HttpFileInfo; while it is empty, btUpdate_Click first
    /// fetches the file info.
    /// </summary>
    private string installationFileName;
    /// <summary>
    /// True while the password box still holds the value loaded from options rather than text typed
    /// in this dialog; any edit clears it through edPasssword_TextChanged.
    /// </summary>
    private bool passwordIsCached;
    private bool showLoginInfo;
    /// <summary>
    /// Counts failed authentication replies; CheckInvalidLogin closes the dialog on the third one.
    /// </summary>
    private int invalidLoginCount;
    private UpdateOptionGroup options;

    /// <summary>
    /// <para>Initializes a new instance of the <c>StudioUpdateForm</c> class.</para>
    /// </summary>
    private StudioUpdateForm(UpdateOptionGroup options)
    {
      // InitializeStrings must run after InitializeComponent, because it assigns texts to the
      // controls created there.
      InitializeComponent();
      InitializeStrings();

      this.options = options;

      // For a Russian UI the Refresh button is widened and moved left, and the spinner follows it:
      // Left 270 plus Width 108 puts the right edge at 378, and the spinner goes to 270 - 33 =
      // 237.
      if (ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase))
      {
        btRefresh.Left = 270;
        btRefresh.Width = 108;
        lcRefresh.Left = btRefresh.Left - 33;
      }

      IProductInfo shellProductInfo = ServiceManager.Shell.ProductInfo;
      pbLogo.BackgroundImage = shellProductInfo.GetImage(ProductImage.Logo);
      lbProductName.Text = shellProductInfo.GetString(ProductInfoString.Name);
      lbCurrentVersion.Text = string.Format(CultureInfo.CurrentCulture, "{0}.{1}.{2}", shellProductInfo.Version.Major, shellProductInfo.Version.Minor, shellProductInfo.Version.Build);
      
      edFilePath.Text = (string)options.GetValue("ProductUpdateFolder");
      chkSaveFile.Checked = (bool)options.GetValue("ProductSaveInstallation");
      chkJustDownload.Checked = (bool)options.GetValue("ProductJustDownload");

      // The login group is shown, and credentials are read and later saved, only for a registered
      // product.
      showLoginInfo = ((StudioShell)ServiceManager.Shell).IsRegisteredProduct();
      gbAuthentication.Visible = showLoginInfo;
      if (showLoginInfo)
      {
        chkSaveAuth.Checked = (bool)options.GetValue("ProductSaveLoginInfo");
        if (chkSaveAuth.Checked)
        {
          edLogin.Text = (string)options.GetValue("ProductUserLogin");
          // Setting the text raises TextChanged, which clears passwordIsCached, so the flag has to
          // be set after this line or the stored value would be hashed a second time on close.
          edPasssword.Text = (string)options.GetValue("ProductUserPassword");
          this.passwordIsCached = true;
        }
      }
    }

    /// <summary>
    /// <para>Initializes a new instance of the <c>StudioUpdateForm</c> class with the product update details.</para>
    /// </summary>
    /// <param name="latestVersion">The recently published product version.</param>
    /// <param name="fileInfo">The patch file information such as its size and name.</param>
    public StudioUpdateForm(string latestVersion, HttpFileInfo? fileInfo, UpdateOptionGroup options)
      : this(options)
    {
      // SetFileInfo also normalizes edFilePath, so it runs after the base constructor has loaded
      // the saved folder.
      lbVersion.Text = latestVersion;
      SetFileInfo(fileInfo);
    }    

    #region Properties

    /// <summary>
    /// Gets or sets the keyword that adds help from a Help file to this control.
    /// </summary>
    /// <value>The help keyword that adds help for a control to a Help file. The default value is the case-sensitive text CommonHelpKeywords.UpdateManager.</value>
    protected override string HelpKeyword
    {
      get
      {
        return Devart.Shell.Utils.CommonHelpKeywords.UpdateManager;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Saves the update options when the dialog is closing.
    /// </summary>
    /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
    protected override void OnClosing(CancelEventArgs e)
    {
      // The spinners are stopped before the Cancel check, so they stop even when closing is
      // vetoed.
      base.OnClosing(e);
      this.lcRefresh.Active = this.lcUpdate.Active = false;

      if (e.Cancel)
        return;

      // A non-null Tag means a Refresh request is still pending; calling the click handler again
      // cancels it.
      if (btRefresh.Tag != null)
        btRefresh_Click(btRefresh, EventArgs.Empty);

      // A folder that no longer exists is not saved, so the previously stored folder is kept.
      if (Directory.Exists(edFilePath.Text))
        options.SetValue("ProductUpdateFolder", edFilePath.Text);

      options.SetValue("ProductSaveInstallation", chkSaveFile.Checked);
      options.SetValue("ProductJustDownload", chkJustDownload.Checked);
      if (showLoginInfo)
      {
        options.SetValue("ProductSaveLoginInfo", chkSaveAuth.Checked);
        options.SetValue("ProductUserLogin", chkSaveAuth.Checked ? this.edLogin.Text : string.Empty);

        // The password is stored only when saving is checked and a login is present; a cached
        // value is written back as it is, and freshly typed text is hashed first.
        string password = string.Empty;
        if (chkSaveAuth.Checked && !string.IsNullOrEmpty(edLogin.Text))
          password = this.passwordIsCached ? edPasssword.Text : HttpHandler.HashPassword(edPasssword.Text);
        options.SetValue("ProductUserPassword", password);
      }

      UpdateOptionGroup.SaveUpdateOptions(this.options);
    }

    /// <summary>
    /// Initializes components.
    /// </summary>
    private void InitializeComponent()
    {
      this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.gbProductInfo = new System.Windows.Forms.GroupBox();
      this.lbCurrentVersion = new System.Windows.Forms.Label();
      this.lbCurrentVersionCaption = new System.Windows.Forms.Label();
      this.lbHistoryLink = new System.Windows.Forms.LinkLabel();
      this.lcRefresh = new Devart.Shell.Controls.LoadingCircle();
      this.btRefresh = new System.Windows.Forms.Button();
      this.lbSize = new System.Windows.Forms.Label();
      this.lbVersion = new System.Windows.Forms.Label();
      this.lbProductName = new System.Windows.Forms.Label();
      this.lbSizeCaption = new System.Windows.Forms.Label();
      this.lbProductCaption = new System.Windows.Forms.Label();
      this.lbVersionCaption = new System.Windows.Forms.Label();
      this.gbAuthentication = new System.Windows.Forms.GroupBox();
      this.edLogin = new System.Windows.Forms.TextBox();
      this.lbLogin = new System.Windows.Forms.Label();
      this.chkSaveAuth = new System.Windows.Forms.CheckBox();
      this.lbPassword = new System.Windows.Forms.Label();
      this.edPasssword = new System.Windows.Forms.TextBox();
      this.gbBackup = new System.Windows.Forms.GroupBox();
      this.btBrowse = new System.Windows.Forms.Button();
      this.edFilePath = new System.Windows.Forms.TextBox();
      this.chkSaveFile = new System.Windows.Forms.CheckBox();
      this.lbFileName = new System.Windows.Forms.Label();
      this.pButtons = new System.Windows.Forms.Panel();
      this.btHelp = new System.Windows.Forms.Button();
      this.lcUpdate = new Devart.Shell.Controls.LoadingCircle();
      this.lbSeparator = new System.Windows.Forms.Label();
      this.chkJustDownload = new System.Windows.Forms.CheckBox();
      this.btCancel = new System.Windows.Forms.Button();
      this.btUpdate = new System.Windows.Forms.Button();
      this.pbLogo = new System.Windows.Forms.PictureBox();
      this.lbBanner = new System.Windows.Forms.Label();
      this.pBanner = new System.Windows.Forms.Panel();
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
      this.flowLayoutPanel.Controls.Add(this.gbProductInfo);
      this.flowLayoutPanel.Controls.Add(this.gbAuthentication);
      this.flowLayoutPanel.Controls.Add(this.gbBackup);
      this.flowLayoutPanel.Controls.Add(this.pButtons);
      this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.flowLayoutPanel.Location = new System.Drawing.Point(0, 73);
      this.flowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.flowLayoutPanel.Name = "flowLayoutPanel";
      this.flowLayoutPanel.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
      this.flowLayoutPanel.Size = new System.Drawing.Size(408, 393);
      this.flowLayoutPanel.TabIndex = 9;
      // 
      // gbProductInfo
      // 
      this.gbProductInfo.Controls.Add(this.lbCurrentVersion);
      this.gbProductInfo.Controls.Add(this.lbCurrentVersionCaption);
      this.gbProductInfo.Controls.Add(this.lbHistoryLink);
      this.gbProductInfo.Controls.Add(this.lcRefresh);
      this.gbProductInfo.Controls.Add(this.btRefresh);
      this.gbProductInfo.Controls.Add(this.lbSize);
      this.gbProductInfo.Controls.Add(this.lbVersion);
      this.gbProductInfo.Controls.Add(this.lbProductName);
      this.gbProductInfo.Controls.Add(this.lbSizeCaption);
      this.gbProductInfo.Controls.Add(this.lbProductCaption);
      this.gbProductInfo.Controls.Add(this.lbVersionCaption);
      this.gbProductInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.gbProductInfo.Location = new System.Drawing.Point(11, 3);
      this.gbProductInfo.Name = "gbProductInfo";
      this.gbProductInfo.Size = new System.Drawing.Size(386, 122);
      this.gbProductInfo.TabIndex = 19;
      this.gbProductInfo.TabStop = false;
      this.gbProductInfo.Text = "Product information";
      // 
      // lbCurrentVersion
      // 
      this.lbCurrentVersion.AutoSize = true;
      this.lbCurrentVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbCurrentVersion.Location = new System.Drawing.Point(100, 39);
      this.lbCurrentVersion.Name = "lbCurrentVersion";
      this.lbCurrentVersion.Size = new System.Drawing.Size(0, 13);
      this.lbCurrentVersion.TabIndex = 11;
      // 
      // lbCurrentVersionCaption
      // 
      this.lbCurrentVersionCaption.AutoSize = true;
      this.lbCurrentVersionCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbCurrentVersionCaption.Location = new System.Drawing.Point(12, 39);
      this.lbCurrentVersionCaption.Name = "lbCurrentVersionCaption";
      this.lbCurrentVersionCaption.Size = new System.Drawing.Size(86, 13);
      this.lbCurrentVersionCaption.TabIndex = 10;
      this.lbCurrentVersionCaption.Text = "Current version:";
      // 
      // lbHistoryLink
      // 
      this.lbHistoryLink.AutoSize = true;
      this.lbHistoryLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbHistoryLink.LinkArea = new System.Windows.Forms.LinkArea(0, 100);
      this.lbHistoryLink.Location = new System.Drawing.Point(11, 96);
      this.lbHistoryLink.Name = "lbHistoryLink";
      this.lbHistoryLink.Size = new System.Drawing.Size(107, 18);
      this.lbHistoryLink.TabIndex = 7;
      this.lbHistoryLink.TabStop = true;
      this.lbHistoryLink.Text = "View revision history";
      this.lbHistoryLink.UseCompatibleTextRendering = true;
      this.lbHistoryLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbHistoryLink_LinkClicked);
      // 
      // lcRefresh
      // 
      this.lcRefresh.Active = false;
      this.lcRefresh.Color = System.Drawing.Color.DarkGray;
      this.lcRefresh.InnerCircleRadius = 5;
      this.lcRefresh.Location = new System.Drawing.Point(272, 91);
      this.lcRefresh.Name = "lcRefresh";
      this.lcRefresh.NumberSpoke = 12;
      this.lcRefresh.OuterCircleRadius = 11;
      this.lcRefresh.RotationSpeed = 100;
      this.lcRefresh.Size = new System.Drawing.Size(27, 23);
      this.lcRefresh.SpokeThickness = 2;
      this.lcRefresh.StylePreset = Devart.Shell.Controls.LoadingCircle.StylePresets.MacOSX;
      this.lcRefresh.TabIndex = 8;
      this.lcRefresh.Visible = false;
      // 
      // btRefresh
      // 
      this.btRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btRefresh.Location = new System.Drawing.Point(305, 91);
      this.btRefresh.Name = "btRefresh";
      this.btRefresh.Size = new System.Drawing.Size(75, 23);
      this.btRefresh.TabIndex = 9;
      this.btRefresh.Text = "&Refresh";
      this.btRefresh.UseVisualStyleBackColor = true;
      this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
      // 
      // lbSize
      // 
      this.lbSize.AutoSize = true;
      this.lbSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbSize.Location = new System.Drawing.Point(66, 77);
      this.lbSize.Name = "lbSize";
      this.lbSize.Size = new System.Drawing.Size(50, 13);
      this.lbSize.TabIndex = 6;
      this.lbSize.Text = "{0:F} MB";
      // 
      // lbVersion
      // 
      this.lbVersion.AutoSize = true;
      this.lbVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbVersion.Location = new System.Drawing.Point(100, 58);
      this.lbVersion.Name = "lbVersion";
      this.lbVersion.Size = new System.Drawing.Size(0, 13);
      this.lbVersion.TabIndex = 4;
      // 
      // lbProductName
      // 
      this.lbProductName.AutoSize = true;
      this.lbProductName.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbProductName.Location = new System.Drawing.Point(55, 20);
      this.lbProductName.Name = "lbProductName";
      this.lbProductName.Size = new System.Drawing.Size(0, 13);
      this.lbProductName.TabIndex = 2;
      // 
      // lbSizeCaption
      // 
      this.lbSizeCaption.AutoSize = true;
      this.lbSizeCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbSizeCaption.Location = new System.Drawing.Point(12, 77);
      this.lbSizeCaption.Name = "lbSizeCaption";
      this.lbSizeCaption.Size = new System.Drawing.Size(48, 13);
      this.lbSizeCaption.TabIndex = 5;
      this.lbSizeCaption.Text = "File size:";
      // 
      // lbProductCaption
      // 
      this.lbProductCaption.AutoSize = true;
      this.lbProductCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbProductCaption.Location = new System.Drawing.Point(12, 20);
      this.lbProductCaption.Name = "lbProductCaption";
      this.lbProductCaption.Size = new System.Drawing.Size(38, 13);
      this.lbProductCaption.TabIndex = 1;
      this.lbProductCaption.Text = "Name:";
      // 
      // lbVersionCaption
      // 
      this.lbVersionCaption.AutoSize = true;
      this.lbVersionCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbVersionCaption.Location = new System.Drawing.Point(12, 58);
      this.lbVersionCaption.Name = "lbVersionCaption";
      this.lbVersionCaption.Size = new System.Drawing.Size(70, 13);
      this.lbVersionCaption.TabIndex = 3;
      this.lbVersionCaption.Text = "New version:";
      // 
      // gbAuthentication
      // 
      this.gbAuthentication.Controls.Add(this.edLogin);
      this.gbAuthentication.Controls.Add(this.lbLogin);
      this.gbAuthentication.Controls.Add(this.chkSaveAuth);
      this.gbAuthentication.Controls.Add(this.lbPassword);
      this.gbAuthentication.Controls.Add(this.edPasssword);
      this.gbAuthentication.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.gbAuthentication.Location = new System.Drawing.Point(11, 131);
      this.gbAuthentication.Name = "gbAuthentication";
      this.gbAuthentication.Size = new System.Drawing.Size(386, 95);
      this.gbAuthentication.TabIndex = 20;
      this.gbAuthentication.TabStop = false;
      this.gbAuthentication.Text = "Devart authentication (registered users only)";
      // 
      // edLogin
      // 
      this.edLogin.Location = new System.Drawing.Point(88, 20);
      this.edLogin.Name = "edLogin";
      this.edLogin.Size = new System.Drawing.Size(209, 21);
      this.edLogin.TabIndex = 2;
      // 
      // lbLogin
      // 
      this.lbLogin.AutoSize = true;
      this.lbLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbLogin.Location = new System.Drawing.Point(12, 23);
      this.lbLogin.Name = "lbLogin";
      this.lbLogin.Size = new System.Drawing.Size(36, 13);
      this.lbLogin.TabIndex = 1;
      this.lbLogin.Text = "&Login:";
      // 
      // chkSaveAuth
      // 
      this.chkSaveAuth.AutoSize = true;
      this.chkSaveAuth.Checked = true;
      this.chkSaveAuth.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkSaveAuth.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkSaveAuth.Location = new System.Drawing.Point(88, 70);
      this.chkSaveAuth.Name = "chkSaveAuth";
      this.chkSaveAuth.Size = new System.Drawing.Size(102, 18);
      this.chkSaveAuth.TabIndex = 5;
      this.chkSaveAuth.Text = "Sa&ve login info";
      this.chkSaveAuth.UseVisualStyleBackColor = true;
      // 
      // lbPassword
      // 
      this.lbPassword.AutoSize = true;
      this.lbPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbPassword.Location = new System.Drawing.Point(12, 46);
      this.lbPassword.Name = "lbPassword";
      this.lbPassword.Size = new System.Drawing.Size(57, 13);
      this.lbPassword.TabIndex = 3;
      this.lbPassword.Text = "&Password:";
      // 
      // edPasssword
      // 
      this.edPasssword.Location = new System.Drawing.Point(88, 43);
      this.edPasssword.MaxLength = 255;
      this.edPasssword.Name = "edPasssword";
      this.edPasssword.Size = new System.Drawing.Size(209, 21);
      this.edPasssword.TabIndex = 4;
      this.edPasssword.UseSystemPasswordChar = true;
      this.edPasssword.TextChanged += new System.EventHandler(this.edPasssword_TextChanged);
      // 
      // gbBackup
      // 
      this.gbBackup.Controls.Add(this.btBrowse);
      this.gbBackup.Controls.Add(this.edFilePath);
      this.gbBackup.Controls.Add(this.chkSaveFile);
      this.gbBackup.Controls.Add(this.lbFileName);
      this.gbBackup.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.gbBackup.Location = new System.Drawing.Point(11, 232);
      this.gbBackup.Name = "gbBackup";
      this.gbBackup.Size = new System.Drawing.Size(386, 71);
      this.gbBackup.TabIndex = 26;
      this.gbBackup.TabStop = false;
      // 
      // btBrowse
      // 
      this.btBrowse.Enabled = false;
      this.btBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btBrowse.Location = new System.Drawing.Point(305, 41);
      this.btBrowse.Name = "btBrowse";
      this.btBrowse.Size = new System.Drawing.Size(75, 23);
      this.btBrowse.TabIndex = 9;
      this.btBrowse.Text = "&Browse...";
      this.btBrowse.UseVisualStyleBackColor = true;
      this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
      // 
      // edFilePath
      // 
      this.edFilePath.Enabled = false;
      this.edFilePath.Location = new System.Drawing.Point(11, 42);
      this.edFilePath.Name = "edFilePath";
      this.edFilePath.Size = new System.Drawing.Size(286, 21);
      this.edFilePath.TabIndex = 8;
      // 
      // chkSaveFile
      // 
      this.chkSaveFile.AutoSize = true;
      this.chkSaveFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkSaveFile.Location = new System.Drawing.Point(6, 0);
      this.chkSaveFile.Name = "chkSaveFile";
      this.chkSaveFile.Size = new System.Drawing.Size(171, 18);
      this.chkSaveFile.TabIndex = 6;
      this.chkSaveFile.Text = "&Save downloaded installation";
      this.chkSaveFile.UseVisualStyleBackColor = true;
      this.chkSaveFile.CheckedChanged += new System.EventHandler(this.chkBackup_CheckedChanged);
      // 
      // lbFileName
      // 
      this.lbFileName.AutoSize = true;
      this.lbFileName.Enabled = false;
      this.lbFileName.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbFileName.Location = new System.Drawing.Point(11, 26);
      this.lbFileName.Name = "lbFileName";
      this.lbFileName.Size = new System.Drawing.Size(56, 13);
      this.lbFileName.TabIndex = 7;
      this.lbFileName.Text = "&File name:";
      // 
      // pButtons
      // 
      this.pButtons.Controls.Add(this.btHelp);
      this.pButtons.Controls.Add(this.lcUpdate);
      this.pButtons.Controls.Add(this.lbSeparator);
      this.pButtons.Controls.Add(this.chkJustDownload);
      this.pButtons.Controls.Add(this.btCancel);
      this.pButtons.Controls.Add(this.btUpdate);
      this.pButtons.Location = new System.Drawing.Point(11, 309);
      this.pButtons.Name = "pButtons";
      this.pButtons.Size = new System.Drawing.Size(386, 73);
      this.pButtons.TabIndex = 27;
      // 
      // btHelp
      // 
      this.btHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btHelp.Location = new System.Drawing.Point(0, 50);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new System.Drawing.Size(75, 23);
      this.btHelp.TabIndex = 30;
      this.btHelp.Text = "&Help";
      this.btHelp.UseVisualStyleBackColor = true;
      this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
      // 
      // lcUpdate
      // 
      this.lcUpdate.Active = false;
      this.lcUpdate.Color = System.Drawing.Color.DarkGray;
      this.lcUpdate.InnerCircleRadius = 5;
      this.lcUpdate.Location = new System.Drawing.Point(193, 49);
      this.lcUpdate.Name = "lcUpdate";
      this.lcUpdate.NumberSpoke = 12;
      this.lcUpdate.OuterCircleRadius = 11;
      this.lcUpdate.RotationSpeed = 100;
      this.lcUpdate.Size = new System.Drawing.Size(27, 23);
      this.lcUpdate.SpokeThickness = 2;
      this.lcUpdate.StylePreset = Devart.Shell.Controls.LoadingCircle.StylePresets.MacOSX;
      this.lcUpdate.TabIndex = 28;
      this.lcUpdate.Visible = false;
      // 
      // lbSeparator
      // 
      this.lbSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lbSeparator.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbSeparator.Location = new System.Drawing.Point(0, 33);
      this.lbSeparator.Name = "lbSeparator";
      this.lbSeparator.Size = new System.Drawing.Size(386, 2);
      this.lbSeparator.TabIndex = 29;
      // 
      // chkJustDownload
      // 
      this.chkJustDownload.AutoSize = true;
      this.chkJustDownload.Enabled = false;
      this.chkJustDownload.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkJustDownload.Location = new System.Drawing.Point(4, 2);
      this.chkJustDownload.Name = "chkJustDownload";
      this.chkJustDownload.Size = new System.Drawing.Size(248, 18);
      this.chkJustDownload.TabIndex = 25;
      this.chkJustDownload.Text = "&Just download file (do not launch installation)";
      this.chkJustDownload.UseVisualStyleBackColor = true;
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btCancel.Location = new System.Drawing.Point(311, 50);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 27;
      this.btCancel.Text = "Cancel";
      this.btCancel.UseVisualStyleBackColor = true;
      this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
      // 
      // btUpdate
      // 
      this.btUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btUpdate.Location = new System.Drawing.Point(226, 50);
      this.btUpdate.Name = "btUpdate";
      this.btUpdate.Size = new System.Drawing.Size(75, 23);
      this.btUpdate.TabIndex = 26;
      this.btUpdate.Text = "&Update";
      this.btUpdate.UseVisualStyleBackColor = true;
      this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
      // 
      // pbLogo
      // 
      this.pbLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
      this.pbLogo.Location = new System.Drawing.Point(12, 12);
      this.pbLogo.Name = "pbLogo";
      this.pbLogo.Size = new System.Drawing.Size(48, 48);
      this.pbLogo.TabIndex = 7;
      this.pbLogo.TabStop = false;
      // 
      // lbBanner
      // 
      this.lbBanner.AutoSize = true;
      this.lbBanner.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbBanner.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbBanner.Location = new System.Drawing.Point(70, 25);
      this.lbBanner.Name = "lbBanner";
      this.lbBanner.Size = new System.Drawing.Size(252, 24);
      this.lbBanner.TabIndex = 4;
      this.lbBanner.Text = "The new version is available!";
      // 
      // pBanner
      // 
      this.pBanner.BackColor = System.Drawing.Color.White;
      this.pBanner.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.pBanner.Controls.Add(this.lbBanner);
      this.pBanner.Controls.Add(this.pbLogo);
      this.pBanner.Dock = System.Windows.Forms.DockStyle.Top;
      this.pBanner.Location = new System.Drawing.Point(0, 0);
      this.pBanner.Name = "pBanner";
      this.pBanner.Size = new System.Drawing.Size(408, 73);
      this.pBanner.TabIndex = 8;
      // 
      // StudioUpdateForm
      // 
      this.AcceptButton = this.btUpdate;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(408, 466);
      this.Controls.Add(this.flowLayoutPanel);
      this.Controls.Add(this.pBanner);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "StudioUpdateForm";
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
    /// Initializes strings.
    /// </summary>
    private void InitializeStrings()
    {
      // Replaces the designer's default texts with resource strings; the lbSize text acts as the
      // size format pattern that SetFileInfo fills in.
      this.Text = ShellRes.StudioUpdateForm_this_Text;
      this.lbLogin.Text = ShellRes.StudioUpdateForm_lbLogin_Text;
      this.lbPassword.Text = ShellRes.StudioUpdateForm_lbPassword_Text;
      this.gbProductInfo.Text = ShellRes.StudioUpdateForm_gbProductInfo_Text;
      this.lbSizeCaption.Text = ShellRes.StudioUpdateForm_lbSizeCaption_Text;
      this.lbProductCaption.Text = ShellRes.StudioUpdateForm_lbProductCaption_Text;
      this.lbVersionCaption.Text = ShellRes.StudioUpdateForm_lbVersionCaption_Text;
      this.btUpdate.Text = ShellRes.StudioUpdateForm_btUpdate_Text;
      this.btCancel.Text = ShellRes.StudioUpdateForm_btCancel_Text;
      this.chkSaveFile.Text = ShellRes.StudioUpdateForm_chkSaveFile_Text;
      this.btBrowse.Text = ShellRes.StudioUpdateForm_btBrowse_Text;
      this.lbBanner.Text = ShellRes.StudioUpdateForm_lbBanner_Text;
      this.lbSize.Text = ShellRes.StudioUpdateForm_lbSize_Text;
      this.lbFileName.Text = ShellRes.StudioUpdateForm_lbFileName_Text;
      this.btRefresh.Text = ShellRes.StudioUpdateForm_btRefresh_Text;
      this.chkJustDownload.Text = ShellRes.StudioUpdateForm_chkJustDownload_Text;
      this.gbAuthentication.Text = ShellRes.StudioUpdateForm_gbAuthentication_Text;
      this.chkSaveAuth.Text = ShellRes.StudioUpdateForm_chkSaveAuth_Text;
      this.btHelp.Text = ShellRes.StudioUpdateForm_btHelp_Text;
      this.lbHistoryLink.Text = ShellRes.StudioUpdateForm_lbHistoryLink_Text;
      this.lbCurrentVersionCaption.Text = ShellRes.StudioUpdateForm_lbCurrentVersionCaption_Text;
    }

    /// <summary>
    /// Releases resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public static string GetProductEdition(IProductInfo productInfo, string login)
    {
      // Returns null only when the product reports a known license status and no login is given;
      // in every other case the edition string from the product info is returned.
      ILaysenseInfo laysenseInfo = productInfo as ILaysenseInfo;
      if ((laysenseInfo != null) && (laysenseInfo.LaysenseStatus != LaysenseStatus.Unknown) && string.IsNullOrEmpty(login))
        return null;
      return productInfo.GetString(ProductInfoString.HaspEdition);
    }
    #endregion

    #region Event handlers

    private void CheckInvalidLogin(Exception ex)
    {
      // Only authentication or security failures wrapped as the inner exception count; after three
      // of them, for example counts 1, 2, 3, the dialog is closed with Cancel.
      if (((ex.InnerException is AuthenticationException) || (ex.InnerException is SecurityException)))
      {
        invalidLoginCount++;
        if (invalidLoginCount >= 3) {
          this.DialogResult = DialogResult.Cancel;
        }
      }
    }
    

    private void SetFileInfo(HttpFileInfo? fileInfo)
    {
      // A missing file info and a reported size of zero are treated alike and show the "not
      // available" text.
      double fileSize = ((fileInfo != null) && (fileInfo != null)) ? ((HttpFileInfo)fileInfo).Size : 0.0;
      if (fileSize == 0.0)
        lbSize.Text = (ShellSR.FileSizeNotAvailableFromSite);
      else
        lbSize.Text = string.Format(CultureInfo.CurrentCulture, ShellRes.StudioUpdateForm_lbSize_Text, fileSize);

      if ((fileInfo != null) && (fileInfo != null))
        this.installationFileName = ((HttpFileInfo)fileInfo).Name;
      
      // The user's Personal folder is the fallback whenever the entered folder is empty, fails
      // validation or does not exist.
      string defaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);      
      string folder = edFilePath.Text;
      
      if (!string.IsNullOrEmpty(folder))
      {
        string testDir = folder;
        // ValidatePath may rewrite testDir through ref; the result is used only when it is valid
        // and the directory exists.
        ValidatePathResult result = Devart.Shell.Utils.FileUtils.ValidatePath(ref testDir, defaultFolder, ValidatePathOptions.AccessToDir | 
          ValidatePathOptions.DirExists);
        if (result == ValidatePathResult.PathNotValid || !Directory.Exists(testDir))
          testDir = defaultFolder;
        folder = testDir;
      }

      if (string.IsNullOrEmpty(folder))
        folder = defaultFolder;           

      edFilePath.Text = folder;
    }

    private void GetFileInfo(HttpHandler httpHandler)
    {
      IProductInfo shellProductInfo = ServiceManager.Shell.ProductInfo;
      string productName = shellProductInfo.GetString(ProductInfoString.UpdateXmlName);

      string userCode = edLogin.Text;
      string accessCode = edPasssword.Text;

      ILaysenseInfo haspInfo = shellProductInfo as ILaysenseInfo;
      // Counts as a licensed product only when ILaysenseInfo is implemented and its status is not
      // Unknown.
      bool isHaspProduct = (haspInfo != null) && (haspInfo.LaysenseStatus != LaysenseStatus.Unknown);

      // A typed login forces the restricted request even for an unregistered product; the last
      // argument tells the handler whether the password was typed in this dialog.
      if (((StudioShell)ServiceManager.Shell).IsRegisteredProduct() || !string.IsNullOrEmpty(userCode))
      {
        // The form is passed as the first argument; btRefresh_Click later passes the same form to
        // CancelAsync.
        httpHandler.GetRestrictedFileInfoAsync(this, productName,
          shellProductInfo.BuildType, shellProductInfo.GetString(ProductInfoString.CodeName),
          GetProductEdition(shellProductInfo, userCode), isHaspProduct,
          ServiceManager.Shell.LocaleInfo, userCode, accessCode, !passwordIsCached);
      }
      else
      {
        httpHandler.GetFileInfoAsync(this, productName, 
          shellProductInfo.BuildType, shellProductInfo.GetString(ProductInfoString.CodeName),
          GetProductEdition(shellProductInfo, null), isHaspProduct, 
          ServiceManager.Shell.LocaleInfo);
      }
    }

   
    #region File download
    
    private void StartProductUpdate()
    {
      // Set before any request is sent, so it is already true while the download is being started.
      IsDownloading = true;
      
      IProductInfo shellProductInfo = ServiceManager.Shell.ProductInfo;
      string productName = shellProductInfo.GetString(ProductInfoString.UpdateXmlName);

      ILaysenseInfo haspInfo = shellProductInfo as ILaysenseInfo;
      bool isHaspProduct = (haspInfo != null) && (haspInfo.LaysenseStatus != LaysenseStatus.Unknown);

      downloadHttpHandler = new HttpHandler();
      downloadHttpHandler.DownloadProgress += httpHandler_DownloadProgress;      
      downloadHttpHandler.DownloadDataCompleted += httpHandler_DownloadDataCompleted;

      string userCode = edLogin.Text;
      string accessCode = edPasssword.Text;

      // Here registration comes from UpdateHelper.IsShellRegistered rather than
      // IsRegisteredProduct; a typed login still selects the restricted download.
      if (UpdateHelper.IsShellRegistered || !string.IsNullOrEmpty(userCode))
      {
        // The shell object is passed as the first argument and is compared with UserState in the
        // progress and completion handlers; events carrying any other state are ignored.
        downloadHttpHandler.DownloadRestrictedFileAsync(ServiceManager.Shell, productName,
          shellProductInfo.BuildType, shellProductInfo.GetString(ProductInfoString.CodeName),
          GetProductEdition(shellProductInfo, userCode), isHaspProduct,
          ServiceManager.Shell.LocaleInfo, userCode, accessCode, !passwordIsCached);
      }
      else
      {
        downloadHttpHandler.DownloadFileAsync(ServiceManager.Shell, productName,
          shellProductInfo.BuildType, shellProductInfo.GetString(ProductInfoString.CodeName),
          GetProductEdition(shellProductInfo, null), isHaspProduct,
          ServiceManager.Shell.LocaleInfo);
      }
    }

    private void chkBackup_CheckedChanged(object sender, EventArgs e)
    {
      // The folder controls and the just-download option are usable only while saving the
      // installation is checked.
      this.chkJustDownload.Enabled = 
      this.lbFileName.Enabled = 
      this.edFilePath.Enabled =
      this.btBrowse.Enabled = chkSaveFile.Checked;
    }

    private void btRefresh_Click(object sender, EventArgs e)
    {
      // Tag doubles as the "refresh in progress" marker: null means idle, and a handler means a
      // request can be cancelled by a second click.
      HttpHandler downloadInfoHttpHandler = btRefresh.Tag as HttpHandler;

      if (downloadInfoHttpHandler != null)
      {
        btRefresh.Tag = null;

        downloadInfoHttpHandler.CancelAsync(this);
      }
      else
      {
        downloadInfoHttpHandler = new HttpHandler();
        downloadInfoHttpHandler.DownloadInfoCompleted += delegate(object sender1, DownloadCompletedEventArgs<HttpFileInfo?> ex)
        {
          // Tag is cleared on every completion, whether cancelled, failed or successful, so the
          // next click starts a new request.
          btRefresh.Tag = null;

          lcRefresh.Visible = lcRefresh.Active = false;
          btRefresh.Text = ShellRes.StudioUpdateForm_btRefresh_Text;

          if (ex.Cancelled)
            return;

          if (ex.Error != null)
          {
            ServiceManager.HandleException(this, ex.Error);
            this.CheckInvalidLogin(ex.Error);
            return;
          }

          SetFileInfo(ex.Result);          
        };
        
        lcRefresh.Visible = lcRefresh.Active = true;
        // While the request is pending the button reads as Cancel, and its caption is restored in
        // the completion delegate.
        btRefresh.Text = GlossaryRes.CancelButton;
        btRefresh.Tag = downloadInfoHttpHandler;

        GetFileInfo(downloadInfoHttpHandler);
      }      
    }

    private void btBrowse_Click(object sender, EventArgs e)
    {
      AskForFolder();
    }

    private bool AskForFolder()
    {
      // Returns true only when the user confirms a folder, and then edFilePath already holds it;
      // the download retry loop relies on this.
      using (FolderBrowserDialog browserDialog = new FolderBrowserDialog())
      {
        browserDialog.SelectedPath = edFilePath.Text;
        browserDialog.Description = ShellSR.ProductUpdate_SelectLocation;
        browserDialog.ShowNewFolderButton = true;

        if (browserDialog.ShowDialog() == DialogResult.OK)
        {
          edFilePath.Text = browserDialog.SelectedPath;
          return true;
        }
      }

      return false;
    }

    private void btUpdate_Click(object sender, EventArgs e)
    {
      // The folder is checked only when the installation is to be kept; otherwise a temp path is
      // used later and the folder field is ignored.
      if (chkSaveFile.Checked && !System.IO.Directory.Exists(edFilePath.Text))
      {
        ServiceManager.Messages.ShowError(this, string.Format(CultureInfo.CurrentCulture, ErrorsRes.FolderNotExists, edFilePath.Text));
        return;
      }

      btUpdate.Enabled = false;
      lcUpdate.Visible = lcUpdate.Active = true;

      // The file name comes from the file info passed to the constructor or from a successful
      // Refresh; without it, info is fetched first and BeforeUpdate_DownloadInfoCompleted starts
      // the download.
      if (string.IsNullOrEmpty(installationFileName))
      {
        HttpHandler downloadInfoHttpHandler = new HttpHandler();
        downloadInfoHttpHandler.DownloadInfoCompleted += BeforeUpdate_DownloadInfoCompleted;
        
        GetFileInfo(downloadInfoHttpHandler);
      }
      else
      {
        StartProductUpdate();
      }      
    }

    private void BeforeUpdate_DownloadInfoCompleted(object sender, DownloadCompletedEventArgs<HttpFileInfo?> e)
    {
      // On cancel or error the Update button and spinner are restored so the user can try again.
      if (e.Cancelled || e.Error != null)
      {
        lcUpdate.Visible = lcUpdate.Active = false;
        btUpdate.Enabled = true;
        
        if (e.Cancelled)
          return;

        if (e.Error != null)
        {
          ServiceManager.HandleException(this, e.Error);
          CheckInvalidLogin(e.Error);
          return;
        }
      }

      HttpFileInfo? fileInfoNullable = e.Result;
      // A successful reply with no file info is reported as an unexpected error, and no download
      // starts.
      if (fileInfoNullable == null)
      {
        lcUpdate.Visible = lcUpdate.Active = false;
        btUpdate.Enabled = true;
        ServiceManager.Messages.ShowMessage(this, ShellSR.ProductUpdate_UnexpectedError);
        return;
      }

      this.installationFileName = ((HttpFileInfo)fileInfoNullable).Name;

      StartProductUpdate();
    }

    private void httpHandler_DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
    {
      IShell shell = ServiceManager.Shell;
      // Ignores progress events whose UserState is not the shell object passed when the download
      // was started.
      if (e.UserState != shell)
        return;

      // On the first progress event the dialog closes with OK and hides, and the download goes on
      // in the background; the IdeClosing hook lets closing the IDE ask about the active download.
      if (this.Visible)
      {
        this.DialogResult = DialogResult.OK;
        Close();
        this.Hide();
        ServiceManager.Shell.IdeClosing += Shell_IdeClosing;
      }

      ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ProductUpdate_Status, e.BytesReceived, e.ProgressPercentage));
    }

    private void httpHandler_DownloadDataCompleted(object sender, DownloadCompletedEventArgs<byte[]> e)
    {
      try
      {

      // The finally block still runs after this early return, so options are saved and
      // IsDownloading is cleared here as well.
      if (e.UserState != ServiceManager.Shell)
        return;

      lcUpdate.Visible = lcUpdate.Active = false;
      btUpdate.Enabled = true;

      ((StudioShell)ServiceManager.Shell).IdeClosing -= Shell_IdeClosing;
      
      // Handlers are detached and the field is cleared before results are checked, so later
      // IdeClosing or Cancel calls find no busy download.
      downloadHttpHandler.DownloadDataCompleted -= httpHandler_DownloadDataCompleted;
      downloadHttpHandler.DownloadProgress -= httpHandler_DownloadProgress;
      downloadHttpHandler = null;

      ServiceManager.StatusBar.Clear();

      if (e.Cancelled)
        return;
      if (e.Error != null)
      {
        ServiceManager.Messages.ShowError(ServiceManager.MainWindow, e.Error.Message);
        CheckInvalidLogin(e.Error);
        return;
      }
      if (e.Result == null)
      {
        ServiceManager.Messages.ShowError(ServiceManager.MainWindow, ShellSR.ProductUpdate_UnexpectedError);
        return;
      }

      bool saveInstallation = chkSaveFile.Checked;
      string installationFilePath = string.Empty;
      string fileName = System.IO.Path.GetFileName(installationFileName);
      bool saved = false;
      
      // The first attempt writes to the chosen folder or a temp path; on an I/O, access, security
      // or unsupported-path failure the user is asked to pick another folder, and the loop ends
      // when they decline or cancel the folder dialog. Other exceptions are not caught here.
      while (true)
      {
        try
        {
          if (string.IsNullOrEmpty(installationFilePath))
          {
            installationFilePath = saveInstallation ? System.IO.Path.Combine(edFilePath.Text, fileName) : 
              Devart.Shell.Utils.FileUtils.GetTempFilePath(fileName);
          }

          File.WriteAllBytes(installationFilePath, e.Result);
          saved = true;
          
          break;
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
        catch (System.Security.SecurityException) { }
        catch (NotSupportedException) { }

        if (!ServiceManager.Messages.AskQuestion(ServiceManager.MainWindow, ShellSR.ProductUpdate_SaveFileError) || !AskForFolder())
          break;

        installationFilePath = System.IO.Path.Combine(edFilePath.Text, fileName);
      }

      if (!saved)
        return;

      // With both options checked the file is only kept and the pending update path and version
      // are cleared; otherwise the path, version and registration state are recorded and the user
      // is asked to restart.
      if (saveInstallation && chkJustDownload.Checked)
      {
        options.SetValue("ProductUpdatePath", string.Empty);
        options.SetValue("DownloadedProductVersion", string.Empty);
        ServiceManager.Messages.ShowMessageFormatted(null, ShellSR.ProductUpdate_Completed + ShellSR.ProductUpdate_FileLocation, installationFilePath);
      }
      else
      {
        options.SetValue("ProductUpdatePath", installationFilePath);
        options.SetValue("DownloadedProductVersion", lbVersion.Text);
        options.SetValue("IsRegisteredProduct", UpdateHelper.IsShellRegistered);
        ServiceManager.Messages.ShowMessage(null, ShellSR.ProductUpdate_Completed + ShellSR.ProductUpdate_AskRestart);        
      }

      }
      finally
      {
        // Runs on every path, including the early returns, so the recorded values are saved and
        // the flag is reset even when the file was not written.
        UpdateOptionGroup.SaveUpdateOptions(options);
        IsDownloading = false;
      }
    }

    private void Shell_IdeClosing(ref bool cancel)
    {
      // Does nothing unless a download handler exists and is busy; if the user declines to cancel
      // the download, setting cancel to true keeps the IDE open.
      if ((downloadHttpHandler == null) || !downloadHttpHandler.IsBusy)
        return;

      if (ServiceManager.Messages.AskQuestion(null, ShellSR.AskDownloadCancel))
        downloadHttpHandler.CancelAsync(ServiceManager.Shell);
      else
        cancel = true;
    }

    #endregion

    private void btCancel_Click(object sender, EventArgs e)
    {
      // The button's DialogResult closes the dialog in any case; this only stops a download that
      // is still running.
      if ((downloadHttpHandler != null) && downloadHttpHandler.IsBusy)
        downloadHttpHandler.CancelAsync(ServiceManager.Shell);
    }

    private void btHelp_Click(object sender, EventArgs e)
    {
      ShowHelp();
    }

    private void edPasssword_TextChanged(object sender, EventArgs e)
    {
      // The undo buffer is cleared on each change, so Undo cannot bring back earlier password
      // text.
      edPasssword.ClearUndo();
      this.passwordIsCached = false;
    }

    private void lbHistoryLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      this.lbHistoryLink.LinkVisited = true;

      string url = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.HomePage) + "/revision_history.html";
      // Every "/ru" occurrence is removed from the whole URL, so a home page that contains that
      // segment is opened without it.
      url = url.Replace("/ru", string.Empty);
      MiscUtils.OpenLinkNewWindow(url);
    }

    #endregion
  }
}
