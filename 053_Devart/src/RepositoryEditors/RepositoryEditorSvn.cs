/*
 * Builds the DevExpress control for editing SVN repository settings: server URL, username,
 * password, a save-password flag, the database folder and the repository name. The constructor
 * creates the controls, replaces their captions with resource strings, then creates an
 * SvnRepositoryViewModel and binds each editor's value, and for most of them its error text, to
 * that model or to one of its sub-models. The two combo boxes refill their lists from the model
 * each time they are about to open. The folder editor's button asks the model to browse. Callers
 * reach the model through the ViewModel property.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using ConnectionTesting;
using AuthenticationViewModel = P2c4.AuthenticationViewModel;
using Devart.SytaTor.VersionControl.ViewModels;
using DatabaseFolderViewModel = Devart.SytaTor.VersionControl.ViewModels.RepositoryDatabaseFolderViewModel;
using Nw43kaEU4kxEth0OvB;
using VersionControl.Svn;

namespace RepositoryEditors
{
    /// <summary>
    /// Holds the SVN connection view model and shows it to the user, so hosting code can read the
    /// settings through IViewModelHolder.
    /// </summary>
    internal class RepositoryEditorSvn : ScalableControl, IViewModelHolder
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RepositoryEditorSvn(IIocContainer container)
        {
            // Order matters: the controls must exist before localization sets their captions and
            // before the Bind calls below refer to them.
            this.InitializeComponent();
            this.InitializeLocalization();
            // The model gets this control as an argument. It must be assigned before the bindings,
            // which read Model and its sub-models.
            this.Model = new SvnRepositoryViewModel(container, this);
            // Each control property is paired with one model property. Text carries the value, and
            // ErrorText shows the validation message for the same field.
            BindingHelper.Bind<ComboBoxEdit, SvnRepositoryViewModel, string>(cbServerUrl, (Expression<Func<ComboBoxEdit, string>>)(c => c.Text), this.Model, (Expression<Func<SvnRepositoryViewModel, string>>)(m => m.ServerUri));
            BindingHelper.Bind<ComboBoxEdit, SvnRepositoryViewModel, string>(cbServerUrl, (Expression<Func<ComboBoxEdit, string>>)(c => c.ErrorText), this.Model, (Expression<Func<SvnRepositoryViewModel, string>>)(m => m.ServerUriErrorText));
            BindingHelper.Bind<ButtonEdit, DatabaseFolderViewModel, string>(edDatabaseFolder, (Expression<Func<ButtonEdit, string>>)(c => c.Text), this.Model.DatabaseFolderViewModel, (Expression<Func<DatabaseFolderViewModel, string>>)(m => m.Folder));
            BindingHelper.Bind<ButtonEdit, DatabaseFolderViewModel, string>(edDatabaseFolder, (Expression<Func<ButtonEdit, string>>)(c => c.ErrorText), this.Model.DatabaseFolderViewModel, (Expression<Func<DatabaseFolderViewModel, string>>)(m => m.FolderErrorText));
            BindingHelper.Bind<TextEdit, RepositoryNameViewModel, string>(edRepositoryName, (Expression<Func<TextEdit, string>>)(c => c.Text), this.Model.NameViewModel, (Expression<Func<RepositoryNameViewModel, string>>)(m => m.Name));
            BindingHelper.Bind<TextEdit, RepositoryNameViewModel, string>(edRepositoryName, (Expression<Func<TextEdit, string>>)(c => c.ErrorText), this.Model.NameViewModel, (Expression<Func<RepositoryNameViewModel, string>>)(m => m.NameErrorText));
            // GetAuthentication is called again for each of these three bindings. Each binding
            // targets the object it returns at construction time.
            BindingHelper.Bind<ComboBoxEdit, AuthenticationViewModel, string>(cbUserName, (Expression<Func<ComboBoxEdit, string>>)(c => c.Text), this.Model.GetAuthentication(), (Expression<Func<AuthenticationViewModel, string>>)(m => m.User));
            BindingHelper.Bind<TextEdit, AuthenticationViewModel, string>(edPassword, (Expression<Func<TextEdit, string>>)(c => c.Text), this.Model.GetAuthentication(), (Expression<Func<AuthenticationViewModel, string>>)(m => m.Password));
            // The check box is created hidden in InitializeComponent, so by default the user
            // cannot change SavePassword from this control.
            BindingHelper.Bind<CheckEdit, AuthenticationViewModel, bool>(chkAllowSavingPassword, (Expression<Func<CheckEdit, bool>>)(c => c.Checked), this.Model.GetAuthentication(), (Expression<Func<AuthenticationViewModel, bool>>)(m => m.SavePassword));
        }

        /// <summary>
        /// Returns the same model as Model, typed as ConnectionViewModelBase for code that only
        /// knows the base type.
        /// </summary>
        public ConnectionViewModelBase ViewModel
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.Model; }
        }
        
#region Methods
        private SvnRepositoryViewModel Model
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void edDatabaseFolder_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Raised by the one editor button added to edDatabaseFolder in InitializeComponent.
            this.Model.BrowseFolder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void cbServerUrl_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clearing first means the list shows the model's current URIs. Without it, the
            // entries would pile up again each time the drop-down opens.
            this.cbServerUrl.Properties.Items.Clear();
            foreach (string n in this.Model.GetServerUris())
            {
                this.cbServerUrl.Properties.Items.Add(n);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void cbUserName_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Same refill pattern as the server URL list, using the model's known user names.
            this.cbUserName.Properties.Items.Clear();
            foreach (string n in this.Model.GetUsers())
            {
                this.cbUserName.Properties.Items.Add(n);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not during
            // finalization.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out tlpMain in four rows: the URL block, the credentials grid, a stretching empty
        /// row, and the folder and name block docked at the bottom. The empty row takes the spare
        /// height, so that block stays at the bottom. Each BeginInit and SuspendLayout here is
        /// matched by an EndInit or ResumeLayout at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.tlpDatabaseFolderAndName = new System.Windows.Forms.TableLayoutPanel();
            this.lbDatabaseFolder = new DevExpress.XtraEditors.LabelControl();
            this.edDatabaseFolder = new DevExpress.XtraEditors.ButtonEdit();
            this.lbRepositoryName = new DevExpress.XtraEditors.LabelControl();
            this.edRepositoryName = new DevExpress.XtraEditors.TextEdit();
            this.lbDatabaseFolderExample = new DevExpress.XtraEditors.LabelControl();
            this.tlpUrl = new System.Windows.Forms.TableLayoutPanel();
            this.lbServerUrl = new DevExpress.XtraEditors.LabelControl();
            this.lbServerUrlExample = new DevExpress.XtraEditors.LabelControl();
            this.cbServerUrl = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbUserName = new DevExpress.XtraEditors.LabelControl();
            this.cbUserName = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbPassword = new DevExpress.XtraEditors.LabelControl();
            this.edPassword = new DevExpress.XtraEditors.TextEdit();
            this.tlpConnectionSettings = new System.Windows.Forms.TableLayoutPanel();
            this.chkAllowSavingPassword = new DevExpress.XtraEditors.CheckEdit();
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.tlpDatabaseFolderAndName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
            this.tlpUrl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).BeginInit();
            this.tlpConnectionSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).BeginInit();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            this.tlpDatabaseFolderAndName.AutoSize = true;
            this.tlpDatabaseFolderAndName.ColumnCount = 2;
            this.tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDatabaseFolderAndName.Controls.Add(this.lbDatabaseFolder, 0, 0);
            this.tlpDatabaseFolderAndName.Controls.Add(this.edDatabaseFolder, 0, 1);
            this.tlpDatabaseFolderAndName.Controls.Add(this.lbRepositoryName, 0, 2);
            this.tlpDatabaseFolderAndName.Controls.Add(this.edRepositoryName, 0, 3);
            this.tlpDatabaseFolderAndName.Controls.Add(this.lbDatabaseFolderExample, 1, 0);
            this.tlpDatabaseFolderAndName.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tlpDatabaseFolderAndName.Location = new System.Drawing.Point(0, 180);
            this.tlpDatabaseFolderAndName.Margin = new System.Windows.Forms.Padding(0);
            this.tlpDatabaseFolderAndName.Name = "tlpDatabaseFolderAndName";
            this.tlpDatabaseFolderAndName.RowCount = 4;
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDatabaseFolderAndName.Size = new System.Drawing.Size(400, 90);
            this.tlpDatabaseFolderAndName.TabIndex = 101;
            this.lbDatabaseFolder.Location = new System.Drawing.Point(0, 8);
            this.lbDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbDatabaseFolder.Name = "lbDatabaseFolder";
            this.lbDatabaseFolder.Size = new System.Drawing.Size(81, 13);
            this.lbDatabaseFolder.TabIndex = 0;
            this.lbDatabaseFolder.Text = "Database &folder:";
            this.tlpDatabaseFolderAndName.SetColumnSpan(this.edDatabaseFolder, 2);
            this.edDatabaseFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edDatabaseFolder.Location = new System.Drawing.Point(0, 25);
            this.edDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.edDatabaseFolder.Name = "edDatabaseFolder";
            this.edDatabaseFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]{
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.edDatabaseFolder.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edDatabaseFolder_ButtonClick);
            this.edDatabaseFolder.Size = new System.Drawing.Size(400, 20);
            this.edDatabaseFolder.TabIndex = 2;
            this.lbRepositoryName.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.tlpDatabaseFolderAndName.SetColumnSpan(this.lbRepositoryName, 2);
            this.lbRepositoryName.Location = new System.Drawing.Point(0, 53);
            this.lbRepositoryName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbRepositoryName.Name = "lbRepositoryName";
            this.lbRepositoryName.Size = new System.Drawing.Size(85, 13);
            this.lbRepositoryName.TabIndex = 3;
            this.lbRepositoryName.Text = "Repository &name:";
            this.tlpDatabaseFolderAndName.SetColumnSpan(this.edRepositoryName, 2);
            this.edRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edRepositoryName.Location = new System.Drawing.Point(0, 70);
            this.edRepositoryName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.edRepositoryName.Name = "edRepositoryName";
            this.edRepositoryName.Size = new System.Drawing.Size(400, 20);
            this.edRepositoryName.TabIndex = 4;
            this.lbDatabaseFolderExample.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.lbDatabaseFolderExample.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lbDatabaseFolderExample.Enabled = false;
            this.lbDatabaseFolderExample.Location = new System.Drawing.Point(85, 8);
            this.lbDatabaseFolderExample.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.lbDatabaseFolderExample.Name = "lbDatabaseFolderExample";
            this.lbDatabaseFolderExample.Size = new System.Drawing.Size(101, 13);
            this.lbDatabaseFolderExample.TabIndex = 1;
            this.lbDatabaseFolderExample.Text = "(e.g. $/MyDatabase)";
            this.tlpUrl.AutoSize = true;
            this.tlpUrl.ColumnCount = 2;
            this.tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpUrl.Controls.Add(this.lbServerUrl, 0, 0);
            this.tlpUrl.Controls.Add(this.lbServerUrlExample, 1, 0);
            this.tlpUrl.Controls.Add(this.cbServerUrl, 0, 1);
            this.tlpUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpUrl.Location = new System.Drawing.Point(0, 0);
            this.tlpUrl.Margin = new System.Windows.Forms.Padding(0);
            this.tlpUrl.Name = "tlpUrl";
            this.tlpUrl.RowCount = 2;
            this.tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUrl.Size = new System.Drawing.Size(400, 37);
            this.tlpUrl.TabIndex = 0;
            this.lbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbServerUrl.Location = new System.Drawing.Point(0, 0);
            this.lbServerUrl.Margin = new System.Windows.Forms.Padding(0);
            this.lbServerUrl.Name = "lbServerUrl";
            this.lbServerUrl.Size = new System.Drawing.Size(58, 13);
            this.lbServerUrl.TabIndex = 0;
            this.lbServerUrl.Text = "Server &URL:";
            this.lbServerUrlExample.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.lbServerUrlExample.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lbServerUrlExample.Enabled = false;
            this.lbServerUrlExample.Location = new System.Drawing.Point(62, 0);
            this.lbServerUrlExample.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.lbServerUrlExample.Name = "lbServerUrlExample";
            this.lbServerUrlExample.Size = new System.Drawing.Size(234, 13);
            this.lbServerUrlExample.TabIndex = 1;
            this.lbServerUrlExample.Text = "(e.g. https://svn.server.com/svn/MyRepository)";
            this.tlpUrl.SetColumnSpan(this.cbServerUrl, 2);
            this.cbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbServerUrl.EditValue = "";
            this.cbServerUrl.Location = new System.Drawing.Point(0, 17);
            this.cbServerUrl.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.cbServerUrl.Name = "cbServerUrl";
            this.cbServerUrl.Properties.AutoComplete = false;
            this.cbServerUrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]{
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbServerUrl.Size = new System.Drawing.Size(400, 20);
            this.cbServerUrl.TabIndex = 2;
            this.cbServerUrl.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbServerUrl_QueryPopUp);
            this.lbUserName.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.lbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbUserName.Location = new System.Drawing.Point(0, 8);
            this.lbUserName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbUserName.Name = "lbUserName";
            this.lbUserName.Size = new System.Drawing.Size(52, 13);
            this.lbUserName.TabIndex = 0;
            this.lbUserName.Text = "Userna&me:";
            this.cbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbUserName.EditValue = "";
            this.cbUserName.Location = new System.Drawing.Point(0, 25);
            this.cbUserName.Margin = new System.Windows.Forms.Padding(0, 4, 4, 0);
            this.cbUserName.Name = "cbUserName";
            this.cbUserName.Properties.AutoComplete = false;
            this.cbUserName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]{
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbUserName.Size = new System.Drawing.Size(196, 20);
            this.cbUserName.TabIndex = 1;
            this.cbUserName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbUserName_QueryPopUp);
            this.lbPassword.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.lbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbPassword.Location = new System.Drawing.Point(204, 8);
            this.lbPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(50, 13);
            this.lbPassword.TabIndex = 2;
            this.lbPassword.Text = "&Password:";
            this.edPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edPassword.Location = new System.Drawing.Point(204, 25);
            this.edPassword.Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
            this.edPassword.Name = "edPassword";
            this.edPassword.Properties.UseSystemPasswordChar = true;
            this.edPassword.Size = new System.Drawing.Size(196, 20);
            this.edPassword.TabIndex = 3;
            this.tlpConnectionSettings.AutoSize = true;
            this.tlpConnectionSettings.ColumnCount = 2;
            this.tlpConnectionSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpConnectionSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpConnectionSettings.Controls.Add(this.edPassword, 1, 1);
            this.tlpConnectionSettings.Controls.Add(this.cbUserName, 0, 1);
            this.tlpConnectionSettings.Controls.Add(this.lbUserName, 0, 0);
            this.tlpConnectionSettings.Controls.Add(this.lbPassword, 1, 0);
            this.tlpConnectionSettings.Controls.Add(this.chkAllowSavingPassword, 1, 2);
            this.tlpConnectionSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpConnectionSettings.Location = new System.Drawing.Point(0, 37);
            this.tlpConnectionSettings.Margin = new System.Windows.Forms.Padding(0);
            this.tlpConnectionSettings.Name = "tlpConnectionSettings";
            this.tlpConnectionSettings.RowCount = 3;
            this.tlpConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpConnectionSettings.Size = new System.Drawing.Size(400, 72);
            this.tlpConnectionSettings.TabIndex = 3;
            this.chkAllowSavingPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkAllowSavingPassword.Location = new System.Drawing.Point(204, 53);
            this.chkAllowSavingPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.chkAllowSavingPassword.Name = "chkAllowSavingPassword";
            this.chkAllowSavingPassword.Properties.AutoWidth = true;
            this.chkAllowSavingPassword.Properties.Caption = "&Allow saving password";
            this.chkAllowSavingPassword.Size = new System.Drawing.Size(130, 19);
            this.chkAllowSavingPassword.TabIndex = 4;
            this.chkAllowSavingPassword.Visible = false;
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.tlpUrl, 0, 0);
            this.tlpMain.Controls.Add(this.tlpConnectionSettings, 0, 1);
            this.tlpMain.Controls.Add(this.tlpDatabaseFolderAndName, 0, 3);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 4;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.Size = new System.Drawing.Size(400, 270);
            this.tlpMain.TabIndex = 102;
            this.Controls.Add(this.tlpMain);
            this.Name = "RepositoryEditorSvn";
            this.Size = new System.Drawing.Size(400, 270);
            this.tlpDatabaseFolderAndName.ResumeLayout(false);
            this.tlpDatabaseFolderAndName.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
            this.tlpUrl.ResumeLayout(false);
            this.tlpUrl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword)).EndInit();
            this.tlpConnectionSettings.ResumeLayout(false);
            this.tlpConnectionSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).EndInit();
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeLocalization()
        {
            // These strings overwrite the literal captions set in InitializeComponent, so this
            // method must run after it. Any & mnemonic comes from the resource text.
            this.lbDatabaseFolder.Text = VersionControlRes.RepositoryEditorSvn_lbDatabaseFolder_Text;
            this.lbRepositoryName.Text = VersionControlRes.RepositoryEditorSvn_lbRepositoryName_Text;
            this.lbDatabaseFolderExample.Text = VersionControlRes.RepositoryEditorSvn_lbDatabaseFolderExample_Text;
            this.lbServerUrl.Text = VersionControlRes.RepositoryEditorSvn_lbServerUrl_Text;
            this.lbServerUrlExample.Text = VersionControlRes.RepositoryEditorSvn_lbServerUrlExample_Text;
            this.lbUserName.Text = VersionControlRes.RepositoryEditorSvn_lbUserName_Text;
            this.lbPassword.Text = VersionControlRes.RepositoryEditorSvn_lbPassword_Text;
            this.chkAllowSavingPassword.Properties.Caption = VersionControlRes.RepositoryEditorSvn_chkAllowSavingPassword_Properties_Caption;
        }

#endregion

        /// <summary>
        /// Backing field for Model. It is assigned once, in the constructor.
        /// </summary>
        private SvnRepositoryViewModel viewModel;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tlpDatabaseFolderAndName;
        private LabelControl lbDatabaseFolder;
        private ButtonEdit edDatabaseFolder;
        private LabelControl lbRepositoryName;
        private TextEdit edRepositoryName;
        private LabelControl lbDatabaseFolderExample;
        private System.Windows.Forms.TableLayoutPanel tlpUrl;
        private LabelControl lbServerUrl;
        private LabelControl lbServerUrlExample;
        private ComboBoxEdit cbServerUrl;
        private LabelControl lbUserName;
        private ComboBoxEdit cbUserName;
        private LabelControl lbPassword;
        private TextEdit edPassword;
        private System.Windows.Forms.TableLayoutPanel tlpConnectionSettings;
        private CheckEdit chkAllowSavingPassword;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
    }
}
