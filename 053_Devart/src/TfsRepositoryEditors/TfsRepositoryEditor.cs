/*
 * Provides the editor panel for a TFS repository link, built from DevExpress layout items. The
 * constructor creates a presenter from the IoC container, builds the designed layout, replaces its
 * captions with resource strings, and binds every input to the presenter or to one of its
 * authentication, folder and repository models. Values, error texts, visibility and enabled state
 * all update as soon as a property changes. The three combo lists are refilled from the presenter
 * each time they open. When a bound control's visibility flips, ControlVisibleChanged shows or
 * hides the matching layout item and its filler space so the layout closes up.
 */
namespace TfsRepositoryEditors
{
  using System.ComponentModel;
  using System;
  using System.Windows.Forms;
  using DevExpress.XtraEditors;
  using DevExpress.XtraEditors.Controls;
  using DevExpress.XtraLayout.Utils;
  using Devart.SytaTor;
  using Devart.Shell;
  using Devart.Shell.Common;
  using Devart.Shell.Controls;
  using EditorContracts;
  using Presentation;
  using RepositoryEditorPresentation;

  /// <summary>
  /// Serves as the repository editor; ViewModel hands the presenter out as the
  /// ICommandLineViewModel, so the presenter type must implement that interface.
  /// </summary>
  internal class TfsRepositoryEditor : ScalableControl, IRepositoryEditor
  {
    /// <summary>
    /// Set once in the constructor before anything else; every binding and event handler reaches
    /// the models through it.
    /// </summary>
    private RepositoryEditorPresenter presenter;
    private System.ComponentModel.IContainer components;

    public ICommandLineViewModel ViewModel
    {
      get { return GetPresenter(); }
    }
    private RepositoryEditorPresenter GetPresenter()
    {
      return presenter;
    }
    private void SetPresenter(RepositoryEditorPresenter value)
    {
      presenter = value;
    }

    /// <summary>
    /// The order matters: InitializeComponent creates the controls, InitializeLocalization then
    /// overwrites the designer's captions, and BindControls comes last because it dereferences both
    /// the control fields and the presenter.
    /// </summary>
    public TfsRepositoryEditor(Devart.Shell.IIocContainer container)
    {
      SetPresenter(new RepositoryEditorPresenter(container));
      InitializeComponent();
      InitializeLocalization();
      BindControls();
    }

