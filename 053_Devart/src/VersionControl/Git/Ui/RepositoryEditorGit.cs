using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.VersionControl.ViewModels;
using Nw43kaEU4kxEth0OvB;
using GitConnection;
using SshOptionsEditors;
using ConnectionTesting;
using HttpAuthenticationViewModel = P2c4.HttpAuthenticationViewModel;

namespace VersionControl.Git.Ui
{
	/// <summary>
	/// Represents a control that acts as an editor for a Git repository connection.
	/// </summary>
	internal class RepositoryEditorGit : ScalableControl, IViewModelHolder
	{
		private GitConnectionViewModel viewModel;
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
		/// Gets a view model associated with this editor.
		/// </summary>
		public ConnectionViewModelBase ViewModel
		{
			get
			{
				return viewModel;
			}
		}

		/// <summary>Initializes a new instance of the RepositoryEditorGit class.</summary>
		/// <param name="container">The container.</param>
		public RepositoryEditorGit(IIocContainer container)
		{
			InitializeComponent();
			// Runs right after the designer code so the localized texts replace the designer
			// captions before any binding can change them.
			ApplyLocalization();
			// The view model is created only after the controls exist, because it receives this
			// editor and every binding below needs both sides.
			viewModel = new GitConnectionViewModel(container, this);
			BindingHelper.Bind(edRemote, (ComboBoxEdit c) => c.Text, viewModel, (GitConnectionViewModel m) => m.ServerUri);
			BindingHelper.Bind(edUserName, (TextEdit e) => e.Text, viewModel, (GitConnectionViewModel m) => m.UserName);
			BindingHelper.Bind(edUserName, (TextEdit c) => c.ErrorText, viewModel, (GitConnectionViewModel m) => m.UserNameErrorText);
			BindingHelper.Bind(edMail, (TextEdit e) => e.Text, viewModel, (GitConnectionViewModel m) => m.Mail);
			BindingHelper.Bind(edMail, (TextEdit e) => e.ErrorText, viewModel, (GitConnectionViewModel m) => m.MailErrorText);
			BindingHelper.Bind(cbUserName, (ComboBoxEdit c) => c.Text, viewModel.HttpViewModel, (HttpAuthenticationViewModel m) => m.User);
			BindingHelper.Bind(edPassword, (TextEdit c) => c.Text, viewModel.HttpViewModel, (HttpAuthenticationViewModel m) => m.Password);
			BindingHelper.Bind(chkAllowSavingPassword, (CheckEdit c) => c.Checked, viewModel.HttpViewModel, (HttpAuthenticationViewModel m) => m.SavePassword);
			BindingHelper.Bind(cbCertificate, (ImageComboBoxEdit c) => c.EditValue, viewModel, (GitConnectionViewModel m) => m.ClientCertificate);
			// Filled before the first popup so the current ClientCertificate value has a matching
			// item to display.
			cbCertificate.Properties.Items.AddRange(((IEnumerable<ImageComboBoxItem>)viewModel.GetCertificateItems()).ToArray());
			// The SSH editor binds to its own view model taken from the Git view model rather than
			// to the Git view model itself.
			sshOptionsEditor.BindOptions(viewModel.GetSshViewModel());
			BindingHelper.Bind(edRepositoryName, (TextEdit c) => c.Text, viewModel.GetSettings(), (RepositoryNameViewModel m) => m.Name);
			BindingHelper.Bind(edRepositoryName, (TextEdit c) => c.ErrorText, viewModel.GetSettings(), (RepositoryNameViewModel m) => m.NameErrorText);
			BindingHelper.Bind(chkUseExisting, (CheckEdit c) => c.Checked, viewModel, (GitConnectionViewModel m) => m.IsUsingLocalRepository);
			BindingHelper.Bind(edLocal, (ButtonEdit c) => c.Enabled, viewModel, (GitConnectionViewModel m) => m.IsEdLocalEnabled);
			BindingHelper.Bind(edRemote, (ComboBoxEdit c) => c.Enabled, viewModel, (GitConnectionViewModel m) => m.IsNotUsingLocalRepository);
			BindingHelper.Bind(cbBranch, (ComboBoxEdit c) => c.Enabled, viewModel, (GitConnectionViewModel m) => m.IsNotUsingLocalRepository);
			// This handler sets the same Enabled states as the IsNotUsingLocalRepository bindings
			// above, so the remote and branch boxes follow the check box even before the view
			// model raises its change notification.
			chkUseExisting.CheckedChanged += chkUseExisting_CheckedChanged;
			BindingHelper.Bind(edLocal, (ButtonEdit c) => c.Text, viewModel, (GitConnectionViewModel m) => m.LocalFolder);
			BindingHelper.Bind(cbBranch, (ComboBoxEdit c) => c.Text, viewModel, (GitConnectionViewModel m) => m.Branch);
			BindingHelper.Bind(sshOptionsEditor, (SshOptionsEditor c) => c.Visible, viewModel, (GitConnectionViewModel m) => m.SshVisible);
			// All login, password and certificate controls share SslVisible, so they appear or
			// hide together.
			BindingHelper.Bind(lbLogin, (LabelControl c) => c.Visible, viewModel, (GitConnectionViewModel m) => m.SslVisible);
			BindingHelper.Bind(cbUserName, (ComboBoxEdit c) => c.Visible, viewModel, (GitConnectionViewModel m) => m.SslVisible);
			BindingHelper.Bind(lbPassword, (LabelControl c) => c.Visible, viewModel, (GitConnectionViewModel m) => m.SslVisible);
			BindingHelper.Bind(edPassword, (TextEdit c) => c.Visible, viewModel, (GitConnectionViewModel m) => m.SslVisible);
			BindingHelper.Bind(lbCertificate, (LabelControl c) => c.Visible, viewModel, (GitConnectionViewModel m) => m.SslVisible);
			BindingHelper.Bind(cbCertificate, (ImageComboBoxEdit c) => c.Visible, viewModel, (GitConnectionViewModel m) => m.SslVisible);
			BindingHelper.Bind(lbInsecure, (LabelControl c) => c.Visible, viewModel, (GitConnectionViewModel m) => m.IsInsecure);
			BindingHelper.Bind(gbSecurity, (GroupControl c) => c.Text, viewModel, (GitConnectionViewModel m) => m.SecurityCaption);
		}

