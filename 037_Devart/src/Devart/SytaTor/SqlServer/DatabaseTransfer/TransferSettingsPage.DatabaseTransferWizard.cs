using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data.Common;
using System.IO;

using System.Windows.Forms;

using Devart.SytaTor.SqlServer;
using Devart.SytaTor.SqlServer.DatabaseTransfer;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.Utils;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	/// <summary>
	/// Wizard page for the shared folder and the source and target proxy accounts used by the
	/// file-copy jobs. In a database-to-database transfer only the target proxy is used; the shared
	/// folder and source proxy are neither validated, loaded nor saved.
	/// </summary>
	internal class TransferSettingsPage : WizardPage
	{
		private System.Windows.Forms.TableLayoutPanel tlpTopPanel;
		private System.Windows.Forms.TableLayoutPanel tlpProxySettingsPanel;
		private DevExpress.XtraEditors.LabelControl lbSharedFolder;
		private DevExpress.XtraEditors.LabelControl lbWarning;
		private DevExpress.XtraEditors.LabelControl lbImportantInfo;
		private DevExpress.XtraEditors.ButtonEdit edSharedFolder;
		private SettingsControl sourceProxySettingsControl;
		private SettingsControl targetProxySettingsControl;
		private DevExpress.XtraEditors.LabelControl lbError;
		private DevExpress.Utils.Frames.NotePanel notePanel;
		private DatabaseTransferWizard _dbTransferWizard;


		public TransferSettingsPage(IWizard wizard) : base(wizard)
		{
			InitAppearance();
			InitDescription();

			this.lbError.Appearance.Image = ServiceManager.Images.GetImage(20);
			this.lbWarning.Appearance.Image = ServiceManager.Images.GetImage(21);
			this.lbImportantInfo.Appearance.Image = ServiceManager.Images.GetImage(22);

			// The cast throws for any other wizard type, so this page only works inside a
			// DatabaseTransferWizard.
			_dbTransferWizard = ((DatabaseTransferWizard)wizard);
		}

		/// <summary>
		/// A null or empty text hides the error label. The buttons are refreshed each time so their
		/// state follows the current error.
		/// </summary>
		public void UpdateError(string errorText)
		{
			lbError.Visible = !string.IsNullOrEmpty(errorText);
			lbError.Text = errorText;
			UpdateButtons();
		}

		public override void SaveState()
		{
			base.SaveState();

			// The folder text is stored even when the folder is hidden and unused, so it may be
			// empty.
			_settings.SharedFolder = this.edSharedFolder.Text;

			SqlPowerShellProxyAccount sourceAccount = null;
			OSProxyAccount sourceOSAccount = null;
			// When the source controls are unused, both source accounts stay null. Writing them
			// back clears any account stored earlier.
			if (!_dbTransferWizard.IsDatabaseToDatabaseTransfer())
				SaveProxySettings(sourceProxySettingsControl, out sourceAccount, out sourceOSAccount);
			_settings.SourceProxyAccount = sourceAccount;
			_settings.SetSourceOSAccount(sourceOSAccount);

			SqlPowerShellProxyAccount targetAccount = null;
			OSProxyAccount targetOSAccount = null;
			// The target is always saved, because it is used in both transfer modes.
			SaveProxySettings(targetProxySettingsControl, out targetAccount, out targetOSAccount);
			_settings.TargetProxyAccount = targetAccount;
			_settings.SetTargetOSAccount(targetOSAccount);
		}

		protected override void LoadStateInternal(bool firstTime)
		{
			base.LoadStateInternal(firstTime);

			// Settings are read and the controls filled only on the first visit. Later visits keep
			// whatever the user typed and only validate again.
			if (firstTime)
			{
				_settings = _dbTransferWizard.GetTransferSettings();

				// Clears the controls before they are filled, so settings with no account leave
				// them empty rather than at designer defaults.
				InitUIData();

				if (!_dbTransferWizard.IsDatabaseToDatabaseTransfer())
				{
					this.edSharedFolder.Text = _settings.SharedFolder;
					sourceProxySettingsControl.ConnectionSupport = _settings.GetSourceConnectionString();
					// A PowerShell proxy account takes priority. The operating system proxy is
					// loaded only when there is no PowerShell proxy account.
					if (_settings.SourceProxyAccount != null)
					{
						sourceProxySettingsControl.UseProxyAccount = true;
						sourceProxySettingsControl.UserName = _settings.SourceProxyAccount.UserName;
						sourceProxySettingsControl.Password = _settings.SourceProxyAccount.Password;
					}
					else if (_settings.GetSourceOSAccount() != null)
						sourceProxySettingsControl.OperatingSystemProxy = _settings.GetSourceOSAccount().Name;
				}

				targetProxySettingsControl.ConnectionSupport = _settings.GetTargetConnectionString();
				if (_settings.TargetProxyAccount != null)
				{
					targetProxySettingsControl.UseProxyAccount = true;
					targetProxySettingsControl.UserName = _settings.TargetProxyAccount.UserName;
					targetProxySettingsControl.Password = _settings.TargetProxyAccount.Password;
				}
				else if (_settings.GetTargetOSAccount() != null)
					targetProxySettingsControl.OperatingSystemProxy = _settings.GetTargetOSAccount().Name;
			}
			// Runs on every visit, so the error label and buttons match the current input.
			ValidatePage();
		}

		protected override void OnDockChanged(System.EventArgs e)
		{
			base.OnDockChanged(e);
			// The argument is true for a transfer that is not database-to-database, which is when
			// the folder and source panel are shown. Running this on dock change applies it once
			// the page is placed in the wizard.
			ChangePageStyle(!_dbTransferWizard.IsDatabaseToDatabaseTransfer());
		}


		private void InitUIData()
		{
			edSharedFolder.Text = String.Empty;
			sourceProxySettingsControl.ClearUIData();
			targetProxySettingsControl.ClearUIData();
			UpdateError(String.Empty);
		}

		private void ChangePageStyle(bool isDatabaseToDatabase)
		{
			lbWarning.Visible = isDatabaseToDatabase;
			tlpTopPanel.Visible = isDatabaseToDatabase;

			sourceProxySettingsControl.Visible = isDatabaseToDatabase;
			// Hiding the source control alone would leave an empty half. Setting its column to 0%
			// and the target to 100% lets the target fill the row; otherwise the two share 50/50.
			this.tlpProxySettingsPanel.ColumnStyles[0].Width = (isDatabaseToDatabase ? 50 : 0);
			this.tlpProxySettingsPanel.ColumnStyles[1].Width = (isDatabaseToDatabase ? 50 : 100);
		}

		private void ValidatePage()
		{
			// Checks run in order and only the first failure is shown. The folder is checked
			// before user names, and only for transfers that use the shared folder.
			if(!_dbTransferWizard.IsDatabaseToDatabaseTransfer() && !ValidateSharedFolder())
			{
				UpdateError(MsSqlSR.DatabaseTransferError_IvalidSharedFolder);
				return;
			}

			// A user name is required only when the proxy-account option is ticked. The source
			// control counts only when it is in use.
			if((targetProxySettingsControl.UseProxyAccount && string.IsNullOrEmpty(targetProxySettingsControl.UserName))
				|| (!_dbTransferWizard.IsDatabaseToDatabaseTransfer() && sourceProxySettingsControl.UseProxyAccount && string.IsNullOrEmpty(sourceProxySettingsControl.UserName)))
			{
				UpdateError(MsSqlSR.DatabaseTransferError_UserNameIsEmpty);
				return;
			}

			UpdateError(null);
		}

		/// <summary>
		/// Needs at least two non-empty-prefix segments after the leading separators are stripped.
		/// For example, "\\srv\share" becomes "srv\share", which gives 2 parts and passes, while
		/// "\\srv" gives 1 and fails. Path syntax is then checked by the wizard.
		/// </summary>
		private bool ValidateSharedFolder()
		{
			if (string.IsNullOrEmpty(edSharedFolder.Text))
				return false;

			string virtualPath = this.edSharedFolder.Text.TrimStart(Path.DirectorySeparatorChar);
			return virtualPath.Split(Path.DirectorySeparatorChar).Length > 1 && DatabaseTransferWizard.IsValidPath(this.edSharedFolder.Text);

		}

		private void SaveProxySettings(SettingsControl proxySettingsControl, out SqlPowerShellProxyAccount account, out OSProxyAccount OSAaccount)
		{
			account = null;
			OSAaccount = null;
			// A PowerShell proxy wins over an operating system proxy. If the operating system
			// proxy is still the default entry, neither account is created, so the default account
			// is used.
			if (proxySettingsControl.UseProxyAccount)
				account = new SqlPowerShellProxyAccount()
				{
					UserName = proxySettingsControl.UserName,
					Password = proxySettingsControl.Password
				};
			else if (proxySettingsControl.OperatingSystemProxy != MsSqlSR.DatabaseTransfer_OperatingSystemProxyDefaultValue)
				OSAaccount = new OSProxyAccount()
				{
					Name = proxySettingsControl.OperatingSystemProxy,
				};
		}

		/// <summary>
		/// Builds the controls and layout by hand. Layout is suspended while the controls are built
		/// and resumed at the end.
		/// </summary>
		private void InitAppearance()
		{
			this.tlpTopPanel = new System.Windows.Forms.TableLayoutPanel();
			this.lbSharedFolder = new DevExpress.XtraEditors.LabelControl();
			this.edSharedFolder = new DevExpress.XtraEditors.ButtonEdit();
			this.tlpProxySettingsPanel = new System.Windows.Forms.TableLayoutPanel();
			this.sourceProxySettingsControl = new Devart.SytaTor.SqlServer.DatabaseTransfer.SettingsControl();
			this.targetProxySettingsControl = new Devart.SytaTor.SqlServer.DatabaseTransfer.SettingsControl();
			this.lbWarning = new DevExpress.XtraEditors.LabelControl();
			this.lbImportantInfo = new DevExpress.XtraEditors.LabelControl();
			this.notePanel = new DevExpress.Utils.Frames.NotePanel();
			this.lbError = new DevExpress.XtraEditors.LabelControl();
			this.tlpTopPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edSharedFolder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edSharedFolder.Properties)).BeginInit();
			this.tlpProxySettingsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlpTopPanel
			// 
			this.tlpTopPanel.AutoSize = true;
			this.tlpTopPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpTopPanel.ColumnCount = 2;
			this.tlpTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpTopPanel.Controls.Add(this.lbSharedFolder, 0, 0);
			this.tlpTopPanel.Controls.Add(this.edSharedFolder, 1, 0);
			this.tlpTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlpTopPanel.Location = new System.Drawing.Point(0, 0);
			this.tlpTopPanel.Name = "tlpTopPanel";
			this.tlpTopPanel.Padding = new System.Windows.Forms.Padding(8, 8, 8, 0);
			this.tlpTopPanel.RowCount = 1;
			this.tlpTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpTopPanel.Size = new System.Drawing.Size(622, 31);
			this.tlpTopPanel.TabIndex = 4;
			// 
			// lbSharedFolder
			// 
			this.lbSharedFolder.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbSharedFolder.Location = new System.Drawing.Point(8, 12);
			this.lbSharedFolder.Margin = new System.Windows.Forms.Padding(0, 4, 2, 2);
			this.lbSharedFolder.Name = "lbSharedFolder";
			this.lbSharedFolder.Size = new System.Drawing.Size(65, 13);
			this.lbSharedFolder.TabIndex = 1;
			this.lbSharedFolder.Text = "S&hared folder";
			// 
			// edSharedFolder
			// 
			this.edSharedFolder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edSharedFolder.EditValue = "";
			this.edSharedFolder.Location = new System.Drawing.Point(79, 8);
			this.edSharedFolder.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.edSharedFolder.Name = "edSharedFolder";
			this.edSharedFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edSharedFolder.Size = new System.Drawing.Size(508, 20);
			this.edSharedFolder.TabIndex = 2;
			this.edSharedFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(OnFolderButtonClick);
			this.edSharedFolder.TextChanged += new System.EventHandler(OnSharedFolderTextChanged);
			// 
			// tlpProxySettingsPanel
			// 
			this.tlpProxySettingsPanel.AutoSize = true;
			this.tlpProxySettingsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpProxySettingsPanel.ColumnCount = 2;
			this.tlpProxySettingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpProxySettingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpProxySettingsPanel.Controls.Add(this.sourceProxySettingsControl, 0, 0);
			this.tlpProxySettingsPanel.Controls.Add(this.targetProxySettingsControl, 1, 0);
			this.tlpProxySettingsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlpProxySettingsPanel.Location = new System.Drawing.Point(0, 31);
			this.tlpProxySettingsPanel.Name = "tlpProxySettingsPanel";
			this.tlpProxySettingsPanel.Padding = new System.Windows.Forms.Padding(8);
			this.tlpProxySettingsPanel.RowCount = 1;
			this.tlpProxySettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpProxySettingsPanel.Size = new System.Drawing.Size(622, 171);
			this.tlpProxySettingsPanel.TabIndex = 3;
			// 
			// sourceProxySettingsControl
			// 
			this.sourceProxySettingsControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.sourceProxySettingsControl.AutoSize = true;
			this.sourceProxySettingsControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.sourceProxySettingsControl.Caption = "Source proxy settings";
			this.sourceProxySettingsControl.ConnectionSupport = null;
			this.sourceProxySettingsControl.Location = new System.Drawing.Point(8, 8);
			this.sourceProxySettingsControl.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.sourceProxySettingsControl.Name = "sourceProxySettingsControl";
			this.sourceProxySettingsControl.OperatingSystemProxy = "Server Agent Service Account";
			this.sourceProxySettingsControl.RefreshPowerShellProxyOnLoad = true;
			this.sourceProxySettingsControl.Password = "";
			this.sourceProxySettingsControl.Size = new System.Drawing.Size(295, 155);
			this.sourceProxySettingsControl.TabIndex = 0;
			this.sourceProxySettingsControl.UserName = "";
			this.sourceProxySettingsControl.UseProxyAccount = false;
			this.sourceProxySettingsControl.PageChanged += new System.EventHandler(OnProxySettingsChanged);
			// 
			// targetProxySettingsControl
			// 
			this.targetProxySettingsControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.targetProxySettingsControl.AutoSize = true;
			this.targetProxySettingsControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.targetProxySettingsControl.Caption = "Target proxy settings";
			this.targetProxySettingsControl.ConnectionSupport = null;
			this.targetProxySettingsControl.Location = new System.Drawing.Point(311, 8);
			this.targetProxySettingsControl.Margin = new System.Windows.Forms.Padding(0);
			this.targetProxySettingsControl.Name = "targetProxySettingsControl";
			this.targetProxySettingsControl.OperatingSystemProxy = "Server Agent Service Account";
			this.targetProxySettingsControl.RefreshPowerShellProxyOnLoad = true;
			this.targetProxySettingsControl.Password = "";
			this.targetProxySettingsControl.Size = new System.Drawing.Size(303, 155);
			this.targetProxySettingsControl.TabIndex = 1;
			this.targetProxySettingsControl.UserName = "";
			this.targetProxySettingsControl.UseProxyAccount = false;
			this.targetProxySettingsControl.PageChanged += new System.EventHandler(OnProxySettingsChanged);
			// 
			// lbWarning
			// 
			this.lbWarning.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.lbWarning.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lbWarning.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
			this.lbWarning.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbWarning.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbWarning.Location = new System.Drawing.Point(0, 202);
			this.lbWarning.Name = "lbWarning";
			this.lbWarning.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
			this.lbWarning.Size = new System.Drawing.Size(622, 34);
			this.lbWarning.TabIndex = 1;
			this.lbWarning.Text = "Specify a shared directory for file transfer database. Source and Target users mu" +
				"st have access to the specified directory. Provide the Operating System Proxy ac" +
				"count or the Windows account to allow the application to perform file operation" +
				"s.";
			// 
			// lbImportantInfo
			// 
			this.lbImportantInfo.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.lbImportantInfo.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lbImportantInfo.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
			this.lbImportantInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbImportantInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lbImportantInfo.Location = new System.Drawing.Point(0, 246);
			this.lbImportantInfo.Name = "lbImportantInfo";
			this.lbImportantInfo.Padding = new System.Windows.Forms.Padding(8);
			this.lbImportantInfo.ShowToolTips = false;
			this.lbImportantInfo.Size = new System.Drawing.Size(622, 55);
			this.lbImportantInfo.TabIndex = 2;
			this.lbImportantInfo.Text = "The SQL Server Agent job is used to copy and transfer database files. The SQL Ser" +
				"ver Agent job must run under the Windows account with the read/write permission" +
				"s for a folder that contains database files and with permissions to a shared di" +
				"rectory in case of copying between two different PC.";
			// 
			// notePanel
			// 
			this.notePanel.ForeColor = System.Drawing.Color.Black;
			this.notePanel.Location = new System.Drawing.Point(0, 0);
			this.notePanel.Name = "notePanel";
			this.notePanel.Size = new System.Drawing.Size(0, 0);
			this.notePanel.TabIndex = 0;
			this.notePanel.TabStop = false;
			// 
			// lbError
			// 
			this.lbError.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.lbError.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lbError.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
			this.lbError.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbError.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbError.Location = new System.Drawing.Point(0, 236);
			this.lbError.Name = "lbError";
			this.lbError.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
			this.lbError.Size = new System.Drawing.Size(622, 8);
			this.lbError.TabIndex = 0;
			this.lbError.Visible = false;
			// 
			// TransferSettingsPage
			// 
			this.Controls.Add(this.lbError);
			this.Controls.Add(this.lbWarning);
			this.Controls.Add(this.lbImportantInfo);
			this.Controls.Add(this.tlpProxySettingsPanel);
			this.Controls.Add(this.tlpTopPanel);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "TransferSettingsPage";
			this.Size = new System.Drawing.Size(622, 301);
			this.tlpTopPanel.ResumeLayout(false);
			this.tlpTopPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.edSharedFolder.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edSharedFolder)).EndInit();
			this.tlpProxySettingsPanel.ResumeLayout(false);
			this.tlpProxySettingsPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void InitDescription()
		{
			// Replaces the hard-coded designer texts with resource strings, so it must run after
			// InitAppearance.
			this.lbWarning.Text = MsSqlRes.TransferSettingsPage_lbWarning_Text;
			this.lbImportantInfo.Text = MsSqlRes.TransferSettingsPage_lbImportantInfo_Text;

			this.lbSharedFolder.Text = MsSqlRes.TransferSettingsPage_lbSharedFolder_Text;
			sourceProxySettingsControl.Caption = MsSqlRes.TransferSettingsPage_sourceProxySettingsControl_Caption;
			targetProxySettingsControl.Caption = MsSqlRes.TransferSettingsPage_targetProxySettingsControl_Caption;
		}

		private void OnFolderButtonClick(object sender, System.EventArgs e)
		{
			string initialFolder = this.edSharedFolder.Text;
			// The server part is taken before the branch. It is needed both to make the provider
			// and to strip the server from the path given to the dialog.
			string server = SqlNetworkFolderBrowserProvider.GetServerPathPart(initialFolder);

			SqlNetworkFolderBrowserProvider provider;
			// With an empty folder, browsing starts from the source server through its connection.
			// If the connection still fails to open, the dialog is not shown.
			if (String.IsNullOrEmpty(this.edSharedFolder.Text))
			{
				if (!_settings.GetSourceConnectionString().IsOpen)
				{
					_settings.GetSourceConnectionString().Open();
					if (!_settings.GetSourceConnectionString().IsOpen)
						return;
				}

				provider = new SqlNetworkFolderBrowserProvider(_settings.GetSourceConnectionString());
			}
			else
			{
				// A typed path with no server part cannot be browsed, so the user gets an error
				// message.
				if (string.IsNullOrEmpty(server))
					throw new MessageException(String.Format(MsSqlSR.SqlNetworkFolderBrowserProvider_ErrorServerNotFound, this.edSharedFolder.Text));
				provider = new SqlNetworkFolderBrowserProvider(server);
			}

			if (provider.NetworkFolderValid(initialFolder))
				initialFolder = initialFolder.Replace(server, string.Empty);

			using (FolderBrowserForm dlg = new FolderBrowserForm(provider, initialFolder))
				if (dlg.ShowDialog() == DialogResult.OK)
					this.edSharedFolder.Text = dlg.SelectedPath;
		}

		private void OnSharedFolderTextChanged(object sender, System.EventArgs e)
		{
			ValidatePage();
		}

		private void OnProxySettingsChanged(object sender, System.EventArgs e)
		{
			ValidatePage();
		}


		#region Private fields

		private DatabaseTransferSettings _settings;

		#endregion
	}
}