    /// <summary>
    /// Edited values go to the presenter's sub-models, while Visible and Enabled follow presenter
    /// flags. IsTfsInstalled hides the main inputs, IsNotModifyingExistingLink locks the fields
    /// that identify the link, and the user, password, token and cache-button flags let the
    /// authentication type choose which credential inputs appear.
    /// </summary>
    private void BindControls()
    {
      BindingHelper.Bind(lbTfsNotInstalled, "Visible", GetPresenter(), "IsTfsNotInstalled", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(cbServerUrl, "Text", GetPresenter(), "ServerUri", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(cbServerUrl, "ErrorText", GetPresenter(), "ServerUriErrorText", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(cbServerUrl, "Visible", GetPresenter(), "IsTfsInstalled", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(cbServerUrl, "Enabled", GetPresenter(), "IsNotModifyingExistingLink", DataSourceUpdateMode.OnPropertyChanged);

      // EditValue is bound rather than Text; the designer turns off typing in this combo, so the
      // value only comes from the popup list.
      BindingHelper.Bind(cbAuthType, "EditValue", GetPresenter().GetAuthenticationModel(), "AuthenticationTypeString", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(cbAuthType, "ErrorText", GetPresenter(), "AuthenticationTypeErrorText", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(cbAuthType, "Visible", GetPresenter(), "IsTfsInstalled", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(cbAuthType, "Enabled", GetPresenter(), "IsNotModifyingExistingLink", DataSourceUpdateMode.OnPropertyChanged);

      BindingHelper.Bind(edDatabaseFolder, "Text", GetPresenter().GetFolderModel(), "Folder", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edDatabaseFolder, "ErrorText", GetPresenter().GetFolderModel(), "FolderErrorText", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edDatabaseFolder, "Visible", GetPresenter(), "IsTfsInstalled", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edDatabaseFolder, "Enabled", GetPresenter(), "IsNotModifyingExistingLink", DataSourceUpdateMode.OnPropertyChanged);

      BindingHelper.Bind(edRepositoryName, "Text", GetPresenter().GetRepositoryModel(), "Name", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edRepositoryName, "ErrorText", GetPresenter().GetRepositoryModel(), "NameErrorText", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edRepositoryName, "Visible", GetPresenter(), "IsTfsInstalled", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edRepositoryName, "Enabled", GetPresenter(), "IsNotModifyingExistingLink", DataSourceUpdateMode.OnPropertyChanged);

      // The user name and password stay editable when an existing link is being modified, because
      // no Enabled binding is set for them.
      BindingHelper.Bind(cbUserName, "Text", GetPresenter().GetAuthenticationModel(), "User", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(cbUserName, "Visible", GetPresenter(), "UserVisible", DataSourceUpdateMode.OnPropertyChanged);

      BindingHelper.Bind(edPassword, "Text", GetPresenter().GetAuthenticationModel(), "Password", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edPassword, "Visible", GetPresenter(), "PasswordVisible", DataSourceUpdateMode.OnPropertyChanged);

      BindingHelper.Bind(chkAllowSavingPassword, "Checked", GetPresenter().GetAuthenticationModel(), "SavePassword", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(chkAllowSavingPassword, "Visible", GetPresenter(), "SavePasswordVisible", DataSourceUpdateMode.OnPropertyChanged);

      BindingHelper.Bind(edWinUser, "Text", GetPresenter().GetAuthenticationModel(), "WindowsUser", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edWinUser, "Visible", GetPresenter(), "WindowsUserVisible", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edWinUser, "Enabled", GetPresenter(), "IsNotModifyingExistingLink", DataSourceUpdateMode.OnPropertyChanged);

      BindingHelper.Bind(edToken, "EditValue", GetPresenter().GetAuthenticationModel(), "Token", DataSourceUpdateMode.OnPropertyChanged);
      BindingHelper.Bind(edToken, "Visible", GetPresenter(), "TokenVisible", DataSourceUpdateMode.OnPropertyChanged);

      BindingHelper.Bind(btClearWebCache, "Visible", GetPresenter(), "ClearWebCacheVisible", DataSourceUpdateMode.OnPropertyChanged);
    }

    /// <summary>
    /// The list is cleared before it is refilled, so repeated openings don't pile up duplicates; an
    /// empty recent list leaves an empty dropdown.
    /// </summary>
    private void cbServerUrl_QueryPopUp(object sender, CancelEventArgs e)
    {
      cbServerUrl.Properties.Items.Clear();
      foreach (var item in GetPresenter().GetRecentServerUris())
      {
        cbServerUrl.Properties.Items.Add(item);
      }
    }

    /// <summary>
    /// Rebuilt on every opening for the same reason as the server list.
    /// </summary>
    private void cbUserName_QueryPopUp(object sender, CancelEventArgs e)
    {
      cbUserName.Properties.Items.Clear();
      foreach (var item in GetPresenter().GetRecentUserNames())
      {
        cbUserName.Properties.Items.Add(item);
      }
    }

    /// <summary>
    /// The presenter does the browsing; any change it makes to the folder model's Folder reaches
    /// the editor through the Text binding.
    /// </summary>
    private void edDatabaseFolder_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      GetPresenter().BrowseDatabaseFolder();
    }

    /// <summary>
    /// Attached to VisibleChanged of each bound control. It mirrors the control's visibility onto
    /// its layout item, so a hidden control also gives up its space. For example, hiding edWinUser
    /// sets both lciWinUser and its paired filler to Never, which removes the 46-pixel row at y
    /// 155.
    /// </summary>
    private void ControlVisibleChanged(object sender, EventArgs e)
    {
      Control control = (Control)sender;

      LayoutVisibility visibility = control.Visible ? LayoutVisibility.Always : LayoutVisibility.Never;
      // GetItemByControl finds the LayoutControlItem that hosts the control; every control wired
      // to this handler sits inside lcMain.
      lcMain.GetItemByControl(control).Visibility = visibility;
      if (control == edWinUser)
      {
        emptySpaceItemWinUser.Visibility = visibility;
      }
      else if (control == btClearWebCache)
      {
        emptySpaceItemClearWebCache.Visibility = visibility;
      }
      else if (control == lbTfsNotInstalled || GetPresenter().IsTfsInstalled == false)
      {
        emptySpaceItem.Visibility = GetPresenter().IsTfsInstalled ? LayoutVisibility.Always : LayoutVisibility.Never;
      }
    }

    /// <summary>
    /// The confirmation is shown only after ClearWebCache returns, so if that call throws, the user
    /// sees no message.
    /// </summary>
    private void btClearWebCache_Click(object sender, EventArgs e)
    {
      GetPresenter().ClearWebCache();
      ServiceManager.Messages.ShowInformation(this, VersionControlSR.TfsWebAuthCacheClearedMessage);
    }

    /// <summary>
    /// The authentication types are read again on every opening rather than cached.
    /// </summary>
    private void cbAuthType_QueryPopUp(object sender, CancelEventArgs e)
    {
      cbAuthType.Properties.Items.Clear();
      foreach (var item in GetPresenter().GetAuthenticationModel().GetAuthenticationTypes())
      {
        cbAuthType.Properties.Items.Add(item);
      }
    }

    /// <summary>
    /// Disposes the designer container when there is one, then lets the base class dispose the
    /// control tree.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.lcMain = new DevExpress.XtraLayout.LayoutControl();
      this.edWinUser = new DevExpress.XtraEditors.TextEdit();
      this.btClearWebCache = new DevExpress.XtraEditors.SimpleButton();
      this.edToken = new DevExpress.XtraEditors.TextEdit();
      this.chkAllowSavingPassword = new DevExpress.XtraEditors.CheckEdit();
      this.edPassword = new DevExpress.XtraEditors.TextEdit();
      this.cbUserName = new DevExpress.XtraEditors.ComboBoxEdit();
      this.edRepositoryName = new DevExpress.XtraEditors.TextEdit();
      this.edDatabaseFolder = new DevExpress.XtraEditors.ButtonEdit();
      this.cbAuthType = new DevExpress.XtraEditors.ComboBoxEdit();
      this.cbServerUrl = new DevExpress.XtraEditors.ComboBoxEdit();
      this.lbTfsNotInstalled = new DevExpress.XtraEditors.LabelControl();
      this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lcgTfsInstalled = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lciRepositoryName = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciServerUrl = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciAuthType = new DevExpress.XtraLayout.LayoutControlItem();
      this.lcgAuthTypeBase = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lciPassword = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciUserName = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciAllowSavingPassword = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciToken = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciClearWebCache = new DevExpress.XtraLayout.LayoutControlItem();
      this.emptySpaceItem = new DevExpress.XtraLayout.EmptySpaceItem();
      this.lciDatabaseFolder = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciWinUser = new DevExpress.XtraLayout.LayoutControlItem();
      this.emptySpaceItemWinUser = new DevExpress.XtraLayout.EmptySpaceItem();
      this.emptySpaceItemClearWebCache = new DevExpress.XtraLayout.EmptySpaceItem();
      this.lciTfsNotInstalled = new DevExpress.XtraLayout.LayoutControlItem();
      ((System.ComponentModel.ISupportInitialize)(this.lcMain)).BeginInit();
      this.lcMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edWinUser)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edWinUser.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edToken)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edToken.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPassword)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAuthType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAuthType.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lcgTfsInstalled)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciRepositoryName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciServerUrl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciAuthType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lcgAuthTypeBase)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciPassword)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciUserName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciAllowSavingPassword)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciToken)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciClearWebCache)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciDatabaseFolder)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciWinUser)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemWinUser)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemClearWebCache)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciTfsNotInstalled)).BeginInit();
      this.SuspendLayout();
      // 
      // lcMain
      // 
      this.lcMain.AllowCustomizationMenu = false;
      this.lcMain.Controls.Add(this.edWinUser);
      this.lcMain.Controls.Add(this.btClearWebCache);
      this.lcMain.Controls.Add(this.edToken);
      this.lcMain.Controls.Add(this.chkAllowSavingPassword);
      this.lcMain.Controls.Add(this.edPassword);
      this.lcMain.Controls.Add(this.cbUserName);
      this.lcMain.Controls.Add(this.edRepositoryName);
      this.lcMain.Controls.Add(this.edDatabaseFolder);
      this.lcMain.Controls.Add(this.cbAuthType);
      this.lcMain.Controls.Add(this.cbServerUrl);
      this.lcMain.Controls.Add(this.lbTfsNotInstalled);
      this.lcMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lcMain.Location = new System.Drawing.Point(0, 0);
      this.lcMain.Margin = new System.Windows.Forms.Padding(0);
      this.lcMain.Name = "lcMain";
      this.lcMain.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(613, 151, 923, 787);
      this.lcMain.OptionsView.EnableIndentsInGroupsWithoutBorders = true;
      this.lcMain.OptionsView.UseParentAutoScaleFactor = true;
      this.lcMain.Root = this.Root;
      this.lcMain.Size = new System.Drawing.Size(503, 493);
      this.lcMain.TabIndex = 0;
      // 
      // edWinUser
      // 
      this.edWinUser.Enabled = false;
      this.edWinUser.Location = new System.Drawing.Point(0, 181);
      this.edWinUser.Margin = new System.Windows.Forms.Padding(0);
      this.edWinUser.Name = "edWinUser";
      this.edWinUser.Size = new System.Drawing.Size(251, 20);
      this.edWinUser.StyleController = this.lcMain;
      this.edWinUser.TabIndex = 9;
      this.edWinUser.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // btClearWebCache
      // 
      this.btClearWebCache.Location = new System.Drawing.Point(0, 254);
      this.btClearWebCache.Margin = new System.Windows.Forms.Padding(0);
      this.btClearWebCache.Name = "btClearWebCache";
      this.btClearWebCache.Size = new System.Drawing.Size(251, 22);
      this.btClearWebCache.StyleController = this.lcMain;
      this.btClearWebCache.TabIndex = 8;
      this.btClearWebCache.Text = "Clear &web authentication cache";
      this.btClearWebCache.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      this.btClearWebCache.Click += new System.EventHandler(this.btClearWebCache_Click);
      // 
      // edToken
      // 
      this.edToken.Location = new System.Drawing.Point(0, 226);
      this.edToken.Name = "edToken";
      this.edToken.Properties.UseSystemPasswordChar = true;
      this.edToken.Size = new System.Drawing.Size(503, 20);
      this.edToken.StyleController = this.lcMain;
      this.edToken.TabIndex = 7;
      this.edToken.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // chkAllowSavingPassword
      // 
      this.chkAllowSavingPassword.Location = new System.Drawing.Point(255, 136);
      this.chkAllowSavingPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
      this.chkAllowSavingPassword.Name = "chkAllowSavingPassword";
      this.chkAllowSavingPassword.Properties.Caption = "&Allow saving password";
      this.chkAllowSavingPassword.Size = new System.Drawing.Size(248, 19);
      this.chkAllowSavingPassword.StyleController = this.lcMain;
      this.chkAllowSavingPassword.TabIndex = 6;
      this.chkAllowSavingPassword.Visible = false;
      this.chkAllowSavingPassword.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // edPassword
      // 
      this.edPassword.Location = new System.Drawing.Point(255, 108);
      this.edPassword.Margin = new System.Windows.Forms.Padding(0);
      this.edPassword.Name = "edPassword";
      this.edPassword.Properties.UseSystemPasswordChar = true;
      this.edPassword.Size = new System.Drawing.Size(248, 20);
      this.edPassword.StyleController = this.lcMain;
      this.edPassword.TabIndex = 4;
      this.edPassword.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // cbUserName
      // 
      this.cbUserName.Location = new System.Drawing.Point(0, 108);
      this.cbUserName.Margin = new System.Windows.Forms.Padding(0);
      this.cbUserName.Name = "cbUserName";
      this.cbUserName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbUserName.Size = new System.Drawing.Size(247, 20);
      this.cbUserName.StyleController = this.lcMain;
      this.cbUserName.TabIndex = 2;
      this.cbUserName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbUserName_QueryPopUp);
      this.cbUserName.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // edRepositoryName
      // 
      this.edRepositoryName.Location = new System.Drawing.Point(0, 444);
      this.edRepositoryName.Margin = new System.Windows.Forms.Padding(0);
      this.edRepositoryName.Name = "edRepositoryName";
      this.edRepositoryName.Size = new System.Drawing.Size(503, 20);
      this.edRepositoryName.StyleController = this.lcMain;
      this.edRepositoryName.TabIndex = 5;
      this.edRepositoryName.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // edDatabaseFolder
      // 
      this.edDatabaseFolder.Location = new System.Drawing.Point(0, 399);
      this.edDatabaseFolder.Margin = new System.Windows.Forms.Padding(0);
      this.edDatabaseFolder.Name = "edDatabaseFolder";
      this.edDatabaseFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
      this.edDatabaseFolder.Size = new System.Drawing.Size(503, 20);
      this.edDatabaseFolder.StyleController = this.lcMain;
      this.edDatabaseFolder.TabIndex = 2;
      this.edDatabaseFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edDatabaseFolder_ButtonClick);
      this.edDatabaseFolder.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // cbAuthType
      // 
      this.cbAuthType.Location = new System.Drawing.Point(0, 62);
      this.cbAuthType.Margin = new System.Windows.Forms.Padding(0);
      this.cbAuthType.Name = "cbAuthType";
      this.cbAuthType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbAuthType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.cbAuthType.Size = new System.Drawing.Size(503, 20);
      this.cbAuthType.StyleController = this.lcMain;
      this.cbAuthType.TabIndex = 4;
      this.cbAuthType.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbAuthType_QueryPopUp);
      this.cbAuthType.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // cbServerUrl
      // 
      this.cbServerUrl.EditValue = "";
      this.cbServerUrl.Location = new System.Drawing.Point(0, 17);
      this.cbServerUrl.Margin = new System.Windows.Forms.Padding(0);
      this.cbServerUrl.Name = "cbServerUrl";
      this.cbServerUrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbServerUrl.Size = new System.Drawing.Size(503, 20);
      this.cbServerUrl.StyleController = this.lcMain;
      this.cbServerUrl.TabIndex = 2;
      this.cbServerUrl.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbServerUrl_QueryPopUp);
      this.cbServerUrl.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // lbTfsNotInstalled
      // 
      this.lbTfsNotInstalled.Location = new System.Drawing.Point(112, 472);
      this.lbTfsNotInstalled.Name = "lbTfsNotInstalled";
      this.lbTfsNotInstalled.Size = new System.Drawing.Size(279, 13);
      this.lbTfsNotInstalled.StyleController = this.lcMain;
      this.lbTfsNotInstalled.TabIndex = 10;
      this.lbTfsNotInstalled.Text = "To connect to TFS you must have Team Explorer installed.";
      this.lbTfsNotInstalled.VisibleChanged += new System.EventHandler(this.ControlVisibleChanged);
      // 
      // Root
      // 
      this.Root.CustomizationFormText = "Root";
      this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      this.Root.GroupBordersVisible = false;
      this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcgTfsInstalled});
      this.Root.Location = new System.Drawing.Point(0, 0);
      this.Root.Name = "Root";
      this.Root.OptionsItemText.TextToControlDistance = 4;
      this.Root.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.Root.Size = new System.Drawing.Size(503, 493);
      this.Root.Text = "Root";
      // 
      // lcgTfsInstalled
      // 
      this.lcgTfsInstalled.CustomizationFormText = "lcgTfsInstalled";
      this.lcgTfsInstalled.GroupBordersVisible = false;
      this.lcgTfsInstalled.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciRepositoryName,
            this.lciServerUrl,
            this.lciAuthType,
            this.lcgAuthTypeBase,
            this.lciToken,
            this.lciClearWebCache,
            this.emptySpaceItem,
            this.lciDatabaseFolder,
            this.lciWinUser,
            this.emptySpaceItemWinUser,
            this.emptySpaceItemClearWebCache,
            this.lciTfsNotInstalled});
      this.lcgTfsInstalled.Location = new System.Drawing.Point(0, 0);
      this.lcgTfsInstalled.Name = "lcgTfsInstalled";
      this.lcgTfsInstalled.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.lcgTfsInstalled.Size = new System.Drawing.Size(503, 493);
      this.lcgTfsInstalled.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.lcgTfsInstalled.Text = "lcgTfsInstalled";
      this.lcgTfsInstalled.TextVisible = false;
      // 
      // lciRepositoryName
      // 
      this.lciRepositoryName.Control = this.edRepositoryName;
      this.lciRepositoryName.CustomizationFormText = "&Repository name:";
      this.lciRepositoryName.Location = new System.Drawing.Point(0, 419);
      this.lciRepositoryName.Name = "lciRepositoryName";
      this.lciRepositoryName.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 8, 0);
      this.lciRepositoryName.Size = new System.Drawing.Size(503, 45);
      this.lciRepositoryName.Text = "&Repository name:";
      this.lciRepositoryName.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciRepositoryName.TextSize = new System.Drawing.Size(287, 13);
      // 
      // lciServerUrl
      // 
      this.lciServerUrl.Control = this.cbServerUrl;
      this.lciServerUrl.CustomizationFormText = "Server &URL: (e.g. http://tfs.server.com:8080/MyCollection)";
      this.lciServerUrl.Location = new System.Drawing.Point(0, 0);
      this.lciServerUrl.Name = "lciServerUrl";
      this.lciServerUrl.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.lciServerUrl.Size = new System.Drawing.Size(503, 37);
      this.lciServerUrl.Text = "Server &URL: (e.g. http://tfs.server.com:8080/MyCollection)";
      this.lciServerUrl.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciServerUrl.TextSize = new System.Drawing.Size(287, 13);
      this.lciServerUrl.TextToControlDistance = 4;
      // 
      // lciAuthType
      // 
      this.lciAuthType.Control = this.cbAuthType;
      this.lciAuthType.CustomizationFormText = "&Authentication type:";
      this.lciAuthType.Location = new System.Drawing.Point(0, 37);
      this.lciAuthType.Name = "lciAuthType";
      this.lciAuthType.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 8, 0);
      this.lciAuthType.Size = new System.Drawing.Size(503, 45);
      this.lciAuthType.Text = "&Authentication type:";
      this.lciAuthType.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciAuthType.TextSize = new System.Drawing.Size(287, 13);
      this.lciAuthType.TextToControlDistance = 4;
      // 
      // lcgAuthTypeBase
      // 
      this.lcgAuthTypeBase.CustomizationFormText = "lcgAuthTypeBase";
      this.lcgAuthTypeBase.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      this.lcgAuthTypeBase.GroupBordersVisible = false;
      this.lcgAuthTypeBase.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciPassword,
            this.lciUserName,
            this.lciAllowSavingPassword});
      this.lcgAuthTypeBase.Location = new System.Drawing.Point(0, 82);
      this.lcgAuthTypeBase.Name = "lcgAuthTypeBase";
      this.lcgAuthTypeBase.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.lcgAuthTypeBase.Size = new System.Drawing.Size(503, 73);
      this.lcgAuthTypeBase.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.lcgAuthTypeBase.Text = "lcgAuthTypeBase";
      this.lcgAuthTypeBase.TextVisible = false;
      // 
      // lciPassword
      // 
      this.lciPassword.Control = this.edPassword;
      this.lciPassword.CustomizationFormText = "&Password:";
      this.lciPassword.Location = new System.Drawing.Point(251, 0);
      this.lciPassword.Name = "lciPassword";
      this.lciPassword.Padding = new DevExpress.XtraLayout.Utils.Padding(4, 0, 8, 0);
      this.lciPassword.Size = new System.Drawing.Size(252, 46);
      this.lciPassword.Text = "&Password:";
      this.lciPassword.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
      this.lciPassword.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciPassword.TextSize = new System.Drawing.Size(50, 13);
      this.lciPassword.TextToControlDistance = 5;
      // 
      // lciUserName
      // 
      this.lciUserName.Control = this.cbUserName;
      this.lciUserName.CustomizationFormText = "User&name:";
      this.lciUserName.Location = new System.Drawing.Point(0, 0);
      this.lciUserName.Name = "lciUserName";
      this.lciUserName.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 4, 8, 0);
      this.lciUserName.Size = new System.Drawing.Size(251, 73);
      this.lciUserName.Text = "User&name:";
      this.lciUserName.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
      this.lciUserName.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciUserName.TextSize = new System.Drawing.Size(52, 13);
      this.lciUserName.TextToControlDistance = 5;
      // 
      // lciAllowSavingPassword
      // 
      this.lciAllowSavingPassword.Control = this.chkAllowSavingPassword;
      this.lciAllowSavingPassword.CustomizationFormText = "lciAllowSavingPassword";
      this.lciAllowSavingPassword.Location = new System.Drawing.Point(251, 46);
      this.lciAllowSavingPassword.Name = "lciAllowSavingPassword";
      this.lciAllowSavingPassword.Padding = new DevExpress.XtraLayout.Utils.Padding(4, 0, 8, 0);
      this.lciAllowSavingPassword.Size = new System.Drawing.Size(252, 27);
      this.lciAllowSavingPassword.Text = "lciAllowSavingPassword";
      this.lciAllowSavingPassword.TextSize = new System.Drawing.Size(0, 0);
      this.lciAllowSavingPassword.TextToControlDistance = 0;
      this.lciAllowSavingPassword.TextVisible = false;
      this.lciAllowSavingPassword.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
      // 
      // lciToken
      // 
      this.lciToken.Control = this.edToken;
      this.lciToken.CustomizationFormText = "&Token:";
      this.lciToken.Location = new System.Drawing.Point(0, 201);
      this.lciToken.Name = "lciToken";
      this.lciToken.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 8, 0);
      this.lciToken.Size = new System.Drawing.Size(503, 45);
      this.lciToken.Text = "&Token:";
      this.lciToken.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciToken.TextSize = new System.Drawing.Size(287, 13);
      // 
      // lciClearWebCache
      // 
      this.lciClearWebCache.Control = this.btClearWebCache;
      this.lciClearWebCache.CustomizationFormText = "lciClearWebCache";
      this.lciClearWebCache.Location = new System.Drawing.Point(0, 246);
      this.lciClearWebCache.Name = "lciClearWebCache";
      this.lciClearWebCache.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 8, 0);
      this.lciClearWebCache.Size = new System.Drawing.Size(251, 30);
      this.lciClearWebCache.Text = "lciClearWebCache";
      this.lciClearWebCache.TextSize = new System.Drawing.Size(0, 0);
      this.lciClearWebCache.TextToControlDistance = 0;
      this.lciClearWebCache.TextVisible = false;
      // 
      // emptySpaceItem
      // 
      this.emptySpaceItem.AllowHotTrack = false;
      this.emptySpaceItem.CustomizationFormText = "emptySpaceItem";
      this.emptySpaceItem.Location = new System.Drawing.Point(0, 276);
      this.emptySpaceItem.Name = "emptySpaceItem";
      this.emptySpaceItem.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.emptySpaceItem.Size = new System.Drawing.Size(503, 98);
      this.emptySpaceItem.Text = "emptySpaceItem";
      this.emptySpaceItem.TextSize = new System.Drawing.Size(0, 0);
      // 
      // lciDatabaseFolder
      // 
      this.lciDatabaseFolder.Control = this.edDatabaseFolder;
      this.lciDatabaseFolder.CustomizationFormText = "&Database folder: (e.g. $/MyProject/MyDatabase)";
      this.lciDatabaseFolder.Location = new System.Drawing.Point(0, 374);
      this.lciDatabaseFolder.Name = "lciDatabaseFolder";
      this.lciDatabaseFolder.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 8, 0);
      this.lciDatabaseFolder.Size = new System.Drawing.Size(503, 45);
      this.lciDatabaseFolder.Text = "&Database folder: (e.g. $/MyProject/MyDatabase)";
      this.lciDatabaseFolder.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciDatabaseFolder.TextSize = new System.Drawing.Size(287, 13);
      // 
      // lciWinUser
      // 
      this.lciWinUser.Control = this.edWinUser;
      this.lciWinUser.CustomizationFormText = "&Windows Login:";
      this.lciWinUser.Location = new System.Drawing.Point(0, 155);
      this.lciWinUser.Name = "lciWinUser";
      this.lciWinUser.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 8, 0);
      this.lciWinUser.Size = new System.Drawing.Size(251, 46);
      this.lciWinUser.Text = "&Windows Login:";
      this.lciWinUser.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
      this.lciWinUser.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciWinUser.TextSize = new System.Drawing.Size(75, 13);
      this.lciWinUser.TextToControlDistance = 5;
      // 
      // emptySpaceItemWinUser
      // 
      this.emptySpaceItemWinUser.AllowHotTrack = false;
      this.emptySpaceItemWinUser.CustomizationFormText = "emptySpaceItemWinUser";
      this.emptySpaceItemWinUser.Location = new System.Drawing.Point(251, 155);
      this.emptySpaceItemWinUser.Name = "emptySpaceItemWinUser";
      this.emptySpaceItemWinUser.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.emptySpaceItemWinUser.Size = new System.Drawing.Size(252, 46);
      this.emptySpaceItemWinUser.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 30, 0);
      this.emptySpaceItemWinUser.Text = "emptySpaceItemWinUser";
      this.emptySpaceItemWinUser.TextSize = new System.Drawing.Size(0, 0);
      // 
      // emptySpaceItemClearWebCache
      // 
      this.emptySpaceItemClearWebCache.AllowHotTrack = false;
      this.emptySpaceItemClearWebCache.CustomizationFormText = "emptySpaceItemClearWebCache";
      this.emptySpaceItemClearWebCache.Location = new System.Drawing.Point(251, 246);
      this.emptySpaceItemClearWebCache.Name = "emptySpaceItemClearWebCache";
      this.emptySpaceItemClearWebCache.Size = new System.Drawing.Size(252, 30);
      this.emptySpaceItemClearWebCache.Text = "emptySpaceItemClearWebCache";
      this.emptySpaceItemClearWebCache.TextSize = new System.Drawing.Size(0, 0);
      // 
      // lciTfsNotInstalled
      // 
      this.lciTfsNotInstalled.Control = this.lbTfsNotInstalled;
      this.lciTfsNotInstalled.ControlAlignment = System.Drawing.ContentAlignment.MiddleCenter;
      this.lciTfsNotInstalled.CustomizationFormText = "lciTfsNotInstalled";
      this.lciTfsNotInstalled.Location = new System.Drawing.Point(0, 464);
      this.lciTfsNotInstalled.Name = "lciTfsNotInstalled";
      this.lciTfsNotInstalled.Padding = new DevExpress.XtraLayout.Utils.Padding(8, 8, 8, 8);
      this.lciTfsNotInstalled.Size = new System.Drawing.Size(503, 29);
      this.lciTfsNotInstalled.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.SupportHorzAlignment;
      this.lciTfsNotInstalled.Text = "lciTfsNotInstalled";
      this.lciTfsNotInstalled.TextSize = new System.Drawing.Size(0, 0);
      this.lciTfsNotInstalled.TextToControlDistance = 0;
      this.lciTfsNotInstalled.TextVisible = false;
      this.lciTfsNotInstalled.TrimClientAreaToControl = false;
      // 
      // RepositoryEditorTfs
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lcMain);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "RepositoryEditorTfs";
      this.Size = new System.Drawing.Size(503, 493);
      ((System.ComponentModel.ISupportInitialize)(this.lcMain)).EndInit();
      this.lcMain.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.edWinUser.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edWinUser)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edToken.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edToken)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPassword)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAuthType.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAuthType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lcgTfsInstalled)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciRepositoryName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciServerUrl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciAuthType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lcgAuthTypeBase)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciPassword)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciUserName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciAllowSavingPassword)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciToken)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciClearWebCache)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciDatabaseFolder)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciWinUser)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemWinUser)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemClearWebCache)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lciTfsNotInstalled)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Must run after InitializeComponent, because the layout items it sets are created there and
    /// the designer assigns its own literal captions, which these resource strings replace.
    /// </summary>
    private void InitializeLocalization()
    {
      Root.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lcgRoot_Text;
      lciServerUrl.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciServerUrl_Text;
      lciAuthType.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciAuthType_Text;
      lciDatabaseFolder.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciDatabaseFolder_Text;
      lciRepositoryName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciRepositoryName_Text;
      lcgAuthTypeBase.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lcgAuthTypeBase_Text;
      lciUserName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciUserName_Text;
      lciPassword.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciPassword_Text;
      emptySpaceItem.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_emptySpaceItem_Text;
      lciAllowSavingPassword.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciAllowSavingPassword_Text;
      chkAllowSavingPassword.Properties.Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_chkAllowSavingPassword_Properties_Caption;
      lciToken.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciToken_Text;
      btClearWebCache.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_btClearWebCache_Text;
      lciClearWebCache.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciClearWebCache_Text;
      lciTfsNotInstalled.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciTfsNotInstalled_Text;
      lcgTfsInstalled.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lcgTfsInstalled_Text;
      lciWinUser.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lciWinUser_Text;
      emptySpaceItemWinUser.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_emptySpaceItemWinUser_Text;
      lbTfsNotInstalled.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_lbTfsNotInstalled_Text;
      emptySpaceItemClearWebCache.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorTfs_emptySpaceItemClearWebCache_Text;

    }

    /// <summary>
    /// These layout fields are created in InitializeComponent. The lci items wrap the editors, and
    /// ControlVisibleChanged finds them through lcMain.
    /// </summary>
    private DevExpress.XtraLayout.LayoutControl lcMain;
    private DevExpress.XtraLayout.LayoutControlGroup Root;
    private DevExpress.XtraEditors.ComboBoxEdit cbServerUrl;
    private DevExpress.XtraLayout.LayoutControlItem lciServerUrl;
    private DevExpress.XtraEditors.ComboBoxEdit cbAuthType;
    private DevExpress.XtraLayout.LayoutControlItem lciAuthType;
    private DevExpress.XtraEditors.TextEdit edPassword;
    private DevExpress.XtraLayout.LayoutControlItem lciPassword;
    private DevExpress.XtraEditors.TextEdit edRepositoryName;
    private DevExpress.XtraLayout.LayoutControlItem lciRepositoryName;
    private DevExpress.XtraEditors.ButtonEdit edDatabaseFolder;
    private DevExpress.XtraLayout.LayoutControlItem lciDatabaseFolder;
    private DevExpress.XtraEditors.ComboBoxEdit cbUserName;
    private DevExpress.XtraLayout.LayoutControlItem lciUserName;
    private DevExpress.XtraEditors.CheckEdit chkAllowSavingPassword;
    private DevExpress.XtraLayout.LayoutControlItem lciAllowSavingPassword;
    private DevExpress.XtraEditors.TextEdit edToken;
    private DevExpress.XtraLayout.LayoutControlItem lciToken;
    private DevExpress.XtraEditors.SimpleButton btClearWebCache;
    private DevExpress.XtraLayout.LayoutControlItem lciClearWebCache;
    /// <summary>
    /// This filler sits between the cache button and the database folder, and it is visible only
    /// while TFS is installed.
    /// </summary>
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem;
    private DevExpress.XtraEditors.LabelControl lbTfsNotInstalled;
    private DevExpress.XtraLayout.LayoutControlGroup lcgTfsInstalled;
    private DevExpress.XtraLayout.LayoutControlItem lciTfsNotInstalled;
    private DevExpress.XtraLayout.LayoutControlGroup lcgAuthTypeBase;
    private DevExpress.XtraEditors.TextEdit edWinUser;
    private DevExpress.XtraLayout.LayoutControlItem lciWinUser;
    /// <summary>
    /// Takes up the right half of the Windows login row, and it is hidden and shown together with
    /// edWinUser.
    /// </summary>
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItemWinUser;
    /// <summary>
    /// Takes up the right half of the clear-cache row, and it is hidden and shown together with
    /// btClearWebCache.
    /// </summary>
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItemClearWebCache;

  }
}