		private void edRemote_QueryPopUp(object sender, CancelEventArgs e)
		{
			// The list is rebuilt on every open so it reflects server addresses the view model
			// knows at that moment; clearing first keeps entries from piling up across openings.
			edRemote.Properties.Items.Clear();
			foreach (string text in viewModel.GetKnownServerUris())
			{
				edRemote.Properties.Items.Add(text);
			}
		}

		private void cbUserName_QueryPopUp(object sender, CancelEventArgs e)
		{
			cbUserName.Properties.Items.Clear();
			foreach (string text in viewModel.GetKnownUsers())
			{
				cbUserName.Properties.Items.Add(text);
			}
		}

		/// <summary>
		/// Branches are fetched each time the list opens rather than once, so a changed server
		/// address or login is taken into account. The list is cleared first so it holds only the
		/// latest result.
		/// </summary>
		private void cbBranch_QueryPopUp(object sender, CancelEventArgs e)
		{
			cbBranch.Properties.Items.Clear();
			cbBranch.Properties.Items.AddRange(viewModel.GetRemoteBranches().ToArray<string>());
		}

		/// <summary>
		/// The chosen folder is written to the text box, and the LocalFolder binding carries it to
		/// the view model; a cancelled dialog leaves the current path unchanged.
		/// </summary>
		private void edLocal_ButtonClick(object sender, EventArgs e)
		{
			FolderBrowserDialogExtended folderBrowserDialogExtended = new FolderBrowserDialogExtended();
			if (folderBrowserDialogExtended.ShowDialog(this) == DialogResult.OK)
			{
				edLocal.Text = folderBrowserDialogExtended.DirectoryPath;
			}
		}

