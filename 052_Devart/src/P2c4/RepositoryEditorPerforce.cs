/*
 * A WinForms control for editing a version-control repository link: server address, user,
 * password, workspace, mapping and repository name. The constructor builds the X2VR model, lays
 * out the controls, swaps in resource captions, then data-binds each editor to the model. Some
 * bindings target sub-objects returned by C2VF and B2VH instead of the model itself. Drop-down
 * lists are filled only when opened, from model calls, and the workspace list is pulled through
 * GetWorkspaces.
 */
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;


namespace P2c4
{

	internal class RepositoryEditorPerforce : ScalableControl, t2sC
	{
		private IContainer components = null;
		private TableLayoutPanel tlpMain;
		private TableLayoutPanel tlpDatabaseFolderAndName;
		private LabelControl lbRepositoryName;
		private TextEdit edRepositoryName;
		private TableLayoutPanel tlpUrl;
		private LabelControl lbServerUrl;
		private LabelControl lbServerUrlExample;
		private ComboBoxEdit cbServerUrl;
		private TableLayoutPanel tlpUserAndPassword;
		private LabelControl lbUserName;
		private ComboBoxEdit cbUserName;
		private LabelControl lbPassword;
		private TextEdit edPassword;
		private CheckEdit chkAllowSavingPassword;
		private TableLayoutPanel tlpWorkspace;
		private GroupControl gbWorkspace;
		private LookUpEdit cbMapping;
		private LabelControl lbSelectedMap;
		private ComboBoxWithActiveItem edWorkspace;
		private SimpleButton btNewWorkspace;

		/// <summary>
		/// Model must exist before InitializeBindings, and the controls must exist before
		/// LocalizeComponent and the edWorkspace setup, so this order cannot be changed.
		/// </summary>
		public RepositoryEditorPerforce(IIocContainer container)
		{
			Model = new X2VR(container);
			InitializeComponent();
			LocalizeComponent();
			InitializeBindings();
			this.edWorkspace.Properties.ActiveItem = ControlsSR.ComboBoxWithActiveItemRefresh;
			this.edWorkspace.ObjectsGetter = GetWorkspaces;
		}

		/// <summary>
		/// Hands out the same X2VR instance as Model, typed as F2qg.
		/// </summary>
		public F2qg ViewModel
		{
			get
			{
				return Model;
			}
		}

		private X2VR Model { get; set; }

