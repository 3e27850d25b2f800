/*
 * Builds and drives the SQL Server connection editor panel. InitializeComponent creates the
 * General and Advanced tabs and wires each editor to the handlers below, and LocalizeControls
 * swaps in resource texts. The handlers copy edits into connectionStringBuilder and then call
 * RaiseChange. Most handlers return early while isInitializing is set, so loading values into the
 * controls is not treated as a user change. The authentication choice decides whether the login
 * and password fields are editable, and swaps the login text between a saved user name and the
 * Windows user name.
 */
namespace Devart.SytaTor.SqlServer.Connections
{
    using System;
    using System.Windows.Forms;

    partial class SqlDataConnectionEditor
    {
        /// <summary>
        /// Every BeginInit and SuspendLayout near the top is paired with an EndInit or ResumeLayout
        /// at the end, so the editors apply their property values as one batch. Keep these pairs
        /// matched when controls are added or removed.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbDatabase = new DevExpress.XtraEditors.LabelControl();
            this.lbAuthentication = new DevExpress.XtraEditors.LabelControl();
            this.lbServerName = new DevExpress.XtraEditors.LabelControl();
            this.edPassword = new DevExpress.XtraEditors.TextEdit();
            this.lbPassword = new DevExpress.XtraEditors.LabelControl();
            this.edUser = new DevExpress.XtraEditors.ComboBoxEdit();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.lbUser = new DevExpress.XtraEditors.LabelControl();
            this.lbCaption = new DevExpress.XtraEditors.LabelControl();
            this.chkSavePassword = new DevExpress.XtraEditors.CheckEdit();
            this.lbConnectionName = new DevExpress.XtraEditors.LabelControl();
            this.edConnectionName = new DevExpress.XtraEditors.TextEdit();
            this.chkShowAllDatabases = new DevExpress.XtraEditors.CheckEdit();
            this.tcConnectionProps = new DevExpress.XtraTab.XtraTabControl();
            this.tpGeneral = new DevExpress.XtraTab.XtraTabPage();
            this.luServerName = new DevExpress.XtraEditors.CustomTreeListLookUpEdit();
            this.cbAuthentication = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cbDatabase = new Devart.SytaTor.Controls.DatabaseComboBox();
            this.categorySelectorControl = new CategorySelectorControl();
            this.tpAdvanced = new DevExpress.XtraTab.XtraTabPage();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.additionalParametersEditor = new Devart.SytaTor.AdditionalConnectionParamsEditor();
            this.lbConnectTimeout = new DevExpress.XtraEditors.LabelControl();
            this.udConnectTimeout = new DevExpress.XtraEditors.SpinEdit();
            this.chkEncryptConnection = new DevExpress.XtraEditors.CheckEdit();
            this.lbExecTimeout = new DevExpress.XtraEditors.LabelControl();
            this.udExecTimeout = new DevExpress.XtraEditors.SpinEdit();
            this.lbConnectSeconds = new DevExpress.XtraEditors.LabelControl();
            this.lbExecSeconds = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edUser.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSavePassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSavePassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edConnectionName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edConnectionName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowAllDatabases)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowAllDatabases.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tcConnectionProps)).BeginInit();
            this.tcConnectionProps.SuspendLayout();
            this.tpGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.luServerName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.luServerName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAuthentication)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAuthentication.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).BeginInit();
            this.tpAdvanced.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udConnectTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udConnectTimeout.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEncryptConnection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEncryptConnection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udExecTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udExecTimeout.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lbDatabase
            // 
            this.lbDatabase.Location = new System.Drawing.Point(16, 220);
            this.lbDatabase.Name = "lbDatabase";
            this.lbDatabase.Size = new System.Drawing.Size(50, 13);
            this.lbDatabase.TabIndex = 10;
            this.lbDatabase.Text = "&Database:";
            // 
            // lbAuthentication
            // 
            this.lbAuthentication.Location = new System.Drawing.Point(16, 78);
            this.lbAuthentication.Name = "lbAuthentication";
            this.lbAuthentication.Size = new System.Drawing.Size(74, 13);
            this.lbAuthentication.TabIndex = 3;
            this.lbAuthentication.Text = "Auth&entication:";
            // 
            // lbServerName
            // 
            this.lbServerName.Location = new System.Drawing.Point(16, 42);
            this.lbServerName.Name = "lbServerName";
            this.lbServerName.Size = new System.Drawing.Size(36, 13);
            this.lbServerName.TabIndex = 1;
            this.lbServerName.Text = "&Server:";
            this.luServerName.TextChanged += new System.EventHandler(this.luServerName_TextChanged);
            this.luServerName.Validated += new System.EventHandler(this.OnConnectionPropertyValidated);
            // 
            // edPassword
            // 
            this.edPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.edPassword.EditValue = "";
            this.edPassword.Location = new System.Drawing.Point(111, 146);
            this.edPassword.Name = "edPassword";
            this.edPassword.Properties.MaxLength = 128;
            this.edPassword.Properties.UseSystemPasswordChar = true;
            this.edPassword.Size = new System.Drawing.Size(250, 20);
            this.edPassword.TabIndex = 8;
            this.edPassword.TextChanged += new System.EventHandler(this.OnCredentialsChanged);
            // 
            // lbPassword
            // 
            this.lbPassword.Location = new System.Drawing.Point(16, 150);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(50, 13);
            this.lbPassword.TabIndex = 7;
            this.lbPassword.Text = "&Password:";
            // 
            // edUser
            // 
            this.edUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.edUser.EditValue = "";
            this.edUser.Location = new System.Drawing.Point(111, 110);
            this.edUser.MenuManager = this.barManager;
            this.edUser.Name = "edUser";
            this.edUser.Properties.AutoComplete = false;
            this.edUser.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.edUser.Properties.MaxLength = 128;
            this.edUser.Size = new System.Drawing.Size(250, 20);
            this.edUser.TabIndex = 6;
            this.edUser.TextChanged += new System.EventHandler(this.OnCredentialsChanged);
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.AllowQuickCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.MaxItemId = 0;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(380, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 396);
            this.barDockControlBottom.Size = new System.Drawing.Size(380, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 396);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(380, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 396);
            // 
            // lbUser
            // 
            this.lbUser.Location = new System.Drawing.Point(16, 114);
            this.lbUser.Name = "lbUser";
            this.lbUser.Size = new System.Drawing.Size(29, 13);
            this.lbUser.TabIndex = 5;
            this.lbUser.Text = "&Login:";
            // 
            // lbCaption
            // 
            this.lbCaption.Location = new System.Drawing.Point(8, 10);
            this.lbCaption.Name = "lbCaption";
            this.lbCaption.Size = new System.Drawing.Size(208, 13);
            this.lbCaption.TabIndex = 0;
            this.lbCaption.Text = "Specify following to connect to SQL Server:";
            // 
            // chkSavePassword
            // 
            this.chkSavePassword.Location = new System.Drawing.Point(111, 180);
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.Properties.Caption = "&Allow saving password";
            this.chkSavePassword.Size = new System.Drawing.Size(220, 19);
            this.chkSavePassword.TabIndex = 9;
            this.chkSavePassword.CheckedChanged += new System.EventHandler(this.OnPropertyChanged);
            // 
            // lbConnectionName
            // 
            this.lbConnectionName.Location = new System.Drawing.Point(8, 270);
            this.lbConnectionName.Name = "lbConnectionName";
            this.lbConnectionName.Size = new System.Drawing.Size(88, 13);
            this.lbConnectionName.TabIndex = 13;
            this.lbConnectionName.Text = "Connection &Name:";
            // 
            // edConnectionName
            // 
            this.edConnectionName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.edConnectionName.EditValue = "";
            this.edConnectionName.Location = new System.Drawing.Point(8, 287);
            this.edConnectionName.MenuManager = this.barManager;
            this.edConnectionName.Name = "edConnectionName";
            this.edConnectionName.Size = new System.Drawing.Size(354, 20);
            this.edConnectionName.TabIndex = 14;
            this.edConnectionName.TextChanged += new System.EventHandler(this.edConnectionName_TextChanged);
            // 
            // chkShowAllDatabases
            // 
            this.chkShowAllDatabases.Location = new System.Drawing.Point(111, 242);
            this.chkShowAllDatabases.Name = "chkShowAllDatabases";
            this.chkShowAllDatabases.Properties.AutoWidth = true;
            this.chkShowAllDatabases.Properties.Caption = "S&how all databases";
            this.chkShowAllDatabases.Size = new System.Drawing.Size(75, 19);
            this.chkShowAllDatabases.TabIndex = 12;
            this.chkShowAllDatabases.CheckedChanged += new System.EventHandler(this.OnPropertyChanged);
            // 
            // tcConnectionProps
            // 
            this.tcConnectionProps.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tcConnectionProps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcConnectionProps.Location = new System.Drawing.Point(0, 0);
            this.tcConnectionProps.Name = "tcConnectionProps";
            this.tcConnectionProps.SelectedTabPage = this.tpGeneral;
            this.tcConnectionProps.Size = new System.Drawing.Size(380, 396);
            this.tcConnectionProps.TabIndex = 0;
            this.tcConnectionProps.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tpGeneral,
            this.tpAdvanced});
            // 
            // tpGeneral
            // 
            this.tpGeneral.Controls.Add(this.lbCaption);
            this.tpGeneral.Controls.Add(this.lbServerName);
            this.tpGeneral.Controls.Add(this.lbConnectionName);
            this.tpGeneral.Controls.Add(this.lbDatabase);
            this.tpGeneral.Controls.Add(this.lbPassword);
            this.tpGeneral.Controls.Add(this.chkSavePassword);
            this.tpGeneral.Controls.Add(this.chkShowAllDatabases);
            this.tpGeneral.Controls.Add(this.lbUser);
            this.tpGeneral.Controls.Add(this.luServerName);
            this.tpGeneral.Controls.Add(this.cbAuthentication);
            this.tpGeneral.Controls.Add(this.lbAuthentication);
            this.tpGeneral.Controls.Add(this.cbDatabase);
            this.tpGeneral.Controls.Add(this.edPassword);
            this.tpGeneral.Controls.Add(this.edUser);
            this.tpGeneral.Controls.Add(this.edConnectionName);
            this.tpGeneral.Controls.Add(this.categorySelectorControl);
            this.tpGeneral.Name = "tpGeneral";
            this.tpGeneral.Size = new System.Drawing.Size(374, 368);
            this.tpGeneral.TabStop = true;
            this.tpGeneral.Text = "General";
            this.tpGeneral.Tooltip = "General connection properties";
            this.tpGeneral.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.tpGeneral_HelpRequested);
            // 
            // luServerName
            // 
            this.luServerName.AllowDrop = true;
            this.luServerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.luServerName.CanClosePopup = true;
            this.luServerName.EditValue = "";
            this.luServerName.Location = new System.Drawing.Point(111, 38);
            this.luServerName.Name = "luServerName";
            this.luServerName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.luServerName.Properties.MaxLength = 128;
            this.luServerName.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.luServerName.Size = new System.Drawing.Size(250, 20);
            this.luServerName.TabIndex = 2;
            // 
            // cbAuthentication
            // 
            this.cbAuthentication.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbAuthentication.Location = new System.Drawing.Point(111, 74);
            this.cbAuthentication.Name = "cbAuthentication";
            this.cbAuthentication.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbAuthentication.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbAuthentication.Size = new System.Drawing.Size(250, 20);
            this.cbAuthentication.TabIndex = 4;
            this.cbAuthentication.SelectedIndexChanged += new System.EventHandler(this.cbAuthentication_SelectedIndexChanged);
            // 
            // cbDatabase
            // 
            this.cbDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbDatabase.CanBeEmpty = true;
            this.cbDatabase.ForceRefresh = true;
            this.cbDatabase.Initialized = false;
            this.cbDatabase.Location = new System.Drawing.Point(111, 216);
            this.cbDatabase.Name = "cbDatabase";
            this.cbDatabase.ObjectsGetter = null;
            this.cbDatabase.Properties.ActiveItem = "<Refresh...>";
            this.cbDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbDatabase.Properties.Initialized = false;
            this.cbDatabase.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", "<Refresh...>", -1)});
            this.cbDatabase.Properties.MaxLength = 128;
            this.cbDatabase.Size = new System.Drawing.Size(250, 20);
            this.cbDatabase.TabIndex = 11;
            this.cbDatabase.TextChanged += new System.EventHandler(this.cbDatabase_TextChanged);
            this.cbDatabase.Validated += new System.EventHandler(this.OnConnectionPropertyValidated);
            // 
            // categorySelectorControl
            // 
            this.categorySelectorControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.categorySelectorControl.CategoryId = new System.Guid("00000000-0000-0000-0000-000000000000");
            this.categorySelectorControl.EditOprionsPath = null;
            this.categorySelectorControl.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.categorySelectorControl.Location = new System.Drawing.Point(8, 316);
            this.categorySelectorControl.Name = "categorySelectorControl";
            this.categorySelectorControl.ScaleControls = true;
            this.categorySelectorControl.Size = new System.Drawing.Size(354, 42);
            this.categorySelectorControl.TabIndex = 15;
            this.categorySelectorControl.UseCustomActiveControlTracking = false;
            // 
            // tpAdvanced
            // 
            this.tpAdvanced.Controls.Add(this.tableLayoutPanel);
            this.tpAdvanced.Name = "tpAdvanced";
            this.tpAdvanced.Size = new System.Drawing.Size(374, 368);
            this.tpAdvanced.TabStop = true;
            this.tpAdvanced.Text = "Advanced";
            this.tpAdvanced.Tooltip = "Advanced connection properties";
            this.tpAdvanced.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.tpAdvanced_HelpRequested);
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.additionalParametersEditor, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.lbConnectTimeout, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.udConnectTimeout, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.chkEncryptConnection, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.lbExecTimeout, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.udExecTimeout, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.lbConnectSeconds, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.lbExecSeconds, 2, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(8);
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(374, 368);
            this.tableLayoutPanel.TabIndex = 11;
            // 
            // additionalParametersEditor
            // 
            this.tableLayoutPanel.SetColumnSpan(this.additionalParametersEditor, 3);
            this.additionalParametersEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.additionalParametersEditor.Location = new System.Drawing.Point(8, 115);
            this.additionalParametersEditor.Margin = new System.Windows.Forms.Padding(0);
            this.additionalParametersEditor.Name = "additionalParametersEditor";
            this.additionalParametersEditor.Size = new System.Drawing.Size(358, 245);
            this.additionalParametersEditor.TabIndex = 10;
            this.additionalParametersEditor.ParametersChanged += new System.EventHandler(this.OnPropertyChanged);
            this.additionalParametersEditor.ParametersValidated += new System.EventHandler(this.OnConnectionPropertyValidated);
            // 
            // lbConnectTimeout
            // 
            this.lbConnectTimeout.Location = new System.Drawing.Point(8, 10);
            this.lbConnectTimeout.Margin = new System.Windows.Forms.Padding(0, 2, 4, 16);
            this.lbConnectTimeout.Name = "lbConnectTimeout";
            this.lbConnectTimeout.Size = new System.Drawing.Size(97, 13);
            this.lbConnectTimeout.TabIndex = 0;
            this.lbConnectTimeout.Text = "Co&nnection timeout:";
            // 
            // udConnectTimeout
            // 
            this.udConnectTimeout.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.udConnectTimeout.Location = new System.Drawing.Point(109, 8);
            this.udConnectTimeout.Margin = new System.Windows.Forms.Padding(0, 0, 4, 16);
            this.udConnectTimeout.Name = "udConnectTimeout";
            this.udConnectTimeout.Properties.IsFloatValue = false;
            this.udConnectTimeout.Properties.Mask.EditMask = "d";
            this.udConnectTimeout.Properties.MaxValue = new decimal(new int[] {
            7200,
            0,
            0,
            0});
            this.udConnectTimeout.Size = new System.Drawing.Size(40, 20);
            this.udConnectTimeout.TabIndex = 1;
            this.udConnectTimeout.EditValueChanged += new System.EventHandler(this.udConnectTimeout_EditValueChanged);
            // 
            // chkEncryptConnection
            // 
            this.tableLayoutPanel.SetColumnSpan(this.chkEncryptConnection, 3);
            this.chkEncryptConnection.Location = new System.Drawing.Point(8, 80);
            this.chkEncryptConnection.Margin = new System.Windows.Forms.Padding(0, 0, 0, 16);
            this.chkEncryptConnection.Name = "chkEncryptConnection";
            this.chkEncryptConnection.Properties.Caption = "&Encrypt connection";
            this.chkEncryptConnection.Size = new System.Drawing.Size(192, 19);
            this.chkEncryptConnection.TabIndex = 6;
            // 
            // lbExecTimeout
            // 
            this.lbExecTimeout.Location = new System.Drawing.Point(8, 46);
            this.lbExecTimeout.Margin = new System.Windows.Forms.Padding(0, 2, 4, 16);
            this.lbExecTimeout.Name = "lbExecTimeout";
            this.lbExecTimeout.Size = new System.Drawing.Size(82, 13);
            this.lbExecTimeout.TabIndex = 3;
            this.lbExecTimeout.Text = "E&xecute timeout:";
            // 
            // udExecTimeout
            // 
            this.udExecTimeout.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.udExecTimeout.Location = new System.Drawing.Point(109, 44);
            this.udExecTimeout.Margin = new System.Windows.Forms.Padding(0, 0, 4, 16);
            this.udExecTimeout.Name = "udExecTimeout";
            this.udExecTimeout.Properties.IsFloatValue = false;
            this.udExecTimeout.Properties.Mask.EditMask = "d";
            this.udExecTimeout.Properties.MaxValue = new decimal(new int[] {
            7200,
            0,
            0,
            0});
            this.udExecTimeout.Size = new System.Drawing.Size(40, 20);
            this.udExecTimeout.TabIndex = 4;
            this.udExecTimeout.EditValueChanged += new System.EventHandler(this.OnPropertyChanged);
            // 
            // lbConnectSeconds
            // 
            this.lbConnectSeconds.Location = new System.Drawing.Point(153, 10);
            this.lbConnectSeconds.Margin = new System.Windows.Forms.Padding(0, 2, 0, 16);
            this.lbConnectSeconds.Name = "lbConnectSeconds";
            this.lbConnectSeconds.Size = new System.Drawing.Size(39, 13);
            this.lbConnectSeconds.TabIndex = 2;
            this.lbConnectSeconds.Text = "seconds";
            // 
            // lbExecSeconds
            // 
            this.lbExecSeconds.Location = new System.Drawing.Point(153, 46);
            this.lbExecSeconds.Margin = new System.Windows.Forms.Padding(0, 2, 0, 16);
            this.lbExecSeconds.Name = "lbExecSeconds";
            this.lbExecSeconds.Size = new System.Drawing.Size(39, 13);
            this.lbExecSeconds.TabIndex = 5;
            this.lbExecSeconds.Text = "seconds";
            // 
            // SqlDataConnectionEditor
            // 
            this.Controls.Add(this.tcConnectionProps);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SqlDataConnectionEditor";
            this.Size = new System.Drawing.Size(380, 396);
            this.Load += new System.EventHandler(this.SqlDataConnectionEditor_Load);
            this.SizeChanged += new System.EventHandler(this.SqlDataConnectionEditor_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edUser.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSavePassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSavePassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edConnectionName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edConnectionName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowAllDatabases.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowAllDatabases)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tcConnectionProps)).EndInit();
            this.tcConnectionProps.ResumeLayout(false);
            this.tpGeneral.ResumeLayout(false);
            this.tpGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.luServerName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.luServerName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAuthentication.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAuthentication)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbDatabase)).EndInit();
            this.tpAdvanced.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udConnectTimeout.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udConnectTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEncryptConnection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEncryptConnection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udExecTimeout.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udExecTimeout)).EndInit();
            this.ResumeLayout(false);

        }
        
        /// <summary>
        /// Overwrites the literal captions set in InitializeComponent with MsSqlRes resource
        /// strings. It must run after InitializeComponent or the literals would win.
        /// </summary>
        private void LocalizeControls()
        {
            this.lbCaption.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbCaption_Text;
            this.lbServerName.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbServerName_Text;
            this.lbAuthentication.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbAuthentication_Text;
            this.lbUser.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbUser_Text;
            this.lbPassword.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbPassword_Text;
            this.lbDatabase.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbDatabase_Text;
            this.lbConnectionName.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbConnectionName_Text;
            this.lbConnectTimeout.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbConnectTimeout_Text;
            this.lbConnectSeconds.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbConnectSeconds_Text;
            this.lbExecTimeout.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbExecTimeout_Text;
            this.lbExecSeconds.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbExecSeconds_Text;
            this.tpGeneral.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_tpGeneral_Text;
            this.tpAdvanced.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_tpAdvanced_Text;
            this.tpGeneral.Tooltip = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_tpGeneral_Tooltip;
            this.tpAdvanced.Tooltip = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_tpAdvanced_Tooltip;
            this.chkSavePassword.Properties.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_chkSavePassword_Properties_Caption;
            this.chkShowAllDatabases.Properties.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_chkShowAllDatabases_Properties_Caption;
            this.chkEncryptConnection.Properties.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_chkEncryptConnection_Properties_Caption;
        }
        
        private void SqlDataConnectionEditor_SizeChanged(
            object sender,
            System.EventArgs e)
        {
            this.UpdateServerPopupSize();
        }

        private void UpdateServerPopupSize()
        {
            // The popup follows the editor's current width less 3 pixels, with a fixed height; a
            // 250 pixel wide editor gives a 247 by 300 popup.
            this.luServerName.Properties.PopupFormSize = new System.Drawing.Size(this.luServerName.Size.Width - 3, 300);
        }

        private void cbAuthentication_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Captured before the enable states change, so the typed login is stashed only when
            // leaving a mode that had editable credentials. Switching between the two
            // Windows-based modes then never overwrites savedUserName with the Windows user name.
            bool credentialsWereEnabled = this.edUser.Enabled;
            // Only SQL Server authentication and Active Directory password take a login and
            // password; every other item disables them.
            bool credentialsEnabled = this.cbAuthentication.SelectedItem == this.sqlServerAuthenticationItem || this.cbAuthentication.SelectedItem == this.activeDirectoryPasswordItem;
            this.chkSavePassword.Enabled = credentialsEnabled;
            this.edPassword.Enabled = credentialsEnabled;
            this.lbPassword.Enabled = credentialsEnabled;
            this.edUser.Enabled = credentialsEnabled;
            this.lbUser.Enabled = credentialsEnabled;
            // Enable states are still updated during initialization, but the login text and the
            // builder are left as loaded.
            if (this.isInitializing)
            {
                return;
            }

            if (this.cbAuthentication.SelectedItem == this.windowsAuthenticationItem || this.cbAuthentication.SelectedItem == this.activeDirectoryIntegratedItem)
            {
                this.lbUser.Text = Devart.SytaTor.SqlServer.MsSqlSR.SqlDataConnectionEditor_lbUser_WinAuthText;
                if (credentialsWereEnabled)
                {
                    this.savedUserName = this.edUser.Text;
                }

                // Windows-based modes show the current Windows user and clear the password; the
                // other branch restores the login saved earlier.
                this.edUser.Text = this.WindowsUserName;
                this.edPassword.Text = string.Empty;
            }
            else
            {
                this.lbUser.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlDataConnectionEditor_lbUser_Text;
                this.edUser.Text = this.savedUserName;
            }

            // Initialized is reset before the builder is updated, since the new login mode can
            // change what the database list holds.
            this.cbDatabase.Initialized = false;
            this.SaveControlsToBuilder();
            this.RaiseChange();
        }

        private void SqlDataConnectionEditor_Load(object sender, System.EventArgs e)
        {
            // Drops the placeholder items added in InitializeComponent before the server list is
            // loaded.
            this.cbDatabase.Properties.Items.Clear();
            this.LoadServers();
            this.UpdateServerPopupSize();
        }

        private void OnCredentialsChanged(object sender, System.EventArgs e)
        {
            if (this.isInitializing)
            {
                return;
            }

            // The typed database name is kept while the combo is cleared, so a new login or
            // password does not reuse a list fetched with the old credentials.
            string database = this.cbDatabase.Text;
            this.cbDatabase.Clear();
            this.cbDatabase.SetValue(database);
            this.RaiseChange();
        }

        private void OnConnectionPropertyValidated(object sender, System.EventArgs e)
        {
            if (this.isInitializing)
            {
                return;
            }

            try
            {
                this.SaveControlsToBuilder();
                // The name from before the builder update is compared with the validated text of
                // the name box after GenerateDefaultName. Only a difference triggers
                // OnPropertyChanged.
                string oldName = this.dataConnection.Name;
                this.GenerateDefaultName();
                if (string.Compare(
                    oldName,
                    Devart.SytaTor.Utils.ConnectionNameUtils.Validate(this.edConnectionName.Text),
                    System.StringComparison.CurrentCulture) != 0)
                {
                    this.OnPropertyChanged(
                        null,
                        System.EventArgs.Empty);
                }

                this.RaiseChange();
            }
            catch (System.IO.DirectoryNotFoundException)
            {

            }
        }

        private void luServerName_TextChanged(object sender, System.EventArgs e)
        {
            // When text arrives with the caret at position 0, the caret moves to the end; for
            // "srv" it goes from 0 to 3.
            if (this.luServerName.SelectionStart == 0 && !string.IsNullOrEmpty(this.luServerName.Text))
            {
                this.luServerName.SelectionStart = this.luServerName.Text.Length;
            }
        }
        
        private void cbDatabase_TextChanged(object sender, System.EventArgs e)
        {
            if (this.isInitializing)
            {
                return;
            }

            // An empty database name disables "show all databases" and forces it checked, because
            // there is no single database to limit the list to.
            if (this.isDatabaseExplorerAvailable)
            {
                this.chkShowAllDatabases.Enabled = !string.IsNullOrEmpty(this.cbDatabase.Text);
                if (!this.chkShowAllDatabases.Enabled)
                {
                    this.chkShowAllDatabases.Checked = true;
                }
            }

            this.RaiseChange();
        }
        
        private void edConnectionName_TextChanged(object sender, System.EventArgs e)
        {
            if (this.isInitializing)
            {
                return;
            }

            this.OnPropertyChanged(
                sender,
                e);
            this.isNameAutoGenerated = (this.edConnectionName.Text.Length == 0);
            this.nameChangedByUser = true;
            this.RaiseChange();
        }

        private void cbDatabase_VisibleChanged(object sender, System.EventArgs e)
        {
            DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit = (DevExpress.XtraEditors.ComboBoxEdit)sender;
            comboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            // Unsubscribes itself, so the switch to standard text editing happens only on the
            // first visibility change.
            comboBoxEdit.VisibleChanged -= new System.EventHandler(this.cbDatabase_VisibleChanged);
        }
        
        private void udConnectTimeout_EditValueChanged(object sender, System.EventArgs e)
        {
            if (this.isInitializing)
            {
                return;
            }

            // A value of 15 removes the "Connection Timeout" key, so the string carries no
            // explicit timeout. Any other value, for example 30, is written as ConnectTimeout =
            // 30.
            if (this.udConnectTimeout.Value == 15)
            {
                (this.connectionStringBuilder).Remove(
                    "Connection Timeout");
            }
            else
            {
                this.connectionStringBuilder.ConnectTimeout = (int)this.udConnectTimeout.Value;
            }

            this.RaiseChange();
        }

        private void tpAdvanced_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            // Marking the event handled stops F1 from bubbling to a parent's help handler; the
            // General tab below does the same with its own keyword.
            Devart.Shell.ServiceManager.Help.ShowHelpFromF1Keyword(
                Devart.SytaTor.HelpKeywords.ConnectionEditorAdvanced);
            hlpevent.Handled = true;
        }
        
        private void tpGeneral_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            Devart.Shell.ServiceManager.Help.ShowHelpFromF1Keyword(
                Devart.SytaTor.HelpKeywords.ConnectionEditorGeneral);
            hlpevent.Handled = true;
        }
    }
}
