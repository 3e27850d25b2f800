/*
 * A control that edits a repository link: the server URL, user name, password, a save-password
 * flag, the database folder and the repository name. The constructor builds the layout and
 * replaces the captions with resource strings. It then creates a Y2YY model that holds a reference
 * back to the control, and binds each editor two-way to model properties, some of them on the
 * objects that l2Yd, V2Yg and j2Y3 return. The URL, folder and name editors are enabled only while
 * IsNotModifyingExistingLink is true. The drop-down lists are filled from the model each time they
 * open.
 */
namespace P2c4
{
    internal class RepositoryEditorSvn : Devart.Shell.Controls.ScalableControl, t2sC
    {
        /// <summary>
        /// Set once in the constructor and never replaced; the bindings, the handlers and ViewModel
        /// all read it through GetModel.
        /// </summary>
        private Y2YY model;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tlpDatabaseFolderAndName;
        private DevExpress.XtraEditors.LabelControl lbDatabaseFolder;
        private DevExpress.XtraEditors.ButtonEdit edDatabaseFolder;
        private DevExpress.XtraEditors.LabelControl lbRepositoryName;
        private DevExpress.XtraEditors.TextEdit edRepositoryName;
        private DevExpress.XtraEditors.LabelControl lbDatabaseFolderExample;
        private System.Windows.Forms.TableLayoutPanel tlpUrl;
        private DevExpress.XtraEditors.LabelControl lbServerUrl;
        private DevExpress.XtraEditors.LabelControl lbServerUrlExample;
        private DevExpress.XtraEditors.ComboBoxEdit cbServerUrl;
        private DevExpress.XtraEditors.LabelControl lbUserName;
        private DevExpress.XtraEditors.ComboBoxEdit cbUserName;
        private DevExpress.XtraEditors.LabelControl lbPassword;
        private DevExpress.XtraEditors.TextEdit edPassword;
        private System.Windows.Forms.TableLayoutPanel tlpConnectionSettings;
        private DevExpress.XtraEditors.CheckEdit chkAllowSavingPassword;
        private System.Windows.Forms.TableLayoutPanel tlpMain;