		/// <summary>
		/// Every binding uses OnPropertyChanged, so the model is written on each change rather than
		/// on validation. The server, name and workspace editors share one Enabled source,
		/// IsNotModifyingExistingLink, so they are enabled or disabled together.
		/// </summary>
		private void InitializeBindings()
		{
			this.cbServerUrl.DataBindings.Add("Text", Model, "ServerUri", false, DataSourceUpdateMode.OnPropertyChanged);
			this.cbServerUrl.DataBindings.Add("ErrorText", Model, "ServerUriErrorText", false, DataSourceUpdateMode.OnPropertyChanged);
			this.cbServerUrl.DataBindings.Add("Enabled", Model, "IsNotModifyingExistingLink", false, DataSourceUpdateMode.OnPropertyChanged);
			this.edRepositoryName.DataBindings.Add("Text", Model.C2VF(), "Name", false, DataSourceUpdateMode.OnPropertyChanged);
			this.edRepositoryName.DataBindings.Add("ErrorText", Model.C2VF(), "NameErrorText", false, DataSourceUpdateMode.OnPropertyChanged);
			this.edRepositoryName.DataBindings.Add("Enabled", Model, "IsNotModifyingExistingLink", false, DataSourceUpdateMode.OnPropertyChanged);
			this.cbUserName.DataBindings.Add("Text", Model.B2VH(), "User", false, DataSourceUpdateMode.OnPropertyChanged);
			this.cbUserName.DataBindings.Add("ErrorText", Model.B2VH(), "UserErrorText", false, DataSourceUpdateMode.OnPropertyChanged);
			this.edPassword.DataBindings.Add("Text", Model.B2VH(), "Password", false, DataSourceUpdateMode.OnPropertyChanged);
			this.edWorkspace.DataBindings.Add("Text", Model, "Workspace", false, DataSourceUpdateMode.OnPropertyChanged);
			this.edWorkspace.DataBindings.Add("ErrorText", Model, "WorkspaceSetErrorText", false, DataSourceUpdateMode.OnPropertyChanged);
			this.edWorkspace.DataBindings.Add("Enabled", Model, "IsNotModifyingExistingLink", false, DataSourceUpdateMode.OnPropertyChanged);
			// The data source is assigned before the ItemIndex and EditValue bindings, so those
			// bindings resolve against the k2YO items.
			this.cbMapping.Properties.DataSource = Model.k2YO;
			this.cbMapping.DataBindings.Add("ItemIndex", Model, "SelectedMapping", false, DataSourceUpdateMode.OnPropertyChanged);
			this.cbMapping.DataBindings.Add("EditValue", Model, "EditValue", false, DataSourceUpdateMode.OnPropertyChanged);
			this.cbMapping.DataBindings.Add("Enabled", Model, "MappingEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
			this.lbSelectedMap.DataBindings.Add("Enabled", Model, "MappingEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
		}

		/// <summary>
		/// The force flag is ignored, so every call asks the model via G2V6.
		/// </summary>
		private ICollection GetWorkspaces(bool force)
		{
			return Model.G2V6();
		}

		/// <summary>
		/// O2V3 runs only while Q2Vd returns false, so it repeats on each opening until Q2Vd
		/// reports true.
		/// </summary>
		private void cbMapping_QueryPopUp(object sender, CancelEventArgs e)
		{
			if (!Model.Q2Vd())
			{
				Model.O2V3();
			}
		}

		private void cbServerUrl_QueryPopUp(object sender, CancelEventArgs e)
		{
			// Clearing first means each opening shows only the current W2V4 results, without
			// entries left over from earlier openings.
			cbServerUrl.Properties.Items.Clear();
			foreach (string item in Model.W2V4())
				cbServerUrl.Properties.Items.Add(item);
		}

		private void cbUserName_QueryPopUp(object sender, CancelEventArgs e)
		{
			// Same clear-and-refill pattern as the server list, sourced from W2V7.
			cbUserName.Properties.Items.Clear();
			foreach (string item in Model.W2V7())
				cbUserName.Properties.Items.Add(item);
		}

		private void btNewWorkspace_Click(object sender, EventArgs e)
		{
			// Only when E2Vg returns true is the workspace combo set back to the uninitialized
			// state the designer gives it. A false result leaves it as it is.
			if (Model.E2Vg(this))
			{
				this.edWorkspace.Initialized = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// The base class is disposed whether or not components was set.
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			tlpMain = new TableLayoutPanel();
			tlpUrl = new TableLayoutPanel();
			lbServerUrl = new LabelControl();
			lbServerUrlExample = new LabelControl();
			cbServerUrl = new ComboBoxEdit();
			tlpUserAndPassword = new TableLayoutPanel();
			lbUserName = new LabelControl();
			cbUserName = new ComboBoxEdit();
			lbPassword = new LabelControl();
			edPassword = new TextEdit();
			chkAllowSavingPassword = new CheckEdit();
			gbWorkspace = new GroupControl();
			tlpWorkspace = new TableLayoutPanel();
			edWorkspace = new ComboBoxWithActiveItem();
			btNewWorkspace = new SimpleButton();
			lbSelectedMap = new LabelControl();
			cbMapping = new LookUpEdit();
			tlpDatabaseFolderAndName = new TableLayoutPanel();
			lbRepositoryName = new LabelControl();
			edRepositoryName = new TextEdit();
			tlpMain.SuspendLayout();
			tlpUrl.SuspendLayout();
			((ISupportInitialize)cbServerUrl).BeginInit();
			((ISupportInitialize)cbServerUrl.Properties).BeginInit();
			tlpUserAndPassword.SuspendLayout();
			((ISupportInitialize)cbUserName).BeginInit();
			((ISupportInitialize)cbUserName.Properties).BeginInit();
			((ISupportInitialize)edPassword).BeginInit();
			((ISupportInitialize)edPassword.Properties).BeginInit();
			((ISupportInitialize)chkAllowSavingPassword).BeginInit();
			((ISupportInitialize)chkAllowSavingPassword.Properties).BeginInit();
			((ISupportInitialize)gbWorkspace).BeginInit();
			gbWorkspace.SuspendLayout();
			tlpWorkspace.SuspendLayout();
			((ISupportInitialize)edWorkspace).BeginInit();
			((ISupportInitialize)edWorkspace.Properties).BeginInit();
			((ISupportInitialize)cbMapping).BeginInit();
			((ISupportInitialize)cbMapping.Properties).BeginInit();
			tlpDatabaseFolderAndName.SuspendLayout();
			((ISupportInitialize)edRepositoryName).BeginInit();
			((ISupportInitialize)edRepositoryName.Properties).BeginInit();
			SuspendLayout();
			// 
			// tlpMain
			// 
			tlpMain.ColumnCount = 1;
			tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpMain.Controls.Add(tlpUrl, 0, 0);
			tlpMain.Controls.Add(tlpUserAndPassword, 0, 1);
			tlpMain.Controls.Add(gbWorkspace, 0, 2);
			tlpMain.Controls.Add(tlpDatabaseFolderAndName, 0, 4);
			tlpMain.Dock = DockStyle.Fill;
			tlpMain.Location = new System.Drawing.Point(0, 0);
			tlpMain.Margin = new Padding(0);
			tlpMain.Name = "tlpMain";
			tlpMain.RowCount = 5;
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.Size = new System.Drawing.Size(400, 270);
			tlpMain.TabIndex = 0;
			// 
			// tlpUrl
			// 
			tlpUrl.AutoSize = true;
			tlpUrl.ColumnCount = 2;
			tlpUrl.ColumnStyles.Add(new ColumnStyle());
			tlpUrl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpUrl.ColumnStyles.Add(new ColumnStyle());
			tlpUrl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpUrl.Controls.Add(lbServerUrl, 0, 0);
			tlpUrl.Controls.Add(lbServerUrlExample, 1, 0);
			tlpUrl.Controls.Add(cbServerUrl, 0, 1);
			tlpUrl.Dock = DockStyle.Fill;
			tlpUrl.Location = new System.Drawing.Point(0, 0);
			tlpUrl.Margin = new Padding(0);
			tlpUrl.Name = "tlpUrl";
			tlpUrl.RowCount = 2;
			tlpUrl.RowStyles.Add(new RowStyle());
			tlpUrl.RowStyles.Add(new RowStyle());
			tlpUrl.RowStyles.Add(new RowStyle());
			tlpUrl.RowStyles.Add(new RowStyle());
			tlpUrl.Size = new System.Drawing.Size(400, 37);
			tlpUrl.TabIndex = 0;
			// 
			// lbServerUrl
			// 
			lbServerUrl.Dock = DockStyle.Fill;
			lbServerUrl.Location = new System.Drawing.Point(0, 0);
			lbServerUrl.Margin = new Padding(0);
			lbServerUrl.Name = "lbServerUrl";
			lbServerUrl.Size = new System.Drawing.Size(43, 13);
			lbServerUrl.TabIndex = 0;
			lbServerUrl.Text = "P4POR&T:";
			// 
			// lbServerUrlExample
			// 
			lbServerUrlExample.Dock = DockStyle.Fill;
			lbServerUrlExample.Enabled = false;
			lbServerUrlExample.Location = new System.Drawing.Point(47, 0);
			lbServerUrlExample.Margin = new Padding(4, 0, 0, 0);
			lbServerUrlExample.Name = "lbServerUrlExample";
			lbServerUrlExample.Size = new System.Drawing.Size(100, 13);
			lbServerUrlExample.TabIndex = 1;
			lbServerUrlExample.Text = "(e.g. perforce:1666)";
			// 
			// cbServerUrl
			// 
			tlpUrl.SetColumnSpan(cbServerUrl, 2);
			cbServerUrl.Dock = DockStyle.Fill;
			cbServerUrl.Location = new System.Drawing.Point(0, 17);
			cbServerUrl.Margin = new Padding(0, 4, 0, 0);
			cbServerUrl.Name = "cbServerUrl";
			cbServerUrl.Properties.AutoComplete = false;
			cbServerUrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			cbServerUrl.Size = new System.Drawing.Size(400, 20);
			cbServerUrl.TabIndex = 2;
			cbServerUrl.QueryPopUp += cbServerUrl_QueryPopUp;
			// 
			// tlpUserAndPassword
			// 
			tlpUserAndPassword.AutoSize = true;
			tlpUserAndPassword.ColumnCount = 2;
			tlpUserAndPassword.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tlpUserAndPassword.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tlpUserAndPassword.Controls.Add(lbUserName, 0, 0);
			tlpUserAndPassword.Controls.Add(cbUserName, 0, 1);
			tlpUserAndPassword.Controls.Add(lbPassword, 1, 0);
			tlpUserAndPassword.Controls.Add(edPassword, 1, 1);
			tlpUserAndPassword.Controls.Add(chkAllowSavingPassword, 1, 2);
			tlpUserAndPassword.Dock = DockStyle.Fill;
			tlpUserAndPassword.Location = new System.Drawing.Point(0, 37);
			tlpUserAndPassword.Margin = new Padding(0);
			tlpUserAndPassword.Name = "tlpUserAndPassword";
			tlpUserAndPassword.RowCount = 3;
			tlpUserAndPassword.RowStyles.Add(new RowStyle());
			tlpUserAndPassword.RowStyles.Add(new RowStyle());
			tlpUserAndPassword.RowStyles.Add(new RowStyle());
			tlpUserAndPassword.Size = new System.Drawing.Size(400, 72);
			tlpUserAndPassword.TabIndex = 2;
			// 
			// lbUserName
			// 
			lbUserName.Dock = DockStyle.Fill;
			lbUserName.Location = new System.Drawing.Point(0, 8);
			lbUserName.Margin = new Padding(0, 8, 0, 0);
			lbUserName.Name = "lbUserName";
			lbUserName.Size = new System.Drawing.Size(52, 13);
			lbUserName.TabIndex = 0;
			lbUserName.Text = "Userna&me:";
			// 
			// cbUserName
			// 
			cbUserName.Dock = DockStyle.Fill;
			cbUserName.Location = new System.Drawing.Point(0, 25);
			cbUserName.Margin = new Padding(0, 4, 4, 0);
			cbUserName.Name = "cbUserName";
			cbUserName.Properties.AutoComplete = false;
			cbUserName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			cbUserName.Size = new System.Drawing.Size(196, 20);
			cbUserName.TabIndex = 1;
			cbUserName.QueryPopUp += cbUserName_QueryPopUp;
			// 
			// lbPassword
			// 
			lbPassword.Dock = DockStyle.Fill;
			lbPassword.Location = new System.Drawing.Point(204, 8);
			lbPassword.Margin = new Padding(4, 8, 0, 0);
			lbPassword.Name = "lbPassword";
			lbPassword.Size = new System.Drawing.Size(50, 13);
			lbPassword.TabIndex = 2;
			lbPassword.Text = "&Password:";
			// 
			// edPassword
			// 
			edPassword.Dock = DockStyle.Fill;
			edPassword.Location = new System.Drawing.Point(204, 25);
			edPassword.Margin = new Padding(4, 4, 0, 0);
			edPassword.Name = "edPassword";
			edPassword.Properties.UseSystemPasswordChar = true;
			edPassword.Size = new System.Drawing.Size(196, 20);
			edPassword.TabIndex = 3;
			// 
			// chkAllowSavingPassword
			// 
			chkAllowSavingPassword.Dock = DockStyle.Fill;
			chkAllowSavingPassword.Location = new System.Drawing.Point(204, 53);
			chkAllowSavingPassword.Margin = new Padding(4, 8, 0, 0);
			chkAllowSavingPassword.Name = "chkAllowSavingPassword";
			chkAllowSavingPassword.Properties.Caption = "&Allow saving password";
			chkAllowSavingPassword.Size = new System.Drawing.Size(196, 19);
			chkAllowSavingPassword.TabIndex = 1;
			chkAllowSavingPassword.Visible = false;
			// 
			// gbWorkspace
			// 
			gbWorkspace.AutoSize = true;
			gbWorkspace.Controls.Add(tlpWorkspace);
			gbWorkspace.Dock = DockStyle.Fill;
			gbWorkspace.Location = new System.Drawing.Point(0, 117);
			gbWorkspace.Margin = new Padding(0, 8, 0, 0);
			gbWorkspace.Name = "gbWorkspace";
			gbWorkspace.Size = new System.Drawing.Size(400, 90);
			gbWorkspace.TabIndex = 5;
			gbWorkspace.AppearanceCaption.TextOptions.HotkeyPrefix = DevExpress.Utils.HKeyPrefix.Show;
			gbWorkspace.AppearanceCaption.Options.UseTextOptions = true;
			gbWorkspace.Text = "&Workspace";
			// 
			// tlpWorkspace
			// 
			tlpWorkspace.AutoSize = true;
			tlpWorkspace.ColumnCount = 3;
			tlpWorkspace.ColumnStyles.Add(new ColumnStyle());
			tlpWorkspace.ColumnStyles.Add(new ColumnStyle());
			tlpWorkspace.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpWorkspace.Controls.Add(edWorkspace, 0, 0);
			tlpWorkspace.Controls.Add(btNewWorkspace, 0, 1);
			tlpWorkspace.Controls.Add(lbSelectedMap, 1, 1);
			tlpWorkspace.Controls.Add(cbMapping, 2, 1);
			tlpWorkspace.Dock = DockStyle.Fill;
			tlpWorkspace.Location = new System.Drawing.Point(2, 21);
			tlpWorkspace.Margin = new Padding(0);
			tlpWorkspace.Name = "tlpWorkspace";
			tlpWorkspace.RowCount = 2;
			tlpWorkspace.RowStyles.Add(new RowStyle());
			tlpWorkspace.RowStyles.Add(new RowStyle());
			tlpWorkspace.Size = new System.Drawing.Size(396, 67);
			tlpWorkspace.TabIndex = 0;
			// 
			// edWorkspace
			// 
			edWorkspace.CanBeEmpty = false;
			edWorkspace.ClearOnActiveItem = true;
			tlpWorkspace.SetColumnSpan(edWorkspace, 3);
			edWorkspace.Dock = DockStyle.Fill;
			edWorkspace.Initialized = false;
			edWorkspace.Location = new System.Drawing.Point(8, 8);
			edWorkspace.Margin = new Padding(8, 8, 8, 0);
			edWorkspace.Name = "edWorkspace";
			edWorkspace.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			edWorkspace.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			edWorkspace.Size = new System.Drawing.Size(380, 20);
			edWorkspace.TabIndex = 0;
			// 
			// btNewWorkspace
			// 
			btNewWorkspace.Dock = DockStyle.Fill;
			btNewWorkspace.Location = new System.Drawing.Point(8, 36);
			btNewWorkspace.Margin = new Padding(8, 8, 0, 8);
			btNewWorkspace.Name = "btNewWorkspace";
			btNewWorkspace.Size = new System.Drawing.Size(74, 23);
			btNewWorkspace.TabIndex = 1;
			btNewWorkspace.Text = "N&ew...";
			btNewWorkspace.Click += btNewWorkspace_Click;
			// 
			// lbSelectedMap
			// 
			lbSelectedMap.AutoSizeMode = LabelAutoSizeMode.Vertical;
			lbSelectedMap.Dock = DockStyle.Fill;
			lbSelectedMap.Location = new System.Drawing.Point(90, 36);
			lbSelectedMap.Margin = new Padding(8, 8, 0, 8);
			lbSelectedMap.Name = "lbSelectedMap";
			lbSelectedMap.Size = new System.Drawing.Size(44, 23);
			lbSelectedMap.TabIndex = 2;
			lbSelectedMap.Text = "Mappin&g:";
			// 
			// cbMapping
			// 
			cbMapping.Dock = DockStyle.Fill;
			cbMapping.Location = new System.Drawing.Point(138, 39);
			cbMapping.Margin = new Padding(4, 8, 8, 8);
			cbMapping.Name = "cbMapping";
			cbMapping.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			cbMapping.Size = new System.Drawing.Size(250, 20);
			cbMapping.TabIndex = 3;
			cbMapping.QueryPopUp += cbMapping_QueryPopUp;
			// 
			// tlpDatabaseFolderAndName
			// 
			tlpDatabaseFolderAndName.AutoSize = true;
			tlpDatabaseFolderAndName.ColumnCount = 1;
			tlpDatabaseFolderAndName.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpDatabaseFolderAndName.Controls.Add(lbRepositoryName, 0, 0);
			tlpDatabaseFolderAndName.Controls.Add(edRepositoryName, 0, 1);
			tlpDatabaseFolderAndName.Dock = DockStyle.Fill;
			tlpDatabaseFolderAndName.Location = new System.Drawing.Point(0, 225);
			tlpDatabaseFolderAndName.Margin = new Padding(0);
			tlpDatabaseFolderAndName.Name = "tlpDatabaseFolderAndName";
			tlpDatabaseFolderAndName.RowCount = 2;
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle());
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle());
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle(SizeType.Absolute,
				20F));
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle(SizeType.Absolute,
				20F));
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle(SizeType.Absolute,
				20F));
			tlpDatabaseFolderAndName.Size = new System.Drawing.Size(400, 45);
			tlpDatabaseFolderAndName.TabIndex = 7;
			// 
			// lbRepositoryName
			// 
			lbRepositoryName.Dock = DockStyle.Fill;
			lbRepositoryName.Location = new System.Drawing.Point(0, 8);
			lbRepositoryName.Margin = new Padding(0, 8, 0, 0);
			lbRepositoryName.Name = "lbRepositoryName";
			lbRepositoryName.Size = new System.Drawing.Size(85, 13);
			lbRepositoryName.TabIndex = 3;
			lbRepositoryName.Text = "Repository &name:";
			// 
			// edRepositoryName
			// 
			edRepositoryName.Dock = DockStyle.Fill;
			edRepositoryName.Location = new System.Drawing.Point(0, 25);
			edRepositoryName.Margin = new Padding(0, 4, 0, 0);
			edRepositoryName.Name = "edRepositoryName";
			edRepositoryName.Size = new System.Drawing.Size(400, 20);
			edRepositoryName.TabIndex = 4;
			// 
			// RepositoryEditorPerforce
			// 
			Controls.Add(tlpMain);
			Name = "RepositoryEditorPerforce";
			Size = new System.Drawing.Size(400, 270);
			tlpMain.ResumeLayout(false);
			tlpMain.PerformLayout();
			tlpUrl.ResumeLayout(false);
			tlpUrl.PerformLayout();
			((ISupportInitialize)cbServerUrl.Properties).EndInit();
			((ISupportInitialize)cbServerUrl).EndInit();
			tlpUserAndPassword.ResumeLayout(false);
			tlpUserAndPassword.PerformLayout();
			((ISupportInitialize)cbUserName.Properties).EndInit();
			((ISupportInitialize)cbUserName).EndInit();
			((ISupportInitialize)edPassword.Properties).EndInit();
			((ISupportInitialize)edPassword).EndInit();
			((ISupportInitialize)chkAllowSavingPassword.Properties).EndInit();
			((ISupportInitialize)chkAllowSavingPassword).EndInit();
			((ISupportInitialize)gbWorkspace).EndInit();
			gbWorkspace.ResumeLayout(false);
			gbWorkspace.PerformLayout();
			tlpWorkspace.ResumeLayout(false);
			((ISupportInitialize)edWorkspace.Properties).EndInit();
			((ISupportInitialize)edWorkspace).EndInit();
			((ISupportInitialize)cbMapping.Properties).EndInit();
			((ISupportInitialize)cbMapping).EndInit();
			tlpDatabaseFolderAndName.ResumeLayout(false);
			tlpDatabaseFolderAndName.PerformLayout();
			((ISupportInitialize)edRepositoryName.Properties).EndInit();
			((ISupportInitialize)edRepositoryName).EndInit();
			ResumeLayout(false);

		}

		/// <summary>
		/// Runs after InitializeComponent, so these resource strings replace the designer captions,
		/// including the caption of the hidden checkbox.
		/// </summary>
		private void LocalizeComponent()
		{
			this.gbWorkspace.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_gbWorkspace_Text;
			this.btNewWorkspace.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_btNewWorkspace_Text;
			this.lbServerUrl.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbServerUrl_Text;
			this.lbServerUrlExample.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbServerUrlExample_Text;
			this.lbRepositoryName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbRepositoryName_Text;
			this.lbUserName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbUserName_Text;
			this.lbPassword.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbPassword_Text;
			this.lbSelectedMap.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbSelectedMap_Text;
			this.chkAllowSavingPassword.Properties.Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_chkAllowSavingPassword_Properties_Caption;
		}
	}
}
