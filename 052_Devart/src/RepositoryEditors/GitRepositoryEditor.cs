/*
 * Edits the settings of a Git repository link in a DevExpress-based Windows Forms control. The
 * constructor builds the controls, replaces their captions with localized strings, creates the
 * view model, and binds each editor's text, error text, enabled state and visibility to the view
 * model or to the credentials and repository-link objects it returns. Drop-down lists for remote
 * URIs, user names, branches and certificates are cleared and refilled from the view model each
 * time they are about to open. Enabling of the remote and branch fields follows the "use existing
 * local clone" check box, both through bindings and through a CheckedChanged handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace RepositoryEditors
{
	/// <summary>
	/// UI for repository editing for <see cref="T:Devart.SytaTor.VersionControl.Git.GitRepository" />.
	/// </summary>
	internal class GitRepositoryEditor : ScalableControl, IRepositoryEditor
	{
		/// <summary>
		/// Created in the constructor with the IoC container and this editor; every data binding
		/// targets it or an object it returns, and the ViewModel property exposes it.
		/// </summary>
		private GitRepositoryViewModel viewModel;

		private IContainer components;

		private LabelControl lbUserName;

		private LabelControl lbRemote;

		private TextEdit edMail;

		private TextEdit edUserName;

		private LabelControl lbMail;

		private LabelControl lbBranch;

		private TextEdit edRepositoryName;

		private LabelControl lbRepName;

		private ComboBoxEdit cbBranch;

		private TableLayoutPanel tlpMain;

		private TableLayoutPanel tlpLocal;

		private CheckEdit chkUseExisting;

		private GroupControl gbSecurity;

		private LabelControl lbLogin;

		private TextEdit edPassword;

		private CheckEdit chkAllowSavingPassword;

		private LabelControl lbCertificate;

		private ComboBoxEdit cbUserName;

		private LabelControl lbPassword;

		private SshOptionsEditor sshOptionsEditor;

		private ComboBoxEdit edRemote;

		private TableLayoutPanel tlpUserAndMail;

		private ImageComboBoxEdit cbCertificate;

		private ButtonEdit edLocal;

		private LabelControl lbInsecure;

		private TableLayoutPanel tlpAuthentication;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:RepositoryEditors.GitRepositoryEditor" /> class.
		/// </summary>
		/// <param name="container">An instance of an ioc-container.</param>
		public GitRepositoryEditor(IIocContainer container)
		{
			// The order matters: the controls must exist before localization and binding touch
			// them, and localization overwrites the captions set in InitializeComponent.
			this.InitializeComponent();
			this.InitializeLocalization();
			this.viewModel = new GitRepositoryViewModel(container, this);
			this.edRemote.DataBindings.Add("Text", this.viewModel, "ServerUri");
			this.edUserName.DataBindings.Add("Text", this.viewModel, "UserName");
			this.edUserName.DataBindings.Add("ErrorText", this.viewModel, "UserNameErrorText");
			this.edMail.DataBindings.Add("Text", this.viewModel, "Mail");
			this.edMail.DataBindings.Add("ErrorText", this.viewModel, "MailErrorText");
			// GetCredentials is called once per binding, so each binding targets whatever object
			// that particular call returns.
			this.cbUserName.DataBindings.Add("Text", this.viewModel.GetCredentials(), "User");
			this.edPassword.DataBindings.Add("Text", this.viewModel.GetCredentials(), "Password");
			this.chkAllowSavingPassword.DataBindings.Add("Checked", this.viewModel.GetCredentials(), "SavePassword");
			this.cbCertificate.DataBindings.Add("EditValue", this.viewModel, "ClientCertificate");
			// The certificate list is filled once here, before any popup opens;
			// cbCertificate_QueryPopUp rebuilds it each time the list is opened.
			this.cbCertificate.Properties.Items.AddRange(this.viewModel.GetClientCertificateItems().ToArray<ImageComboBoxItem>());
			// SSH options are passed straight to the nested editor instead of being bound property
			// by property.
			this.sshOptionsEditor.SetOptions(this.viewModel.GetSshOptions());
			this.edRepositoryName.DataBindings.Add("Text", this.viewModel.GetRepositoryLink(), "Name");
			this.edRepositoryName.DataBindings.Add("ErrorText", this.viewModel.GetRepositoryLink(), "NameErrorText");
			this.edRepositoryName.DataBindings.Add("Enabled", this.viewModel, "IsNotModifyingExistingLink");
			this.chkUseExisting.DataBindings.Add("Checked", this.viewModel, "IsUsingLocalRepository");
			this.edLocal.DataBindings.Add("Enabled", this.viewModel, "IsEdLocalEnabled");
			this.edRemote.DataBindings.Add("Enabled", this.viewModel, "IsEdRemoteEnabled");
			this.cbBranch.DataBindings.Add("Enabled", this.viewModel, "IsNotUsingLocalRepository");
			// Besides the Enabled bindings, this handler sets edRemote and cbBranch Enabled
			// directly whenever the check state changes.
			this.chkUseExisting.CheckedChanged += this.chkUseExisting_CheckedChanged;
			this.chkUseExisting.DataBindings.Add("Enabled", this.viewModel, "IsNotModifyingExistingLink");
			this.edLocal.DataBindings.Add("Text", this.viewModel, "LocalFolder");
			this.cbBranch.DataBindings.Add("Text", this.viewModel, "Branch");
			this.sshOptionsEditor.DataBindings.Add("Visible", this.viewModel, "SshVisible");
			this.lbLogin.DataBindings.Add("Visible", this.viewModel, "SslVisible");
			this.cbUserName.DataBindings.Add("Visible", this.viewModel, "SslVisible");
			this.lbPassword.DataBindings.Add("Visible", this.viewModel, "SslVisible");
			this.edPassword.DataBindings.Add("Visible", this.viewModel, "SslVisible");
			this.lbCertificate.DataBindings.Add("Visible", this.viewModel, "SslVisible");
			this.cbCertificate.DataBindings.Add("Visible", this.viewModel, "SslVisible");
			this.lbInsecure.DataBindings.Add("Visible", this.viewModel, "IsInsecure");
			this.gbSecurity.DataBindings.Add("Text", this.viewModel, "SecurityCaption");
		}

		/// <summary>
		/// Gives callers the view model through the IRepositoryEditorViewModel interface.
		/// </summary>
		public IRepositoryEditorViewModel ViewModel
		{
			get
			{
				return this.viewModel;
			}
		}

		/// <summary>
		/// Rebuilds the list before each popup, so it always shows the view model's current recent
		/// URIs; an empty sequence leaves the list empty.
		/// </summary>
		private void edRemote_QueryPopUp(object sender, CancelEventArgs e)
		{
			this.edRemote.Properties.Items.Clear();
			foreach (string uri in this.viewModel.GetRecentServerUris())
			{
				this.edRemote.Properties.Items.Add(uri);
			}
		}

		/// <summary>
		/// Refills the login list from the view model's recent user names each time it opens.
		/// </summary>
		private void cbUserName_QueryPopUp(object sender, CancelEventArgs e)
		{
			this.cbUserName.Properties.Items.Clear();
			foreach (string userName in this.viewModel.GetRecentUserNames())
			{
				this.cbUserName.Properties.Items.Add(userName);
			}
		}

		/// <summary>
		/// Branches are fetched again on every open, replacing any earlier items.
		/// </summary>
		private void cbBranch_QueryPopUp(object sender, CancelEventArgs e)
		{
			this.cbBranch.Properties.Items.Clear();
			this.cbBranch.Properties.Items.AddRange(this.viewModel.GetBranches().ToArray<string>());
		}

		/// <summary>
		/// Only an OK result changes the local folder text, which reaches LocalFolder through its
		/// Text binding; Cancel leaves the current value.
		/// </summary>
		private void edLocal_ButtonClick(object sender, EventArgs e)
		{
			FolderBrowserDialogExtended folderBrowserDialogExtended = new FolderBrowserDialogExtended();
			if (folderBrowserDialogExtended.ShowDialog(this) == DialogResult.OK)
			{
				this.edLocal.Text = folderBrowserDialogExtended.DirectoryPath;
			}
		}

		private void cbCertificate_QueryPopUp(object sender, CancelEventArgs e)
		{
			this.cbCertificate.Properties.Items.Clear();
			this.cbCertificate.Properties.Items.AddRange(this.viewModel.GetClientCertificateItems().ToArray<ImageComboBoxItem>());
		}

		/// <summary>
		/// While the insecure-connection label is shown, its row takes all remaining height
		/// (Percent 100); when hidden, the row returns to a default style, so the SSH options sit
		/// directly below.
		/// </summary>
		private void lbInsecure_VisibleChanged(object sender, EventArgs e)
		{
			this.tlpAuthentication.RowStyles[this.tlpAuthentication.GetRow(this.lbInsecure)] = (this.lbInsecure.Visible ? new RowStyle(SizeType.Percent, 100f) : new RowStyle());
		}

		/// <summary>
		/// Releases the component container only on explicit disposal, then defers to the base
		/// control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout. In tlpMain, row 8 holds no control and takes the remaining height,
		/// which pushes the repository name label and editor to the bottom of the control.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbUserName = new LabelControl();
			this.lbRemote = new LabelControl();
			this.edRepositoryName = new TextEdit();
			this.lbBranch = new LabelControl();
			this.lbRepName = new LabelControl();
			this.edMail = new TextEdit();
			this.edUserName = new TextEdit();
			this.lbMail = new LabelControl();
			this.cbBranch = new ComboBoxEdit();
			this.tlpMain = new TableLayoutPanel();
			this.tlpUserAndMail = new TableLayoutPanel();
			this.tlpLocal = new TableLayoutPanel();
			this.edLocal = new ButtonEdit();
			this.chkUseExisting = new CheckEdit();
			this.gbSecurity = new GroupControl();
			this.tlpAuthentication = new TableLayoutPanel();
			this.lbLogin = new LabelControl();
			this.lbInsecure = new LabelControl();
			this.sshOptionsEditor = new SshOptionsEditor();
			this.cbUserName = new ComboBoxEdit();
			this.chkAllowSavingPassword = new CheckEdit();
			this.lbPassword = new LabelControl();
			this.cbCertificate = new ImageComboBoxEdit();
			this.edPassword = new TextEdit();
			this.lbCertificate = new LabelControl();
			this.edRemote = new ComboBoxEdit();
			((ISupportInitialize)this.edRepositoryName).BeginInit();
			((ISupportInitialize)this.edRepositoryName.Properties).BeginInit();
			((ISupportInitialize)this.edMail).BeginInit();
			((ISupportInitialize)this.edMail.Properties).BeginInit();
			((ISupportInitialize)this.edUserName).BeginInit();
			((ISupportInitialize)this.edUserName.Properties).BeginInit();
			((ISupportInitialize)this.cbBranch).BeginInit();
			((ISupportInitialize)this.cbBranch.Properties).BeginInit();
			this.tlpMain.SuspendLayout();
			this.tlpUserAndMail.SuspendLayout();
			this.tlpLocal.SuspendLayout();
			((ISupportInitialize)this.edLocal).BeginInit();
			((ISupportInitialize)this.edLocal.Properties).BeginInit();
			((ISupportInitialize)this.chkUseExisting).BeginInit();
			((ISupportInitialize)this.chkUseExisting.Properties).BeginInit();
			((ISupportInitialize)this.gbSecurity).BeginInit();
			this.gbSecurity.SuspendLayout();
			this.tlpAuthentication.SuspendLayout();
			((ISupportInitialize)this.cbUserName).BeginInit();
			((ISupportInitialize)this.cbUserName.Properties).BeginInit();
			((ISupportInitialize)this.chkAllowSavingPassword).BeginInit();
			((ISupportInitialize)this.chkAllowSavingPassword.Properties).BeginInit();
			((ISupportInitialize)this.cbCertificate).BeginInit();
			((ISupportInitialize)this.cbCertificate.Properties).BeginInit();
			((ISupportInitialize)this.edPassword).BeginInit();
			((ISupportInitialize)this.edPassword.Properties).BeginInit();
			((ISupportInitialize)this.edRemote).BeginInit();
			((ISupportInitialize)this.edRemote.Properties).BeginInit();
			base.SuspendLayout();
			this.lbUserName.Location = new Point(0, 8);
			this.lbUserName.Margin = new Padding(0, 8, 4, 0);
			this.lbUserName.Name = "lbUserName";
			this.lbUserName.Size = new Size(55, 13);
			this.lbUserName.TabIndex = 4;
			this.lbUserName.Text = "&User name:";
			this.lbRemote.Dock = DockStyle.Fill;
			this.lbRemote.Location = new Point(0, 0);
			this.lbRemote.Margin = new Padding(0);
			this.lbRemote.Name = "lbRemote";
			this.lbRemote.Size = new Size(93, 13);
			this.lbRemote.TabIndex = 2;
			this.lbRemote.Text = "&Remote repository:";
			this.edRepositoryName.Dock = DockStyle.Top;
			this.edRepositoryName.Location = new Point(0, 550);
			this.edRepositoryName.Margin = new Padding(0, 4, 0, 0);
			this.edRepositoryName.Name = "edRepositoryName";
			this.edRepositoryName.Size = new Size(400, 20);
			this.edRepositoryName.TabIndex = 9;
			this.lbBranch.Dock = DockStyle.Fill;
			this.lbBranch.Location = new Point(0, 420);
			this.lbBranch.Margin = new Padding(0, 4, 0, 0);
			this.lbBranch.Name = "lbBranch";
			this.lbBranch.Size = new Size(37, 13);
			this.lbBranch.TabIndex = 2;
			this.lbBranch.Text = "&Branch:";
			this.lbRepName.Dock = DockStyle.Fill;
			this.lbRepName.Location = new Point(0, 533);
			this.lbRepName.Margin = new Padding(0, 8, 0, 0);
			this.lbRepName.Name = "lbRepName";
			this.lbRepName.Size = new Size(85, 13);
			this.lbRepName.TabIndex = 8;
			this.lbRepName.Text = "Repository &name:";
			this.edMail.Dock = DockStyle.Top;
			this.edMail.Location = new Point(204, 25);
			this.edMail.Margin = new Padding(4, 4, 0, 0);
			this.edMail.Name = "edMail";
			this.edMail.Size = new Size(196, 20);
			this.edMail.TabIndex = 7;
			this.edUserName.Dock = DockStyle.Top;
			this.edUserName.Location = new Point(0, 25);
			this.edUserName.Margin = new Padding(0, 4, 4, 0);
			this.edUserName.Name = "edUserName";
			this.edUserName.Size = new Size(196, 20);
			this.edUserName.TabIndex = 5;
			this.lbMail.Dock = DockStyle.Fill;
			this.lbMail.Location = new Point(204, 8);
			this.lbMail.Margin = new Padding(4, 8, 0, 0);
			this.lbMail.Name = "lbMail";
			this.lbMail.Size = new Size(32, 13);
			this.lbMail.TabIndex = 6;
			this.lbMail.Text = "E-&Mail:";
			this.cbBranch.Dock = DockStyle.Fill;
			this.cbBranch.Location = new Point(0, 437);
			this.cbBranch.Margin = new Padding(0, 4, 0, 0);
			this.cbBranch.Name = "cbBrunch";
			this.cbBranch.Properties.Buttons.AddRange(new EditorButton[]
			{
				new EditorButton(ButtonPredefines.Combo)
			});
			this.cbBranch.Size = new Size(400, 20);
			this.cbBranch.TabIndex = 3;
			this.cbBranch.QueryPopUp += this.cbBranch_QueryPopUp;
			this.tlpMain.AutoSize = true;
			this.tlpMain.ColumnCount = 1;
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpMain.Controls.Add(this.edRepositoryName, 0, 10);
			this.tlpMain.Controls.Add(this.tlpUserAndMail, 0, 7);
			this.tlpMain.Controls.Add(this.lbRepName, 0, 9);
			this.tlpMain.Controls.Add(this.tlpLocal, 0, 3);
			this.tlpMain.Controls.Add(this.gbSecurity, 0, 2);
			this.tlpMain.Controls.Add(this.edRemote, 0, 1);
			this.tlpMain.Controls.Add(this.lbRemote, 0, 0);
			this.tlpMain.Controls.Add(this.lbBranch, 0, 5);
			this.tlpMain.Controls.Add(this.cbBranch, 0, 6);
			this.tlpMain.Dock = DockStyle.Fill;
			this.tlpMain.Location = new Point(0, 0);
			this.tlpMain.Margin = new Padding(0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 11;
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.Size = new Size(400, 570);
			this.tlpMain.TabIndex = 13;
			this.tlpUserAndMail.AutoSize = true;
			this.tlpUserAndMail.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpUserAndMail.ColumnCount = 2;
			this.tlpUserAndMail.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tlpUserAndMail.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tlpUserAndMail.Controls.Add(this.lbUserName, 0, 0);
			this.tlpUserAndMail.Controls.Add(this.edUserName, 0, 1);
			this.tlpUserAndMail.Controls.Add(this.edMail, 1, 1);
			this.tlpUserAndMail.Controls.Add(this.lbMail, 1, 0);
			this.tlpUserAndMail.Dock = DockStyle.Top;
			this.tlpUserAndMail.Location = new Point(0, 457);
			this.tlpUserAndMail.Margin = new Padding(0);
			this.tlpUserAndMail.Name = "tlpUserAndMail";
			this.tlpUserAndMail.RowCount = 2;
			this.tlpUserAndMail.RowStyles.Add(new RowStyle());
			this.tlpUserAndMail.RowStyles.Add(new RowStyle());
			this.tlpUserAndMail.Size = new Size(400, 45);
			this.tlpUserAndMail.TabIndex = 14;
			this.tlpLocal.AutoSize = true;
			this.tlpLocal.ColumnCount = 2;
			this.tlpMain.SetColumnSpan(this.tlpLocal, 2);
			this.tlpLocal.ColumnStyles.Add(new ColumnStyle());
			this.tlpLocal.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpLocal.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
			this.tlpLocal.Controls.Add(this.edLocal, 1, 0);
			this.tlpLocal.Controls.Add(this.chkUseExisting, 0, 0);
			this.tlpLocal.Dock = DockStyle.Top;
			this.tlpLocal.Location = new Point(0, 388);
			this.tlpLocal.Margin = new Padding(0);
			this.tlpLocal.Name = "tlpLocal";
			this.tlpLocal.RowCount = 1;
			this.tlpLocal.RowStyles.Add(new RowStyle());
			this.tlpLocal.Size = new Size(400, 28);
			this.tlpLocal.TabIndex = 13;
			this.edLocal.Dock = DockStyle.Fill;
			this.edLocal.Location = new Point(164, 8);
			this.edLocal.Margin = new Padding(4, 8, 0, 0);
			this.edLocal.Name = "edLocal";
			this.edLocal.Properties.Buttons.AddRange(new EditorButton[]
			{
				new EditorButton()
			});
			this.edLocal.Size = new Size(236, 20);
			this.edLocal.TabIndex = 2;
			this.edLocal.ButtonClick += this.edLocal_ButtonClick;
			this.chkUseExisting.Location = new Point(0, 8);
			this.chkUseExisting.Margin = new Padding(0, 8, 0, 0);
			this.chkUseExisting.Name = "chkUseExisting";
			this.chkUseExisting.Properties.AutoWidth = true;
			this.chkUseExisting.Properties.Caption = "Use &existing local clone:";
			this.chkUseExisting.Size = new Size(160, 19);
			this.chkUseExisting.TabIndex = 1;
			this.gbSecurity.AutoSize = true;
			this.gbSecurity.Controls.Add(this.tlpAuthentication);
			this.gbSecurity.Dock = DockStyle.Fill;
			this.gbSecurity.Location = new Point(0, 45);
			this.gbSecurity.Margin = new Padding(0, 8, 0, 0);
			this.gbSecurity.Name = "gbSecurity";
			this.gbSecurity.Size = new Size(400, 343);
			this.gbSecurity.AllowHtmlText = true;
			this.gbSecurity.TabIndex = 12;
			this.tlpAuthentication.AutoSize = true;
			this.tlpAuthentication.ColumnCount = 2;
			this.tlpAuthentication.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tlpAuthentication.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tlpAuthentication.Controls.Add(this.lbLogin, 0, 0);
			this.tlpAuthentication.Controls.Add(this.lbInsecure, 0, 5);
			this.tlpAuthentication.Controls.Add(this.sshOptionsEditor, 0, 6);
			this.tlpAuthentication.Controls.Add(this.cbUserName, 0, 1);
			this.tlpAuthentication.Controls.Add(this.chkAllowSavingPassword, 0, 4);
			this.tlpAuthentication.Controls.Add(this.lbPassword, 1, 0);
			this.tlpAuthentication.Controls.Add(this.cbCertificate, 0, 3);
			this.tlpAuthentication.Controls.Add(this.edPassword, 1, 1);
			this.tlpAuthentication.Controls.Add(this.lbCertificate, 0, 2);
			this.tlpAuthentication.Dock = DockStyle.Fill;
			this.tlpAuthentication.Location = new Point(2, 21);
			this.tlpAuthentication.Name = "tlpAuthentication";
			this.tlpAuthentication.RowCount = 7;
			this.tlpAuthentication.RowStyles.Add(new RowStyle());
			this.tlpAuthentication.RowStyles.Add(new RowStyle());
			this.tlpAuthentication.RowStyles.Add(new RowStyle());
			this.tlpAuthentication.RowStyles.Add(new RowStyle());
			this.tlpAuthentication.RowStyles.Add(new RowStyle());
			this.tlpAuthentication.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpAuthentication.RowStyles.Add(new RowStyle());
			this.tlpAuthentication.Size = new Size(396, 320);
			this.tlpAuthentication.TabIndex = 14;
			this.lbLogin.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbLogin.Location = new Point(8, 8);
			this.lbLogin.Margin = new Padding(8, 8, 0, 0);
			this.lbLogin.Name = "lbLogin";
			this.lbLogin.Size = new Size(29, 13);
			this.lbLogin.TabIndex = 0;
			this.lbLogin.Text = "&Login:";
			this.lbInsecure.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			this.lbInsecure.AutoSizeMode = LabelAutoSizeMode.None;
			this.tlpAuthentication.SetColumnSpan(this.lbInsecure, 2);
			this.lbInsecure.Dock = DockStyle.Fill;
			this.lbInsecure.Location = new Point(8, 129);
			this.lbInsecure.Margin = new Padding(8);
			this.lbInsecure.Name = "lbInsecure";
			this.lbInsecure.Size = new Size(380, 80);
			this.lbInsecure.TabIndex = 4;
			this.lbInsecure.Text = "Using insecure connection";
			this.lbInsecure.VisibleChanged += this.lbInsecure_VisibleChanged;
			this.sshOptionsEditor.AutoSize = true;
			this.tlpAuthentication.SetColumnSpan(this.sshOptionsEditor, 2);
			this.sshOptionsEditor.Dock = DockStyle.Fill;
			this.sshOptionsEditor.Location = new Point(8, 225);
			this.sshOptionsEditor.Margin = new Padding(8);
			this.sshOptionsEditor.Name = "sshOptionsEditor";
			this.sshOptionsEditor.Size = new Size(380, 87);
			this.sshOptionsEditor.TabIndex = 3;
			this.cbUserName.Dock = DockStyle.Fill;
			this.cbUserName.Location = new Point(8, 25);
			this.cbUserName.Margin = new Padding(8, 4, 4, 0);
			this.cbUserName.Name = "cbUserName";
			this.cbUserName.Properties.Buttons.AddRange(new EditorButton[]
			{
				new EditorButton(ButtonPredefines.Combo)
			});
			this.cbUserName.Size = new Size(186, 20);
			this.cbUserName.TabIndex = 1;
			this.cbUserName.QueryPopUp += this.cbUserName_QueryPopUp;
			this.chkAllowSavingPassword.Location = new Point(4, 102);
			this.chkAllowSavingPassword.Margin = new Padding(4, 4, 0, 0);
			this.chkAllowSavingPassword.Name = "chkAllowSavingPassword";
			this.chkAllowSavingPassword.Properties.AutoWidth = true;
			this.chkAllowSavingPassword.Properties.Caption = "&Allow saving password";
			this.chkAllowSavingPassword.Size = new Size(130, 19);
			this.chkAllowSavingPassword.TabIndex = 5;
			this.chkAllowSavingPassword.Visible = false;
			this.lbPassword.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbPassword.Location = new Point(202, 8);
			this.lbPassword.Margin = new Padding(4, 8, 0, 0);
			this.lbPassword.Name = "lbPassword";
			this.lbPassword.Size = new Size(50, 13);
			this.lbPassword.TabIndex = 2;
			this.lbPassword.Text = "&Password:";
			this.tlpAuthentication.SetColumnSpan(this.cbCertificate, 2);
			this.cbCertificate.Dock = DockStyle.Fill;
			this.cbCertificate.Location = new Point(8, 70);
			this.cbCertificate.Margin = new Padding(8, 4, 8, 8);
			this.cbCertificate.Name = "cbCertificate";
			this.cbCertificate.Properties.Buttons.AddRange(new EditorButton[]
			{
				new EditorButton(ButtonPredefines.Combo)
			});
			this.cbCertificate.Size = new Size(380, 20);
			this.cbCertificate.TabIndex = 7;
			this.cbCertificate.QueryPopUp += this.cbCertificate_QueryPopUp;
			this.edPassword.Dock = DockStyle.Fill;
			this.edPassword.Location = new Point(202, 25);
			this.edPassword.Margin = new Padding(4, 4, 8, 0);
			this.edPassword.Name = "edPassword";
			this.edPassword.Properties.UseSystemPasswordChar = true;
			this.edPassword.Size = new Size(186, 20);
			this.edPassword.TabIndex = 3;
			this.lbCertificate.Location = new Point(8, 53);
			this.lbCertificate.Margin = new Padding(8, 8, 0, 0);
			this.lbCertificate.Name = "lbCertificate";
			this.lbCertificate.Size = new Size(87, 13);
			this.lbCertificate.TabIndex = 6;
			this.lbCertificate.Text = "&Client Certificate: ";
			this.edRemote.Dock = DockStyle.Top;
			this.edRemote.Location = new Point(0, 17);
			this.edRemote.Margin = new Padding(0, 4, 0, 0);
			this.edRemote.Name = "edRemote";
			this.edRemote.Properties.Buttons.AddRange(new EditorButton[]
			{
				new EditorButton(ButtonPredefines.Combo)
			});
			this.edRemote.Size = new Size(400, 20);
			this.edRemote.TabIndex = 3;
			this.edRemote.QueryPopUp += this.edRemote_QueryPopUp;
			base.Controls.Add(this.tlpMain);
			base.Margin = new Padding(0);
			base.Name = "RepositoryEditorGit";
			base.Size = new Size(400, 570);
			((ISupportInitialize)this.edRepositoryName.Properties).EndInit();
			((ISupportInitialize)this.edRepositoryName).EndInit();
			((ISupportInitialize)this.edMail.Properties).EndInit();
			((ISupportInitialize)this.edMail).EndInit();
			((ISupportInitialize)this.edUserName.Properties).EndInit();
			((ISupportInitialize)this.edUserName).EndInit();
			((ISupportInitialize)this.cbBranch.Properties).EndInit();
			((ISupportInitialize)this.cbBranch).EndInit();
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			this.tlpUserAndMail.ResumeLayout(false);
			this.tlpUserAndMail.PerformLayout();
			this.tlpLocal.ResumeLayout(false);
			((ISupportInitialize)this.edLocal.Properties).EndInit();
			((ISupportInitialize)this.edLocal).EndInit();
			((ISupportInitialize)this.chkUseExisting.Properties).EndInit();
			((ISupportInitialize)this.chkUseExisting).EndInit();
			((ISupportInitialize)this.gbSecurity).EndInit();
			this.gbSecurity.ResumeLayout(false);
			this.gbSecurity.PerformLayout();
			this.tlpAuthentication.ResumeLayout(false);
			this.tlpAuthentication.PerformLayout();
			((ISupportInitialize)this.cbUserName.Properties).EndInit();
			((ISupportInitialize)this.cbUserName).EndInit();
			((ISupportInitialize)this.chkAllowSavingPassword.Properties).EndInit();
			((ISupportInitialize)this.chkAllowSavingPassword).EndInit();
			((ISupportInitialize)this.cbCertificate.Properties).EndInit();
			((ISupportInitialize)this.cbCertificate).EndInit();
			((ISupportInitialize)this.edPassword.Properties).EndInit();
			((ISupportInitialize)this.edPassword).EndInit();
			((ISupportInitialize)this.edRemote.Properties).EndInit();
			((ISupportInitialize)this.edRemote).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Replaces the designer captions with resource strings; the security group caption is not
		/// set here because it is bound to SecurityCaption.
		/// </summary>
		private void InitializeLocalization()
		{
			this.lbUserName.Text = VersionControlRes.RepositoryEditorGit_lbUserName_Text;
			this.lbRemote.Text = VersionControlRes.RepositoryEditorGit_lbRemote_Text;
			this.lbRepName.Text = VersionControlRes.RepositoryEditorGit_lbRepName_Text;
			this.lbBranch.Text = VersionControlRes.RepositoryEditorGit_lbBranch_Text;
			this.lbMail.Text = VersionControlRes.RepositoryEditorGit_lbMail_Text;
			this.lbLogin.Text = VersionControlRes.RepositoryEditorGit_lbLogin_Text;
			this.lbPassword.Text = VersionControlRes.RepositoryEditorGit_lbPassword_Text;
			this.chkAllowSavingPassword.Properties.Caption = VersionControlRes.RepositoryEditorGit_chkAllowSavingPassword_Properties_Caption;
			this.lbInsecure.Text = VersionControlRes.RepositoryEditorGit_lbInsecure_Text;
			this.chkUseExisting.Properties.Caption = VersionControlRes.RepositoryEditorGit_chkUseExisting_Properties_Caption;
			this.lbCertificate.Text = VersionControlRes.RepositoryEditorGit_lbCertificate_Text;
		}

		/// <summary>
		/// Example: checking the box disables both the remote field and the branch field, and
		/// unchecking it enables both again.
		/// </summary>
		private void chkUseExisting_CheckedChanged(object sender, EventArgs e)
		{
			this.edRemote.Enabled = (this.cbBranch.Enabled = !this.chkUseExisting.Checked);
		}
	}
}