        public RepositoryEditorSvn(Devart.Shell.IIocContainer container)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it writes into the labels that method
            // creates; it overwrites the hard-coded designer captions.
            ApplyResources();
            // The model has to exist before the bindings below, since each of them calls
            // GetModel() and would bind to null otherwise. Every binding uses OnPropertyChanged,
            // so the model is updated on each edit and not only when focus leaves the editor.
            SetModel(new Y2YY(container, this));
            ((System.Windows.Forms.Control) cbServerUrl).DataBindings.Add("Text", (object) GetModel(), "ServerUri", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) cbServerUrl).DataBindings.Add("ErrorText", (object) GetModel(), "ServerUriErrorText", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) cbServerUrl).DataBindings.Add("Enabled", (object) GetModel(), "IsNotModifyingExistingLink", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) edDatabaseFolder).DataBindings.Add("Text", (object) GetModel().l2Yd(), "Folder", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) edDatabaseFolder).DataBindings.Add("ErrorText", (object) GetModel().l2Yd(), "FolderErrorText", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) edDatabaseFolder).DataBindings.Add("Enabled", (object) GetModel(), "IsNotModifyingExistingLink", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) edRepositoryName).DataBindings.Add("Text", (object) GetModel().V2Yg(), "Name", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) edRepositoryName).DataBindings.Add("ErrorText", (object) GetModel().V2Yg(), "NameErrorText", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) edRepositoryName).DataBindings.Add("Enabled", (object) GetModel(), "IsNotModifyingExistingLink", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) cbUserName).DataBindings.Add("Text", (object) GetModel().j2Y3(), "User", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) edPassword).DataBindings.Add("Text", (object) GetModel().j2Y3(), "Password", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
            ((System.Windows.Forms.Control) chkAllowSavingPassword).DataBindings.Add("Checked", (object) GetModel().j2Y3(), "SavePassword", false, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Exposes the same Y2YY instance through its F2qg type.
        /// </summary>
        public F2qg ViewModel
        {
            get
            {
                return GetModel();
            }
        }

        private Y2YY GetModel()
        {
            return model;
        }

        private void SetModel(Y2YY value)
        {
            model = value;
        }

        /// <summary>
        /// The folder editor's single button does nothing here beyond calling the model's f2Yp.
        /// </summary>
        private void edDatabaseFolder_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            GetModel().f2Yp();
        }

        /// <summary>
        /// The item list is cleared and rebuilt each time the list opens, so it shows what F2Yk
        /// returns at that moment and never piles up repeats from earlier openings; an empty
        /// sequence leaves the list empty.
        /// </summary>
        private void cbServerUrl_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((System.Collections.CollectionBase) cbServerUrl.Properties.Items).Clear();

            foreach (string serverUri in GetModel().F2Yk())
            {
                cbServerUrl.Properties.Items.Add((object) serverUri);
            }
        }

        /// <summary>
        /// Works like the server URL list, taking its items from L2Yi instead.
        /// </summary>
        private void cbUserName_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((System.Collections.CollectionBase) cbUserName.Properties.Items).Clear();

            foreach (string userName in GetModel().L2Yi())
            {
                cbUserName.Properties.Items.Add((object) userName);
            }
        }

        /// <summary>
        /// The designer container is disposed only on an explicit dispose, not during finalization;
        /// the base class disposes in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// tlpMain stacks four rows: the URL panel, the credentials panel, an empty row at 100%
        /// that takes up the spare height, and the folder and name panel, which is thereby held at
        /// the bottom. Each SuspendLayout and BeginInit call here is paired with a ResumeLayout or
        /// EndInit at the end. The save-password check box starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            tlpDatabaseFolderAndName = new System.Windows.Forms.TableLayoutPanel();
            lbDatabaseFolder = new DevExpress.XtraEditors.LabelControl();
            edDatabaseFolder = new DevExpress.XtraEditors.ButtonEdit();
            lbRepositoryName = new DevExpress.XtraEditors.LabelControl();
            edRepositoryName = new DevExpress.XtraEditors.TextEdit();
            lbDatabaseFolderExample = new DevExpress.XtraEditors.LabelControl();
            tlpUrl = new System.Windows.Forms.TableLayoutPanel();
            lbServerUrl = new DevExpress.XtraEditors.LabelControl();
            lbServerUrlExample = new DevExpress.XtraEditors.LabelControl();
            cbServerUrl = new DevExpress.XtraEditors.ComboBoxEdit();
            lbUserName = new DevExpress.XtraEditors.LabelControl();
            cbUserName = new DevExpress.XtraEditors.ComboBoxEdit();
            lbPassword = new DevExpress.XtraEditors.LabelControl();
            edPassword = new DevExpress.XtraEditors.TextEdit();
            tlpConnectionSettings = new System.Windows.Forms.TableLayoutPanel();
            chkAllowSavingPassword = new DevExpress.XtraEditors.CheckEdit();
            tlpMain = new System.Windows.Forms.TableLayoutPanel();
            tlpDatabaseFolderAndName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) edDatabaseFolder).BeginInit();
            ((System.ComponentModel.ISupportInitialize) edDatabaseFolder.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize) edRepositoryName).BeginInit();
            ((System.ComponentModel.ISupportInitialize) edRepositoryName.Properties).BeginInit();
            tlpUrl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) cbServerUrl).BeginInit();
            ((System.ComponentModel.ISupportInitialize) cbServerUrl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize) cbUserName).BeginInit();
            ((System.ComponentModel.ISupportInitialize) cbUserName.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize) edPassword).BeginInit();
            ((System.ComponentModel.ISupportInitialize) edPassword.Properties).BeginInit();
            tlpConnectionSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) chkAllowSavingPassword).BeginInit();
            ((System.ComponentModel.ISupportInitialize) chkAllowSavingPassword.Properties).BeginInit();
            tlpMain.SuspendLayout();
            SuspendLayout();
            tlpDatabaseFolderAndName.AutoSize = true;
            tlpDatabaseFolderAndName.ColumnCount = 2;
            tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
            tlpDatabaseFolderAndName.Controls.Add(lbDatabaseFolder, 0, 0);
            tlpDatabaseFolderAndName.Controls.Add(edDatabaseFolder, 0, 1);
            tlpDatabaseFolderAndName.Controls.Add(lbRepositoryName, 0, 2);
            tlpDatabaseFolderAndName.Controls.Add(edRepositoryName, 0, 3);
            tlpDatabaseFolderAndName.Controls.Add(lbDatabaseFolderExample, 1, 0);
            tlpDatabaseFolderAndName.Dock = System.Windows.Forms.DockStyle.Bottom;
            tlpDatabaseFolderAndName.Location = new System.Drawing.Point(0, 180);
            tlpDatabaseFolderAndName.Margin = new System.Windows.Forms.Padding(0);
            tlpDatabaseFolderAndName.Name = "tlpDatabaseFolderAndName";
            tlpDatabaseFolderAndName.RowCount = 4;
            tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
            tlpDatabaseFolderAndName.Size = new System.Drawing.Size(400, 90);
            tlpDatabaseFolderAndName.TabIndex = 101;
            lbDatabaseFolder.Location = new System.Drawing.Point(0, 8);
            lbDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            lbDatabaseFolder.Name = "lbDatabaseFolder";
            lbDatabaseFolder.Size = new System.Drawing.Size(81, 13);
            lbDatabaseFolder.TabIndex = 0;
            lbDatabaseFolder.Text = "Database &folder:";
            tlpDatabaseFolderAndName.SetColumnSpan(edDatabaseFolder, 2);
            edDatabaseFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            edDatabaseFolder.Location = new System.Drawing.Point(0, 25);
            edDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            edDatabaseFolder.Name = "edDatabaseFolder";
            edDatabaseFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            edDatabaseFolder.Properties.ButtonClick += edDatabaseFolder_ButtonClick;
            edDatabaseFolder.Size = new System.Drawing.Size(400, 20);
            edDatabaseFolder.TabIndex = 2;
            lbRepositoryName.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            tlpDatabaseFolderAndName.SetColumnSpan(lbRepositoryName, 2);
            lbRepositoryName.Location = new System.Drawing.Point(0, 53);
            lbRepositoryName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            lbRepositoryName.Name = "lbRepositoryName";
            lbRepositoryName.Size = new System.Drawing.Size(85, 13);
            lbRepositoryName.TabIndex = 3;
            lbRepositoryName.Text = "Repository &name:";
            tlpDatabaseFolderAndName.SetColumnSpan(edRepositoryName, 2);
            edRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
            edRepositoryName.Location = new System.Drawing.Point(0, 70);
            edRepositoryName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            edRepositoryName.Name = "edRepositoryName";
            edRepositoryName.Size = new System.Drawing.Size(400, 20);
            edRepositoryName.TabIndex = 4;
            lbDatabaseFolderExample.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            lbDatabaseFolderExample.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            lbDatabaseFolderExample.Enabled = false;
            lbDatabaseFolderExample.Location = new System.Drawing.Point(85, 8);
            lbDatabaseFolderExample.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            lbDatabaseFolderExample.Name = "lbDatabaseFolderExample";
            lbDatabaseFolderExample.Size = new System.Drawing.Size(101, 13);
            lbDatabaseFolderExample.TabIndex = 1;
            lbDatabaseFolderExample.Text = "(e.g. $/MyDatabase)";
            tlpUrl.AutoSize = true;
            tlpUrl.ColumnCount = 2;
            tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
            tlpUrl.Controls.Add(lbServerUrl, 0, 0);
            tlpUrl.Controls.Add(lbServerUrlExample, 1, 0);
            tlpUrl.Controls.Add(cbServerUrl, 0, 1);
            tlpUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            tlpUrl.Location = new System.Drawing.Point(0, 0);
            tlpUrl.Margin = new System.Windows.Forms.Padding(0);
            tlpUrl.Name = "tlpUrl";
            tlpUrl.RowCount = 2;
            tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpUrl.Size = new System.Drawing.Size(400, 37);
            tlpUrl.TabIndex = 0;
            lbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            lbServerUrl.Location = new System.Drawing.Point(0, 0);
            lbServerUrl.Margin = new System.Windows.Forms.Padding(0);
            lbServerUrl.Name = "lbServerUrl";
            lbServerUrl.Size = new System.Drawing.Size(58, 13);
            lbServerUrl.TabIndex = 0;
            lbServerUrl.Text = "Server &URL:";
            lbServerUrlExample.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            lbServerUrlExample.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            lbServerUrlExample.Enabled = false;
            lbServerUrlExample.Location = new System.Drawing.Point(62, 0);
            lbServerUrlExample.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            lbServerUrlExample.Name = "lbServerUrlExample";
            lbServerUrlExample.Size = new System.Drawing.Size(234, 13);
            lbServerUrlExample.TabIndex = 1;
            lbServerUrlExample.Text = "(e.g. https://svn.server.com/svn/MyRepository)";
            tlpUrl.SetColumnSpan(cbServerUrl, 2);
            cbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            cbServerUrl.EditValue = "";
            cbServerUrl.Location = new System.Drawing.Point(0, 17);
            cbServerUrl.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            cbServerUrl.Name = "cbServerUrl";
            cbServerUrl.Properties.AutoComplete = false;
            cbServerUrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Down) });
            cbServerUrl.Size = new System.Drawing.Size(400, 20);
            cbServerUrl.TabIndex = 2;
            cbServerUrl.QueryPopUp += cbServerUrl_QueryPopUp;
            lbUserName.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            lbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            lbUserName.Location = new System.Drawing.Point(0, 8);
            lbUserName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            lbUserName.Name = "lbUserName";
            lbUserName.Size = new System.Drawing.Size(52, 13);
            lbUserName.TabIndex = 0;
            lbUserName.Text = "Userna&me:";
            cbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            cbUserName.EditValue = "";
            cbUserName.Location = new System.Drawing.Point(0, 25);
            cbUserName.Margin = new System.Windows.Forms.Padding(0, 4, 4, 0);
            cbUserName.Name = "cbUserName";
            cbUserName.Properties.AutoComplete = false;
            cbUserName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Down) });
            cbUserName.Size = new System.Drawing.Size(196, 20);
            cbUserName.TabIndex = 1;
            cbUserName.QueryPopUp += cbUserName_QueryPopUp;
            lbPassword.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            lbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            lbPassword.Location = new System.Drawing.Point(204, 8);
            lbPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            lbPassword.Name = "lbPassword";
            lbPassword.Size = new System.Drawing.Size(50, 13);
            lbPassword.TabIndex = 2;
            lbPassword.Text = "&Password:";
            edPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            edPassword.Location = new System.Drawing.Point(204, 25);
            edPassword.Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
            edPassword.Name = "edPassword";
            edPassword.Properties.UseSystemPasswordChar = true;
            edPassword.Size = new System.Drawing.Size(196, 20);
            edPassword.TabIndex = 3;
            tlpConnectionSettings.AutoSize = true;
            tlpConnectionSettings.ColumnCount = 2;
            tlpConnectionSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50f));
            tlpConnectionSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50f));
            tlpConnectionSettings.Controls.Add(edPassword, 1, 1);
            tlpConnectionSettings.Controls.Add(cbUserName, 0, 1);
            tlpConnectionSettings.Controls.Add(lbUserName, 0, 0);
            tlpConnectionSettings.Controls.Add(lbPassword, 1, 0);
            tlpConnectionSettings.Controls.Add(chkAllowSavingPassword, 1, 2);
            tlpConnectionSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            tlpConnectionSettings.Location = new System.Drawing.Point(0, 37);
            tlpConnectionSettings.Margin = new System.Windows.Forms.Padding(0);
            tlpConnectionSettings.Name = "tlpConnectionSettings";
            tlpConnectionSettings.RowCount = 3;
            tlpConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpConnectionSettings.Size = new System.Drawing.Size(400, 72);
            tlpConnectionSettings.TabIndex = 3;
            chkAllowSavingPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            chkAllowSavingPassword.Location = new System.Drawing.Point(204, 53);
            chkAllowSavingPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            chkAllowSavingPassword.Name = "chkAllowSavingPassword";
            chkAllowSavingPassword.Properties.AutoWidth = true;
            chkAllowSavingPassword.Properties.Caption = "&Allow saving password";
            chkAllowSavingPassword.Size = new System.Drawing.Size(130, 19);
            chkAllowSavingPassword.TabIndex = 4;
            chkAllowSavingPassword.Visible = false;
            tlpMain.ColumnCount = 1;
            tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
            tlpMain.Controls.Add(tlpUrl, 0, 0);
            tlpMain.Controls.Add(tlpConnectionSettings, 0, 1);
            tlpMain.Controls.Add(tlpDatabaseFolderAndName, 0, 3);
            tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            tlpMain.Location = new System.Drawing.Point(0, 0);
            tlpMain.Margin = new System.Windows.Forms.Padding(0);
            tlpMain.Name = "tlpMain";
            tlpMain.RowCount = 4;
            tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
            tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpMain.Size = new System.Drawing.Size(400, 270);
            tlpMain.TabIndex = 102;
            Controls.Add(tlpMain);
            Name = "RepositoryEditorSvn";
            Size = new System.Drawing.Size(400, 270);
            tlpDatabaseFolderAndName.ResumeLayout(false);
            tlpDatabaseFolderAndName.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) edDatabaseFolder.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) edDatabaseFolder).EndInit();
            ((System.ComponentModel.ISupportInitialize) edRepositoryName.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) edRepositoryName).EndInit();
            tlpUrl.ResumeLayout(false);
            tlpUrl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) cbServerUrl.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) cbServerUrl).EndInit();
            ((System.ComponentModel.ISupportInitialize) cbUserName.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) cbUserName).EndInit();
            ((System.ComponentModel.ISupportInitialize) edPassword.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) edPassword).EndInit();
            tlpConnectionSettings.ResumeLayout(false);
            tlpConnectionSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) chkAllowSavingPassword.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize) chkAllowSavingPassword).EndInit();
            tlpMain.ResumeLayout(false);
            tlpMain.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// The check box caption is set through Properties.Caption, the same property
        /// InitializeComponent sets for it, while the labels take their Text.
        /// </summary>
        private void ApplyResources()
        {
            lbDatabaseFolder.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorSvn_lbDatabaseFolder_Text;
            lbRepositoryName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorSvn_lbRepositoryName_Text;
            lbDatabaseFolderExample.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorSvn_lbDatabaseFolderExample_Text;
            lbServerUrl.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorSvn_lbServerUrl_Text;
            lbServerUrlExample.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorSvn_lbServerUrlExample_Text;
            lbUserName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorSvn_lbUserName_Text;
            lbPassword.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorSvn_lbPassword_Text;
            chkAllowSavingPassword.Properties.Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorSvn_chkAllowSavingPassword_Properties_Caption;
        }
    }
}
