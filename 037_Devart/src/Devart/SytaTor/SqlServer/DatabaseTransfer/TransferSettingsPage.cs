/*
 * Collects a shared folder and source and target proxy settings for a database transfer and stores
 * them in the wizard's TransferDatabasesInfo. When the wizard reports the same server, the folder
 * row, warning and source proxy panel are hidden, the folder check is skipped and the source proxy
 * is stored as null. A reload copies stored values into the controls. Folder edits and proxy
 * user-name validation rerun ValidatePage, which shows at most one error. SaveState turns each
 * control's choice back into a ProxyAccountInfo or OperatingSystemProxy object.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal class TransferSettingsPage : WizardPage
    {
        private TableLayoutPanel _tlpTopPanel;
        private TableLayoutPanel _tlpProxySettingsPanel;
        private LabelControl _lbImportantInfo;
        private LabelControl _lbWarning;
        private LabelControl _lbSharedFolder;
        private TextEdit _edSharedFolder;
        private SimpleButton _btnBrowse;
        private ProxySettingsControl _sourceProxySettingsControl;
        private ProxySettingsControl _targetProxySettingsControl;
        private LabelControl _lbError;
        private TransferWizard _transferWizard;
        private DevExpress.Utils.Frames.NotePanel notePanel;
        private TransferDatabasesInfo _transferInfo;
        
        public TransferSettingsPage(IWizard wizard)
            : base(wizard)
        {
            // InitializeStrings must follow InitializeComponent, because it overwrites the
            // designer's literal texts with resource strings.
            InitializeComponent();
            InitializeStrings();
            _btnBrowse.Text = @"...";
            _lbError.Appearance.Image = ServiceManager.Images.GetImage(20);
            _lbWarning.Appearance.Image = ServiceManager.Images.GetImage(21);
            _lbImportantInfo.Appearance.Image = ServiceManager.Images.GetImage(22);
            // The wizard must be a TransferWizard, or this cast throws.
            _transferWizard = (TransferWizard)wizard;
        }

        public void UpdateStatusPage(string error)
        {
            // A null or empty message hides the label; the wizard buttons are refreshed through
            // UpdateButtons either way.
            _lbError.Visible = !string.IsNullOrEmpty(error);
            _lbError.Text = error;
            UpdateButtons();
        }

        public override void SaveState()
        {
            base.SaveState();

            // The folder text is stored even on the same server, where it is neither shown nor
            // checked.
            _transferInfo.SharedFolder = _edSharedFolder.Text;

            ProxyAccountInfo proxyAccountInfo = null;
            OperatingSystemProxy operatingSystemProxy = null;

            // On the same server the source control is skipped, so both source fields are written
            // as null.
            if (!_transferWizard.IsSameServer)
            {
                SaveProxySettings(_sourceProxySettingsControl, ref proxyAccountInfo, ref operatingSystemProxy);
            }
         
            _transferInfo.SourceProxyAccount = proxyAccountInfo;
            _transferInfo.SourceOperatingSystemProxy = operatingSystemProxy;
            
            // Reset before the target pass: SaveProxySettings assigns only on a match, so without
            // this the source objects would be stored for the target too.
            proxyAccountInfo = null;
            operatingSystemProxy = null;

            SaveProxySettings(_targetProxySettingsControl, ref proxyAccountInfo, ref operatingSystemProxy);

            _transferInfo.TargetProxyAccount = proxyAccountInfo;
            _transferInfo.TargetOperatingSystemProxy = operatingSystemProxy;
        }

        protected override void LoadStateInternal(bool reload)
        {
            base.LoadStateInternal(reload);
            // Controls are refilled only on reload; other passes just revalidate what is already
            // entered.
            if(reload)
            {
                _transferInfo = _transferWizard.TransferInfo;
                // Clearing first keeps values from an earlier load from surviving where the stored
                // info now holds nulls.
                ResetSettings();
                if (!_transferWizard.IsSameServer)
                {
                    _edSharedFolder.Text = _transferInfo.SharedFolder;
                    _sourceProxySettingsControl.ConnectionSupport = _transferInfo.SourceConnection;
                    // A stored Windows account wins over a stored system proxy; with neither, the
                    // control keeps its reset state.
                    if (_transferInfo.SourceProxyAccount != null)
                    {
                        _sourceProxySettingsControl.WindowsAccountChecked = true;
                        _sourceProxySettingsControl.UserName = _transferInfo.SourceProxyAccount.UserName;
                        _sourceProxySettingsControl.Password = _transferInfo.SourceProxyAccount.Password;
                    }
                    else if (_transferInfo.SourceOperatingSystemProxy != null)
                    {
                        _sourceProxySettingsControl.OperatingSystemProxy = _transferInfo.SourceOperatingSystemProxy.Name;
                    }
                }
               
                _targetProxySettingsControl.ConnectionSupport = _transferInfo.TargetConnection;
                if (_transferInfo.TargetProxyAccount != null)
                {
                    _targetProxySettingsControl.WindowsAccountChecked = true;
                    _targetProxySettingsControl.UserName = _transferInfo.TargetProxyAccount.UserName;
                    _targetProxySettingsControl.Password = _transferInfo.TargetProxyAccount.Password;
                }
                else if (_transferInfo.TargetOperatingSystemProxy != null)
                {
                    _targetProxySettingsControl.OperatingSystemProxy = _transferInfo.TargetOperatingSystemProxy.Name;
                }
            }
            // Runs on every load so the error label and buttons match the current values.
            ValidatePage();
        }

        protected override void OnDockChanged(EventArgs e)
        {
            base.OnDockChanged(e);
            // Each dock change reapplies the layout for same-server or cross-server transfer.
            UpdateControls(!_transferWizard.IsSameServer);
        }

        private void ResetSettings()
        {
            _edSharedFolder.Text = string.Empty;
            _sourceProxySettingsControl.ResetControls();
            _targetProxySettingsControl.ResetControls();
            UpdateStatusPage(string.Empty);
        }

        private void UpdateControls(bool visible)
        {
            _lbWarning.Visible = _sourceProxySettingsControl.Visible = _tlpTopPanel.Visible = visible;
            // Both columns are percent-sized: cross-server they split 50/50, on the same server
            // the source column collapses to 0 and the target takes 100.
            _tlpProxySettingsPanel.ColumnStyles[0].Width = visible ?  50 : 0;
            _tlpProxySettingsPanel.ColumnStyles[1].Width = visible ? 50 : 100;
            
        }

        /// <summary>
        /// Checks stop at the first failure: the folder first, and only across servers; then an
        /// empty user name where a Windows account is checked, with the source control considered
        /// only across servers. Passing null clears the error.
        /// </summary>
        private void ValidatePage()
        {
            if (!_transferWizard.IsSameServer && !IsValidSharedFolder())
            {
                UpdateStatusPage(MsSqlSR.DatabaseTransferError_IvalidSharedFolder);
                return;
            }
            if (_targetProxySettingsControl.WindowsAccountChecked && string.IsNullOrEmpty(_targetProxySettingsControl.UserName)
                 || (!_transferWizard.IsSameServer && _sourceProxySettingsControl.WindowsAccountChecked && string.IsNullOrEmpty(_sourceProxySettingsControl.UserName)))
            {
                UpdateStatusPage(MsSqlSR.DatabaseTransferError_UserNameIsEmpty);
                return;
            }
            UpdateStatusPage(null);
        }

        private bool IsValidSharedFolder()
        {
            if (string.IsNullOrEmpty(_edSharedFolder.Text))
            {
                return false;
            }
            // After leading separators are trimmed the path must split into more than one part:
            // \\host\share gives host and share, which passes, while \\host gives one part and
            // fails. TransferWizard.ValidateSharedFolder must then accept it too.
            return _edSharedFolder.Text.TrimStart(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar).Length > 1 && TransferWizard.ValidateSharedFolder(_edSharedFolder.Text);
        }

        /// <summary>
        /// Sets proxyAccountInfo when a Windows account is checked. Otherwise it sets
        /// operatingSystemProxy only if the name differs from the default resource value. In every
        /// other case both ref arguments keep what the caller passed, so callers pass nulls to mean
        /// no proxy.
        /// </summary>
        private void SaveProxySettings(ProxySettingsControl proxyControl, ref ProxyAccountInfo proxyAccountInfo, ref OperatingSystemProxy operatingSystemProxy)
        {
            if (proxyControl.WindowsAccountChecked)
            {
                proxyAccountInfo = new ProxyAccountInfo
                {
                    UserName = proxyControl.UserName,
                    Password = proxyControl.Password
                };
            }
            else if (proxyControl.OperatingSystemProxy != MsSqlSR.DatabaseTransfer_OperatingSystemProxyDefaultValue)
            {
                operatingSystemProxy = new OperatingSystemProxy
                {
                    Name = proxyControl.OperatingSystemProxy
                };
            }
        }

        /// <summary>
        /// Controls are added in reverse of their top-to-bottom order, because WinForms docks the
        /// last-added control first: the folder row lands at y 0, the proxy panel at 31, the
        /// warning at 202 and the error at 236, with the info label at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this._tlpTopPanel = new System.Windows.Forms.TableLayoutPanel();
            this._lbSharedFolder = new DevExpress.XtraEditors.LabelControl();
            this._edSharedFolder = new DevExpress.XtraEditors.TextEdit();
            this._btnBrowse = new DevExpress.XtraEditors.SimpleButton();
            this._tlpProxySettingsPanel = new System.Windows.Forms.TableLayoutPanel();
            this._sourceProxySettingsControl = new ProxySettingsControl();
            this._targetProxySettingsControl = new ProxySettingsControl();
            this._lbWarning = new DevExpress.XtraEditors.LabelControl();
            this._lbImportantInfo = new DevExpress.XtraEditors.LabelControl();
            this.notePanel = new DevExpress.Utils.Frames.NotePanel();
            this._lbError = new DevExpress.XtraEditors.LabelControl();
            this._tlpTopPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._edSharedFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._edSharedFolder.Properties)).BeginInit();
            this._tlpProxySettingsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tlpTopPanel
            // 
            this._tlpTopPanel.AutoSize = true;
            this._tlpTopPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._tlpTopPanel.ColumnCount = 3;
            this._tlpTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tlpTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tlpTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tlpTopPanel.Controls.Add(this._lbSharedFolder, 0, 0);
            this._tlpTopPanel.Controls.Add(this._edSharedFolder, 1, 0);
            this._tlpTopPanel.Controls.Add(this._btnBrowse, 2, 0);
            this._tlpTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._tlpTopPanel.Location = new System.Drawing.Point(0, 0);
            this._tlpTopPanel.Name = "tlpTopPanel";
            this._tlpTopPanel.Padding = new System.Windows.Forms.Padding(8, 8, 8, 0);
            this._tlpTopPanel.RowCount = 1;
            this._tlpTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tlpTopPanel.Size = new System.Drawing.Size(622, 31);
            this._tlpTopPanel.TabIndex = 4;
            // 
            // _lbSharedFolder
            // 
            this._lbSharedFolder.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this._lbSharedFolder.Location = new System.Drawing.Point(8, 12);
            this._lbSharedFolder.Margin = new System.Windows.Forms.Padding(0, 4, 2, 2);
            this._lbSharedFolder.Name = "lbSharedFolder";
            this._lbSharedFolder.Size = new System.Drawing.Size(65, 13);
            this._lbSharedFolder.TabIndex = 1;
            this._lbSharedFolder.Text = "S&hared folder";
            // 
            // _edSharedFolder
            // 
            this._edSharedFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._edSharedFolder.Location = new System.Drawing.Point(79, 8);
            this._edSharedFolder.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this._edSharedFolder.Name = "edSharedFolder";
            this._edSharedFolder.Size = new System.Drawing.Size(508, 20);
            this._edSharedFolder.TabIndex = 2;
            this._edSharedFolder.EditValueChanged += new System.EventHandler(this.edSharedFolder_EditValueChanged);
            // 
            // _btnBrowse
            // 
            this._btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._btnBrowse.Location = new System.Drawing.Point(591, 8);
            this._btnBrowse.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this._btnBrowse.Name = "btnBrowse";
            this._btnBrowse.Size = new System.Drawing.Size(23, 23);
            this._btnBrowse.TabIndex = 3;
            this._btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // _tlpProxySettingsPanel
            // 
            this._tlpProxySettingsPanel.AutoSize = true;
            this._tlpProxySettingsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._tlpProxySettingsPanel.ColumnCount = 2;
            this._tlpProxySettingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tlpProxySettingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tlpProxySettingsPanel.Controls.Add(this._sourceProxySettingsControl, 0, 0);
            this._tlpProxySettingsPanel.Controls.Add(this._targetProxySettingsControl, 1, 0);
            this._tlpProxySettingsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._tlpProxySettingsPanel.Location = new System.Drawing.Point(0, 31);
            this._tlpProxySettingsPanel.Name = "tlpProxySettingsPanel";
            this._tlpProxySettingsPanel.Padding = new System.Windows.Forms.Padding(8);
            this._tlpProxySettingsPanel.RowCount = 1;
            this._tlpProxySettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tlpProxySettingsPanel.Size = new System.Drawing.Size(622, 171);
            this._tlpProxySettingsPanel.TabIndex = 3;
            // 
            // _sourceProxySettingsControl
            // 
            this._sourceProxySettingsControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sourceProxySettingsControl.AutoSize = true;
            this._sourceProxySettingsControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._sourceProxySettingsControl.Caption = "Source proxy settings";
            this._sourceProxySettingsControl.ConnectionSupport = null;
            this._sourceProxySettingsControl.Location = new System.Drawing.Point(8, 8);
            this._sourceProxySettingsControl.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this._sourceProxySettingsControl.Name = "sourceProxySettingsControl";
            this._sourceProxySettingsControl.OperatingSystemProxy = "Server Agent Service Account";
            this._sourceProxySettingsControl.OperatingSystemProxyChecked = true;
            this._sourceProxySettingsControl.Password = "";
            this._sourceProxySettingsControl.Size = new System.Drawing.Size(295, 155);
            this._sourceProxySettingsControl.TabIndex = 0;
            this._sourceProxySettingsControl.UserName = "";
            this._sourceProxySettingsControl.WindowsAccountChecked = false;
            this._sourceProxySettingsControl.ValidateUserName += new System.EventHandler(this.proxySettingsControl_ValidateUserName);
            // 
            // _targetProxySettingsControl
            // 
            this._targetProxySettingsControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._targetProxySettingsControl.AutoSize = true;
            this._targetProxySettingsControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._targetProxySettingsControl.Caption = "Target proxy settings";
            this._targetProxySettingsControl.ConnectionSupport = null;
            this._targetProxySettingsControl.Location = new System.Drawing.Point(311, 8);
            this._targetProxySettingsControl.Margin = new System.Windows.Forms.Padding(0);
            this._targetProxySettingsControl.Name = "targetProxySettingsControl";
            this._targetProxySettingsControl.OperatingSystemProxy = "Server Agent Service Account";
            this._targetProxySettingsControl.OperatingSystemProxyChecked = true;
            this._targetProxySettingsControl.Password = "";
            this._targetProxySettingsControl.Size = new System.Drawing.Size(303, 155);
            this._targetProxySettingsControl.TabIndex = 1;
            this._targetProxySettingsControl.UserName = "";
            this._targetProxySettingsControl.WindowsAccountChecked = false;
            this._targetProxySettingsControl.ValidateUserName += new System.EventHandler(this.proxySettingsControl_ValidateUserName);
            // 
            // _lbWarning
            // 
            this._lbWarning.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this._lbWarning.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._lbWarning.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this._lbWarning.Dock = System.Windows.Forms.DockStyle.Top;
            this._lbWarning.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
            this._lbWarning.Location = new System.Drawing.Point(0, 202);
            this._lbWarning.Name = "lbWarning";
            this._lbWarning.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
            this._lbWarning.Size = new System.Drawing.Size(622, 34);
            this._lbWarning.TabIndex = 1;
            this._lbWarning.Text = "Specify a shared directory for file transfer database. Source and Target users mus" +
                "t have access to the specified directory. Provide the Operating System Proxy acc" +
                "ount or the Windows account to allow the application to perform file operations.";
            // 
            // _lbImportantInfo
            // 
            this._lbImportantInfo.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this._lbImportantInfo.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._lbImportantInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this._lbImportantInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._lbImportantInfo.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop;
            this._lbImportantInfo.Location = new System.Drawing.Point(0, 246);
            this._lbImportantInfo.Name = "lbImportantInfo";
            this._lbImportantInfo.Padding = new System.Windows.Forms.Padding(8);
            this._lbImportantInfo.ShowToolTips = false;
            this._lbImportantInfo.Size = new System.Drawing.Size(622, 55);
            this._lbImportantInfo.TabIndex = 2;
            this._lbImportantInfo.Text = "The SQL Server Agent job is used to copy and transfer database files. The SQL Serv" +
                "er Agent job must run under the Windows account with the read/write permissions " +
                "for a folder that contains database files and with permissions to a shared direc" +
                "tory in case of copying between two different PC.";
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
            // _lbError
            // 
            this._lbError.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this._lbError.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this._lbError.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this._lbError.Dock = System.Windows.Forms.DockStyle.Top;
            this._lbError.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this._lbError.Location = new System.Drawing.Point(0, 236);
            this._lbError.Name = "lbError";
            this._lbError.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
            this._lbError.Size = new System.Drawing.Size(622, 8);
            this._lbError.TabIndex = 0;
            this._lbError.Visible = false;
            // 
            // TransferSettingsPage
            // 
            this.Controls.Add(this._lbError);
            this.Controls.Add(this._lbWarning);
            this.Controls.Add(this._lbImportantInfo);
            this.Controls.Add(this._tlpProxySettingsPanel);
            this.Controls.Add(this._tlpTopPanel);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "TransferSettingsPage";
            this.Size = new System.Drawing.Size(622, 301);
            this._tlpTopPanel.ResumeLayout(false);
            this._tlpTopPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._edSharedFolder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._edSharedFolder)).EndInit();
            this._tlpProxySettingsPanel.ResumeLayout(false);
            this._tlpProxySettingsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        private void InitializeStrings()
        {
            _lbWarning.Text = MsSqlRes.TransferSettingsPage_lbWarning_Text;
            _lbImportantInfo.Text = MsSqlRes.TransferSettingsPage_lbImportantInfo_Text;
            _lbSharedFolder.Text = MsSqlRes.TransferSettingsPage_lbSharedFolder_Text;
            _sourceProxySettingsControl.Caption = MsSqlRes.TransferSettingsPage_sourceProxySettingsControl_Caption;
            _targetProxySettingsControl.Caption = MsSqlRes.TransferSettingsPage_targetProxySettingsControl_Caption;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            SqlNetworkFolderBrowserProvider provider;
            var path = _edSharedFolder.Text;
            var serverPath = SqlNetworkFolderBrowserProvider.GetServerPathPart(path);
            // With an empty box, folders are browsed through the source connection, which is
            // opened if needed; if it still is not open, the click does nothing.
            if (string.IsNullOrEmpty(_edSharedFolder.Text))
            {
                if (!_transferInfo.SourceConnection.IsOpen)
                {
                    _transferInfo.SourceConnection.Open();
                    if (!_transferInfo.SourceConnection.IsOpen)
                        return;
                }
                provider = new SqlNetworkFolderBrowserProvider(_transferInfo.SourceConnection);
            }
            else
            {
                // A typed path with no server part cannot pick a provider, so the text is reported
                // through MessageException.
                if (string.IsNullOrEmpty(serverPath))
                {
                    // incorrect format of shared path
                    throw new MessageException(
                        string.Format(MsSqlSR.SqlNetworkFolderBrowserProvider_ErrorServerNotFound,
                                      _edSharedFolder.Text));
                }
                provider = new SqlNetworkFolderBrowserProvider(serverPath);
            }

            // For a path the provider accepts as a network folder, the server part is removed, so
            // the dialog starts at the folder relative to that server.
            if (provider.NetworkFolderValid(path))
                path = path.Replace(serverPath, string.Empty);

            // The dialog is disposed by the using block, and the box changes only when it closes
            // with OK.
            using (var form = new FolderBrowserForm(provider, path))
            if (form.ShowDialog() == DialogResult.OK)
            {
				_edSharedFolder.Text = form.SelectedPath;
            }
        }

        private void edSharedFolder_EditValueChanged(object sender, EventArgs e)
        {
            // Each folder edit revalidates, so the error label and buttons follow the text as it
            // is typed.
            ValidatePage();
        }

        private void proxySettingsControl_ValidateUserName(object sender, EventArgs e)
        {
            // Both proxy controls share this handler, and ValidatePage checks them both.
            ValidatePage();
        }
    }
}