		/// <summary>
		/// Certificate items are also added once in the constructor so a bound value can be shown
		/// before the list is ever opened; here they are replaced with a fresh set.
		/// </summary>
		private void cbCertificate_QueryPopUp(object sender, CancelEventArgs e)
		{
			cbCertificate.Properties.Items.Clear();
			cbCertificate.Properties.Items.AddRange(((IEnumerable<ImageComboBoxItem>)viewModel.GetCertificateItems()).ToArray());
		}

		private void lbInsecure_VisibleChanged(object sender, EventArgs e)
		{
			// The row holding the warning takes all spare height only while it is shown; once
			// hidden it reverts to auto size so the empty row collapses and the SSH editor below
			// moves up.
			tlpAuthentication.RowStyles[tlpAuthentication.GetRow(lbInsecure)] = (lbInsecure.Visible ? new RowStyle(SizeType.Percent, 100f) : new RowStyle());
		}

		/// <summary>
		/// Disposes designer components only on an explicit dispose, then lets the base class
		/// release its child controls.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			lbUserName = new LabelControl();
			lbRemote = new LabelControl();
			edRepositoryName = new TextEdit();
			lbBranch = new LabelControl();
			lbRepName = new LabelControl();
			edMail = new TextEdit();
			edUserName = new TextEdit();
			lbMail = new LabelControl();
			cbBranch = new ComboBoxEdit();
			tlpMain = new TableLayoutPanel();
			tlpUserAndMail = new TableLayoutPanel();
			tlpLocal = new TableLayoutPanel();
			edLocal = new ButtonEdit();
			chkUseExisting = new CheckEdit();
			gbSecurity = new GroupControl();
			tlpAuthentication = new TableLayoutPanel();
			lbLogin = new LabelControl();
			lbInsecure = new LabelControl();
			sshOptionsEditor = new SshOptionsEditor();
			cbUserName = new ComboBoxEdit();
			chkAllowSavingPassword = new CheckEdit();
			lbPassword = new LabelControl();
			cbCertificate = new ImageComboBoxEdit();
			edPassword = new TextEdit();
			lbCertificate = new LabelControl();
			edRemote = new ComboBoxEdit();
			((ISupportInitialize)edRepositoryName).BeginInit();
			((ISupportInitialize)edRepositoryName.Properties).BeginInit();
			((ISupportInitialize)edMail).BeginInit();
			((ISupportInitialize)edMail.Properties).BeginInit();
			((ISupportInitialize)edUserName).BeginInit();
			((ISupportInitialize)edUserName.Properties).BeginInit();
			((ISupportInitialize)cbBranch).BeginInit();
			((ISupportInitialize)cbBranch.Properties).BeginInit();
			tlpMain.SuspendLayout();
			tlpUserAndMail.SuspendLayout();
			tlpLocal.SuspendLayout();
			((ISupportInitialize)edLocal).BeginInit();
			((ISupportInitialize)edLocal.Properties).BeginInit();
			((ISupportInitialize)chkUseExisting).BeginInit();
			((ISupportInitialize)chkUseExisting.Properties).BeginInit();
			((ISupportInitialize)gbSecurity).BeginInit();
			gbSecurity.SuspendLayout();
			tlpAuthentication.SuspendLayout();
			((ISupportInitialize)cbUserName).BeginInit();
			((ISupportInitialize)cbUserName.Properties).BeginInit();
			((ISupportInitialize)chkAllowSavingPassword).BeginInit();
			((ISupportInitialize)chkAllowSavingPassword.Properties).BeginInit();
			((ISupportInitialize)cbCertificate).BeginInit();
			((ISupportInitialize)cbCertificate.Properties).BeginInit();
			((ISupportInitialize)edPassword).BeginInit();
			((ISupportInitialize)edPassword.Properties).BeginInit();
			((ISupportInitialize)edRemote).BeginInit();
			((ISupportInitialize)edRemote.Properties).BeginInit();
			SuspendLayout();
			((Control)lbUserName).Location = new System.Drawing.Point(0, 8);
			((Control)lbUserName).Margin = new Padding(0, 8, 4, 0);
			((Control)lbUserName).Name = "lbUserName";
			((Control)lbUserName).Size = new System.Drawing.Size(55, 13);
			((Control)lbUserName).TabIndex = 4;
			((Control)lbUserName).Text = "&User name:";
			((Control)lbRemote).Dock = DockStyle.Fill;
			((Control)lbRemote).Location = new System.Drawing.Point(0, 0);
			((Control)lbRemote).Margin = new Padding(0);
			((Control)lbRemote).Name = "lbRemote";
			((Control)lbRemote).Size = new System.Drawing.Size(93, 13);
			((Control)lbRemote).TabIndex = 2;
			((Control)lbRemote).Text = "&Remote repository:";
			((Control)edRepositoryName).Dock = DockStyle.Top;
			((Control)edRepositoryName).Location = new System.Drawing.Point(0, 550);
			((Control)edRepositoryName).Margin = new Padding(0, 4, 0, 0);
			((Control)edRepositoryName).Name = "edRepositoryName";
			((Control)edRepositoryName).Size = new System.Drawing.Size(400, 20);
			((Control)edRepositoryName).TabIndex = 9;
			((Control)lbBranch).Dock = DockStyle.Fill;
			((Control)lbBranch).Location = new System.Drawing.Point(0, 420);
			((Control)lbBranch).Margin = new Padding(0, 4, 0, 0);
			((Control)lbBranch).Name = "lbBranch";
			((Control)lbBranch).Size = new System.Drawing.Size(37, 13);
			((Control)lbBranch).TabIndex = 2;
			((Control)lbBranch).Text = "&Branch:";
			((Control)lbRepName).Dock = DockStyle.Fill;
			((Control)lbRepName).Location = new System.Drawing.Point(0, 533);
			((Control)lbRepName).Margin = new Padding(0, 8, 0, 0);
			((Control)lbRepName).Name = "lbRepName";
			((Control)lbRepName).Size = new System.Drawing.Size(85, 13);
			((Control)lbRepName).TabIndex = 8;
			((Control)lbRepName).Text = "Repository &name:";
			((Control)edMail).Dock = DockStyle.Top;
			((Control)edMail).Location = new System.Drawing.Point(204, 25);
			((Control)edMail).Margin = new Padding(4, 4, 0, 0);
			((Control)edMail).Name = "edMail";
			((Control)edMail).Size = new System.Drawing.Size(196, 20);
			((Control)edMail).TabIndex = 7;
			((Control)edUserName).Dock = DockStyle.Top;
			((Control)edUserName).Location = new System.Drawing.Point(0, 25);
			((Control)edUserName).Margin = new Padding(0, 4, 4, 0);
			((Control)edUserName).Name = "edUserName";
			((Control)edUserName).Size = new System.Drawing.Size(196, 20);
			((Control)edUserName).TabIndex = 5;
			((Control)lbMail).Dock = DockStyle.Fill;
			((Control)lbMail).Location = new System.Drawing.Point(204, 8);
			((Control)lbMail).Margin = new Padding(4, 8, 0, 0);
			((Control)lbMail).Name = "lbMail";
			((Control)lbMail).Size = new System.Drawing.Size(32, 13);
			((Control)lbMail).TabIndex = 6;
			((Control)lbMail).Text = "E-&Mail:";
			((Control)cbBranch).Dock = DockStyle.Fill;
			((Control)cbBranch).Location = new System.Drawing.Point(0, 437);
			((Control)cbBranch).Margin = new Padding(0, 4, 0, 0);
			((Control)cbBranch).Name = "cbBrunch";
			((RepositoryItemButtonEdit)cbBranch.Properties).Buttons.AddRange(new EditorButton[1] { new EditorButton(ButtonPredefines.Combo) });
			((Control)cbBranch).Size = new System.Drawing.Size(400, 20);
			((Control)cbBranch).TabIndex = 3;
			((PopupBaseEdit)cbBranch).QueryPopUp += cbBranch_QueryPopUp;
			tlpMain.AutoSize = true;
			tlpMain.ColumnCount = 1;
			tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpMain.Controls.Add(edRepositoryName, 0, 10);
			tlpMain.Controls.Add(tlpUserAndMail, 0, 7);
			tlpMain.Controls.Add(lbRepName, 0, 9);
			tlpMain.Controls.Add(tlpLocal, 0, 3);
			tlpMain.Controls.Add(gbSecurity, 0, 2);
			tlpMain.Controls.Add(edRemote, 0, 1);
			tlpMain.Controls.Add(lbRemote, 0, 0);
			tlpMain.Controls.Add(lbBranch, 0, 5);
			tlpMain.Controls.Add(cbBranch, 0, 6);
			tlpMain.Dock = DockStyle.Fill;
			tlpMain.Location = new System.Drawing.Point(0, 0);
			tlpMain.Margin = new Padding(0);
			tlpMain.Name = "tlpMain";
			tlpMain.RowCount = 11;
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.Size = new System.Drawing.Size(400, 570);
			tlpMain.TabIndex = 13;
			tlpUserAndMail.AutoSize = true;
			tlpUserAndMail.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpUserAndMail.ColumnCount = 2;
			tlpUserAndMail.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tlpUserAndMail.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tlpUserAndMail.Controls.Add(lbUserName, 0, 0);
			tlpUserAndMail.Controls.Add(edUserName, 0, 1);
			tlpUserAndMail.Controls.Add(edMail, 1, 1);
			tlpUserAndMail.Controls.Add(lbMail, 1, 0);
			tlpUserAndMail.Dock = DockStyle.Top;
			tlpUserAndMail.Location = new System.Drawing.Point(0, 457);
			tlpUserAndMail.Margin = new Padding(0);
			tlpUserAndMail.Name = "tlpUserAndMail";
			tlpUserAndMail.RowCount = 2;
			tlpUserAndMail.RowStyles.Add(new RowStyle());
			tlpUserAndMail.RowStyles.Add(new RowStyle());
			tlpUserAndMail.Size = new System.Drawing.Size(400, 45);
			tlpUserAndMail.TabIndex = 14;
			tlpLocal.AutoSize = true;
			tlpLocal.ColumnCount = 2;
			tlpMain.SetColumnSpan(tlpLocal, 2);
			tlpLocal.ColumnStyles.Add(new ColumnStyle());
			tlpLocal.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpLocal.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
			tlpLocal.Controls.Add(edLocal, 1, 0);
			tlpLocal.Controls.Add(chkUseExisting, 0, 0);
			tlpLocal.Dock = DockStyle.Top;
			tlpLocal.Location = new System.Drawing.Point(0, 388);
			tlpLocal.Margin = new Padding(0);
			tlpLocal.Name = "tlpLocal";
			tlpLocal.RowCount = 1;
			tlpLocal.RowStyles.Add(new RowStyle());
			tlpLocal.Size = new System.Drawing.Size(400, 28);
			tlpLocal.TabIndex = 13;
			((Control)edLocal).Dock = DockStyle.Fill;
			((Control)edLocal).Location = new System.Drawing.Point(164, 8);
			((Control)edLocal).Margin = new Padding(4, 8, 0, 0);
			((Control)edLocal).Name = "edLocal";
			((RepositoryItemButtonEdit)edLocal.Properties).Buttons.AddRange(new EditorButton[1] { new EditorButton() });
			((Control)edLocal).Size = new System.Drawing.Size(236, 20);
			((Control)edLocal).TabIndex = 2;
			edLocal.ButtonClick += edLocal_ButtonClick;
			((Control)chkUseExisting).Location = new System.Drawing.Point(0, 8);
			((Control)chkUseExisting).Margin = new Padding(0, 8, 0, 0);
			((Control)chkUseExisting).Name = "chkUseExisting";
			((BaseRepositoryItemCheckEdit)chkUseExisting.Properties).AutoWidth = true;
			((BaseRepositoryItemCheckEdit)chkUseExisting.Properties).Caption = "Use &existing local clone:";
			((Control)chkUseExisting).Size = new System.Drawing.Size(160, 19);
			((Control)chkUseExisting).TabIndex = 1;
			((Control)gbSecurity).AutoSize = true;
			((Control)gbSecurity).Controls.Add(tlpAuthentication);
			((Control)gbSecurity).Dock = DockStyle.Fill;
			((Control)gbSecurity).Location = new System.Drawing.Point(0, 45);
			((Control)gbSecurity).Margin = new Padding(0, 8, 0, 0);
			((Control)gbSecurity).Name = "gbSecurity";
			((Control)gbSecurity).Size = new System.Drawing.Size(400, 343);
			((Control)gbSecurity).TabIndex = 12;
			tlpAuthentication.AutoSize = true;
			tlpAuthentication.ColumnCount = 2;
			tlpAuthentication.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tlpAuthentication.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tlpAuthentication.Controls.Add(lbLogin, 0, 0);
			tlpAuthentication.Controls.Add(lbInsecure, 0, 5);
			tlpAuthentication.Controls.Add(sshOptionsEditor, 0, 6);
			tlpAuthentication.Controls.Add(cbUserName, 0, 1);
			tlpAuthentication.Controls.Add(chkAllowSavingPassword, 0, 4);
			tlpAuthentication.Controls.Add(lbPassword, 1, 0);
			tlpAuthentication.Controls.Add(cbCertificate, 0, 3);
			tlpAuthentication.Controls.Add(edPassword, 1, 1);
			tlpAuthentication.Controls.Add(lbCertificate, 0, 2);
			tlpAuthentication.Dock = DockStyle.Fill;
			tlpAuthentication.Location = new System.Drawing.Point(2, 21);
			tlpAuthentication.Name = "tlpAuthentication";
			tlpAuthentication.RowCount = 7;
			tlpAuthentication.RowStyles.Add(new RowStyle());
			tlpAuthentication.RowStyles.Add(new RowStyle());
			tlpAuthentication.RowStyles.Add(new RowStyle());
			tlpAuthentication.RowStyles.Add(new RowStyle());
			tlpAuthentication.RowStyles.Add(new RowStyle());
			tlpAuthentication.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpAuthentication.RowStyles.Add(new RowStyle());
			tlpAuthentication.Size = new System.Drawing.Size(396, 320);
			tlpAuthentication.TabIndex = 14;
			lbLogin.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			((Control)lbLogin).Location = new System.Drawing.Point(8, 8);
			((Control)lbLogin).Margin = new Padding(8, 8, 0, 0);
			((Control)lbLogin).Name = "lbLogin";
			((Control)lbLogin).Size = new System.Drawing.Size(29, 13);
			((Control)lbLogin).TabIndex = 0;
			((Control)lbLogin).Text = "&Login:";
			((AppearanceObject)lbInsecure.Appearance).TextOptions.HAlignment = HorzAlignment.Center;
			lbInsecure.AutoSizeMode = LabelAutoSizeMode.None;
			tlpAuthentication.SetColumnSpan(lbInsecure, 2);
			((Control)lbInsecure).Dock = DockStyle.Fill;
			((Control)lbInsecure).Location = new System.Drawing.Point(8, 129);
			((Control)lbInsecure).Margin = new Padding(8);
			((Control)lbInsecure).Name = "lbInsecure";
			((Control)lbInsecure).Size = new System.Drawing.Size(380, 80);
			((Control)lbInsecure).TabIndex = 4;
			((Control)lbInsecure).Text = "Using insecure connection";
			((Control)lbInsecure).VisibleChanged += lbInsecure_VisibleChanged;
			sshOptionsEditor.AutoSize = true;
			tlpAuthentication.SetColumnSpan(sshOptionsEditor, 2);
			((Control)sshOptionsEditor).Dock = DockStyle.Fill;
			((Control)sshOptionsEditor).Location = new System.Drawing.Point(8, 225);
			((Control)sshOptionsEditor).Margin = new Padding(8);
			((Control)sshOptionsEditor).Name = "sshOptionsEditor";
			((Control)sshOptionsEditor).Size = new System.Drawing.Size(380, 87);
			((Control)sshOptionsEditor).TabIndex = 3;
			((Control)cbUserName).Dock = DockStyle.Fill;
			((Control)cbUserName).Location = new System.Drawing.Point(8, 25);
			((Control)cbUserName).Margin = new Padding(8, 4, 4, 0);
			((Control)cbUserName).Name = "cbUserName";
			((RepositoryItemButtonEdit)cbUserName.Properties).Buttons.AddRange(new EditorButton[1] { new EditorButton(ButtonPredefines.Combo) });
			((Control)cbUserName).Size = new System.Drawing.Size(186, 20);
			((Control)cbUserName).TabIndex = 1;
			((PopupBaseEdit)cbUserName).QueryPopUp += cbUserName_QueryPopUp;
			((Control)chkAllowSavingPassword).Location = new System.Drawing.Point(4, 102);
			((Control)chkAllowSavingPassword).Margin = new Padding(4, 4, 0, 0);
			((Control)chkAllowSavingPassword).Name = "chkAllowSavingPassword";
			((BaseRepositoryItemCheckEdit)chkAllowSavingPassword.Properties).AutoWidth = true;
			((BaseRepositoryItemCheckEdit)chkAllowSavingPassword.Properties).Caption = "&Allow saving password";
			((Control)chkAllowSavingPassword).Size = new System.Drawing.Size(130, 19);
			((Control)chkAllowSavingPassword).TabIndex = 5;
			((Control)chkAllowSavingPassword).Visible = false;
			lbPassword.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			((Control)lbPassword).Location = new System.Drawing.Point(202, 8);
			((Control)lbPassword).Margin = new Padding(4, 8, 0, 0);
			((Control)lbPassword).Name = "lbPassword";
			((Control)lbPassword).Size = new System.Drawing.Size(50, 13);
			((Control)lbPassword).TabIndex = 2;
			((Control)lbPassword).Text = "&Password:";
			tlpAuthentication.SetColumnSpan(cbCertificate, 2);
			((Control)cbCertificate).Dock = DockStyle.Fill;
			((Control)cbCertificate).Location = new System.Drawing.Point(8, 70);
			((Control)cbCertificate).Margin = new Padding(8, 4, 8, 8);
			((Control)cbCertificate).Name = "cbCertificate";
			((RepositoryItemButtonEdit)cbCertificate.Properties).Buttons.AddRange(new EditorButton[1] { new EditorButton(ButtonPredefines.Combo) });
			((Control)cbCertificate).Size = new System.Drawing.Size(380, 20);
			((Control)cbCertificate).TabIndex = 7;
			((PopupBaseEdit)cbCertificate).QueryPopUp += cbCertificate_QueryPopUp;
			((Control)edPassword).Dock = DockStyle.Fill;
			((Control)edPassword).Location = new System.Drawing.Point(202, 25);
			((Control)edPassword).Margin = new Padding(4, 4, 8, 0);
			((Control)edPassword).Name = "edPassword";
			edPassword.Properties.UseSystemPasswordChar = true;
			((Control)edPassword).Size = new System.Drawing.Size(186, 20);
			((Control)edPassword).TabIndex = 3;
			((Control)lbCertificate).Location = new System.Drawing.Point(8, 53);
			((Control)lbCertificate).Margin = new Padding(8, 8, 0, 0);
			((Control)lbCertificate).Name = "lbCertificate";
			((Control)lbCertificate).Size = new System.Drawing.Size(87, 13);
			((Control)lbCertificate).TabIndex = 6;
			((Control)lbCertificate).Text = "&Client Certificate: ";
			((Control)edRemote).Dock = DockStyle.Top;
			((Control)edRemote).Location = new System.Drawing.Point(0, 17);
			((Control)edRemote).Margin = new Padding(0, 4, 0, 0);
			((Control)edRemote).Name = "edRemote";
			((RepositoryItemButtonEdit)edRemote.Properties).Buttons.AddRange(new EditorButton[1] { new EditorButton(ButtonPredefines.Combo) });
			((Control)edRemote).Size = new System.Drawing.Size(400, 20);
			((Control)edRemote).TabIndex = 3;
			((PopupBaseEdit)edRemote).QueryPopUp += edRemote_QueryPopUp;
			Controls.Add(tlpMain);
			Margin = new Padding(0);
			Name = "RepositoryEditorGit";
			Size = new System.Drawing.Size(400, 570);
			((ISupportInitialize)edRepositoryName.Properties).EndInit();
			((ISupportInitialize)edRepositoryName).EndInit();
			((ISupportInitialize)edMail.Properties).EndInit();
			((ISupportInitialize)edMail).EndInit();
			((ISupportInitialize)edUserName.Properties).EndInit();
			((ISupportInitialize)edUserName).EndInit();
			((ISupportInitialize)cbBranch.Properties).EndInit();
			((ISupportInitialize)cbBranch).EndInit();
			tlpMain.ResumeLayout(performLayout: false);
			tlpMain.PerformLayout();
			tlpUserAndMail.ResumeLayout(performLayout: false);
			tlpUserAndMail.PerformLayout();
			tlpLocal.ResumeLayout(performLayout: false);
			((ISupportInitialize)edLocal.Properties).EndInit();
			((ISupportInitialize)edLocal).EndInit();
			((ISupportInitialize)chkUseExisting.Properties).EndInit();
			((ISupportInitialize)chkUseExisting).EndInit();
			((ISupportInitialize)gbSecurity).EndInit();
			gbSecurity.ResumeLayout(performLayout: false);
			gbSecurity.PerformLayout();
			tlpAuthentication.ResumeLayout(performLayout: false);
			tlpAuthentication.PerformLayout();
			((ISupportInitialize)cbUserName.Properties).EndInit();
			((ISupportInitialize)cbUserName).EndInit();
			((ISupportInitialize)chkAllowSavingPassword.Properties).EndInit();
			((ISupportInitialize)chkAllowSavingPassword).EndInit();
			((ISupportInitialize)cbCertificate.Properties).EndInit();
			((ISupportInitialize)cbCertificate).EndInit();
			((ISupportInitialize)edPassword.Properties).EndInit();
			((ISupportInitialize)edPassword).EndInit();
			((ISupportInitialize)edRemote.Properties).EndInit();
			((ISupportInitialize)edRemote).EndInit();
			ResumeLayout(performLayout: false);
			PerformLayout();
		}

		private void ApplyLocalization()
		{
			((Control)lbUserName).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbUserName_Text;
			((Control)lbRemote).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbRemote_Text;
			((Control)lbRepName).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbRepName_Text;
			((Control)lbBranch).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbBranch_Text;
			((Control)lbMail).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbMail_Text;
			((Control)lbLogin).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbLogin_Text;
			((Control)lbPassword).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbPassword_Text;
			((BaseRepositoryItemCheckEdit)chkAllowSavingPassword.Properties).Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_chkAllowSavingPassword_Properties_Caption;
			((Control)lbInsecure).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbInsecure_Text;
			((BaseRepositoryItemCheckEdit)chkUseExisting.Properties).Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_chkUseExisting_Properties_Caption;
			((Control)lbCertificate).Text = Devart.SytaTor.VersionControlRes.RepositoryEditorGit_lbCertificate_Text;
		}

		/// <summary>
		/// Keeps edRemote and cbBranch enabled exactly when no existing local clone is used; both
		/// always end up with the same value.
		/// </summary>
		private void chkUseExisting_CheckedChanged(object sender, EventArgs e)
		{
			((Control)edRemote).Enabled = (((Control)cbBranch).Enabled = !chkUseExisting.Checked);
		}
	}
}
