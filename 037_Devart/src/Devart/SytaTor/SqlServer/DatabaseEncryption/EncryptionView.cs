/*
 * Presents a database's encryption state and binds its key and encryption options to an
 * EncryptionViewModel. The constructor builds the DevExpress editors, swaps designer captions for
 * resource strings and places a wait control. OnReady then reshapes the grid by EncryptionState,
 * refills the three combo boxes from the model's lists and rebinds each editor, clearing a
 * control's bindings before re-adding them. Bindings write back on every property change, and the
 * re-encrypt checkbox handler keeps the key combo boxes' Enabled in step with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.SqlServer.DatabaseEncryption
{
    /// <summary>
    /// Settings panel for a database's encryption key and encryption switch. Set ViewModel to the
    /// model before OnReady, because OnReady reads the model on every step.
    /// </summary>
    internal class EncryptionView : UserControl, Devart.Shell.Controls.IWaitContainer
    {
        /// <summary>
        /// Backing field for ViewModel; OnReady reads it without a null check.
        /// </summary>
        private EncryptionViewModel model;

        /// <summary>
        /// Assigned once in the constructor and exposed through the WaitControl property.
        /// </summary>
        private Devart.Shell.Controls.WaitControl waitControl;

        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Five columns by seventeen rows; odd rows are spacer rows, and OnReady resizes column 1
        /// and rows 1 and 5 to show or hide the regenerate and re-encrypt options.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

        private DevExpress.XtraEditors.LabelControl lblEncryptionKey;

        private DevExpress.XtraEditors.LabelControl lblEncryptionAlgorithm;

        private DevExpress.XtraEditors.ComboBoxEdit cbeEncryptionAlgorithms;

        private DevExpress.XtraEditors.ComboBoxEdit cbeCertificates;

        private DevExpress.XtraEditors.ComboBoxEdit cbeAsymmetricKeys;

        private DevExpress.XtraEditors.CheckEdit cheUseCertificate;

        private DevExpress.XtraEditors.CheckEdit cheUseAsymmetricKey;

        private DevExpress.XtraEditors.LabelControl lblEncryptionOption;

        private DevExpress.XtraEditors.CheckEdit cheEncryptionEnabled;

        private DevExpress.XtraEditors.CheckEdit cheRegenerate;

        private DevExpress.XtraEditors.CheckEdit cheReencrypt;

        private DevExpress.XtraEditors.LabelControl lblEncryptionStateCaption;

        private System.Windows.Forms.TableLayoutPanel stateTableLayoutPanel;

        private DevExpress.XtraEditors.LabelControl lblEncryptionState;
        /// <summary>
        /// Order matters: the controls must exist before LocalizeComponent overwrites their
        /// captions and before the wait control is placed over this panel.
        /// </summary>
        public EncryptionView()
        {
            InitializeComponent();
            LocalizeComponent();
            WaitControl = Devart.Shell.Controls.WaitControl.PlaceStandardWaitControl(this, CommonServicesSR.PleaseWait);
        }

        /// <summary>
        /// The setter only stores the model; OnReady must run again for a new model's values and
        /// bindings to appear.
        /// </summary>
        public EncryptionViewModel ViewModel
        {
            get { return model; }
            set { model = value; }
        }

        public Devart.Shell.Controls.WaitControl WaitControl
        {
            get { return waitControl; }

            private set { waitControl = value; }
        }

        public void OnReady()
        {
            // With no encryption, the regenerate and re-encrypt checkboxes are hidden and spacer
            // column 1 and rows 1 and 5 drop to 0. Otherwise they return to 16, 8 and 8, and the
            // key header takes the key-options text.
            if (ViewModel.EncryptionState == EncryptionState.NoEncryption)
            {
                tableLayoutPanel.SuspendLayout();
                tableLayoutPanel.ColumnStyles[1].Width = 0;
                tableLayoutPanel.RowStyles[1].Height = 0;
                cheRegenerate.Visible = false;
                tableLayoutPanel.RowStyles[5].Height = 0;
                cheReencrypt.Visible = false;
                tableLayoutPanel.ResumeLayout();
            }
            else
            {
                lblEncryptionKey.Text = MsSqlSR.EncryptionKeyOptions;
                tableLayoutPanel.SuspendLayout();
                tableLayoutPanel.ColumnStyles[1].Width = 16;
                tableLayoutPanel.RowStyles[1].Height = 8;
                cheRegenerate.Visible = true;
                tableLayoutPanel.RowStyles[5].Height = 8;
                cheReencrypt.Visible = true;
                tableLayoutPanel.ResumeLayout();
            }

            // A state not listed here leaves the label's previous text, which is empty on the
            // first call because the designer sets none.
            switch (ViewModel.EncryptionState)
            {
                case EncryptionState.NoEncryption:
                    lblEncryptionState.Text = MsSqlSR.NoEncryption;
                    break;
                case EncryptionState.Unencrypted:
                    lblEncryptionState.Text = MsSqlSR.Unencrypted;
                    break;
                case EncryptionState.EncryptionInProgress:
                    lblEncryptionState.Text = MsSqlSR.EncryptionInProgress;
                    break;
                case EncryptionState.Encrypted:
                    lblEncryptionState.Text = MsSqlSR.Encrypted;
                    break;
                case EncryptionState.KeyChangeInProgress:
                    lblEncryptionState.Text = MsSqlSR.KeyChangeInProgress;
                    break;
                case EncryptionState.DecryptionInProgress:
                    lblEncryptionState.Text = MsSqlSR.DecryptionInProgress;
                    break;
                case EncryptionState.ProtectionChangeInProgress:
                    lblEncryptionState.Text = MsSqlSR.ProtectionChangeInProgress;
                    break;
            }

            // Clearing before refilling stops a repeated OnReady from duplicating entries;
            // BeginInit/EndInit bracket the refill and rebinding.
            cbeEncryptionAlgorithms.Properties.BeginInit();

            cbeEncryptionAlgorithms.Properties.Items.Clear();
            for (int i = 0; i < ViewModel.EncryptionAlgorithms.Count; i++)
            {
                cbeEncryptionAlgorithms.Properties.Items.Add(ViewModel.EncryptionAlgorithms[i]);
            }

            cbeEncryptionAlgorithms.DataBindings.Clear();

            // Formatting is off, and OnPropertyChanged pushes a new selection into
            // SelectedEncryptionAlgorithm at once rather than on validation.
            cbeEncryptionAlgorithms.DataBindings.Add("EditValue", ViewModel, "SelectedEncryptionAlgorithm", false,
                DataSourceUpdateMode.OnPropertyChanged);

            // These blocks test the checkbox's Visible property, set above, rather than
            // EncryptionState directly.
            if (cheRegenerate.Visible)
            {
                lblEncryptionAlgorithm.DataBindings.Clear();
                // The algorithm label and combo are enabled only while regenerate is checked; the
                // combo's bindings were cleared at the Clear call above, so this Enabled binding
                // is not a duplicate.
                lblEncryptionAlgorithm.DataBindings.Add("Enabled", cheRegenerate, "Checked");
                cbeEncryptionAlgorithms.DataBindings.Add("Enabled", cheRegenerate, "Checked");

                cheRegenerate.DataBindings.Clear();
                cheRegenerate.DataBindings.Add("Checked", ViewModel, "RegenerateEncryptionKey", false,
                    DataSourceUpdateMode.OnPropertyChanged);
            }

            cbeEncryptionAlgorithms.Properties.EndInit();

            cbeCertificates.Properties.BeginInit();

            cbeCertificates.Properties.Items.Clear();
            for (int i = 0; i < ViewModel.Certificates.Count; i++)
            {
                cbeCertificates.Properties.Items.Add(ViewModel.Certificates[i]);
            }

            cbeCertificates.DataBindings.Clear();
            // The certificate list is enabled only while its radio option is checked.
            cbeCertificates.DataBindings.Add("Enabled", cheUseCertificate, "Checked");
            cbeCertificates.DataBindings.Add("EditValue", ViewModel, "SelectedCertificate", false, DataSourceUpdateMode.OnPropertyChanged);

            cbeCertificates.Properties.EndInit();

            cbeAsymmetricKeys.Properties.BeginInit();

            cbeAsymmetricKeys.Properties.Items.Clear();
            for (int i = 0; i < ViewModel.AsymmetricKeys.Count; i++)
            {
                cbeAsymmetricKeys.Properties.Items.Add(ViewModel.AsymmetricKeys[i]);
            }

            cbeAsymmetricKeys.DataBindings.Clear();
            cbeAsymmetricKeys.DataBindings.Add("Enabled", cheUseAsymmetricKey, "Checked");
            cbeAsymmetricKeys.DataBindings.Add("EditValue", ViewModel, "SelectedAsymmetricKey", false, DataSourceUpdateMode.OnPropertyChanged);

            cbeAsymmetricKeys.Properties.EndInit();

            // The certificate and asymmetric-key options share radio group 0 in the designer, so
            // checking one unchecks the other, and each writes its state to the model.
            cheUseCertificate.DataBindings.Clear();
            cheUseCertificate.DataBindings.Add("Checked", ViewModel, "UseCertificate", false,
                DataSourceUpdateMode.OnPropertyChanged);

            cheUseAsymmetricKey.DataBindings.Clear();
            cheUseAsymmetricKey.DataBindings.Add("Checked", ViewModel, "UseAsymmetricKey", false,
                DataSourceUpdateMode.OnPropertyChanged);

            cheEncryptionEnabled.DataBindings.Clear();
            cheEncryptionEnabled.DataBindings.Add("Checked", ViewModel, "EnableEncryption", false,
                DataSourceUpdateMode.OnPropertyChanged);

            if (cheReencrypt.Visible)
            {
                // When re-encrypt is shown, both radio options are enabled only while it is
                // checked; their bindings were cleared above, so these Enabled bindings are added
                // once.
                cheUseCertificate.DataBindings.Add("Enabled", cheReencrypt, "Checked");
                cheUseAsymmetricKey.DataBindings.Add("Enabled", cheReencrypt, "Checked");

                cheReencrypt.DataBindings.Clear();
                cheReencrypt.DataBindings.Add("Checked", ViewModel, "ReencryptEncryptionKey", false,
                    DataSourceUpdateMode.OnPropertyChanged);

                // Applies the re-encrypt rule to the key combos once now; later toggles go through
                // cheReencrypt_CheckedChanged.
                UpdateKeyEditorsEnabled();
            }
        }

        /// <summary>
        /// Only the combo of the checked radio follows re-encrypt. For example, with certificate
        /// checked and re-encrypt unchecked, cbeCertificates is disabled even though its binding to
        /// the radio would enable it. With neither radio checked, nothing changes.
        /// </summary>
        private void UpdateKeyEditorsEnabled()
        {
            if (cheUseCertificate.Checked)
            {
                cbeCertificates.Enabled = cheReencrypt.Checked;
            }
            else if (cheUseAsymmetricKey.Checked)
            {
                cbeAsymmetricKeys.Enabled = cheReencrypt.Checked;
            }
        }

        /// <summary>
        /// Wired to cheReencrypt.CheckedChanged in InitializeComponent.
        /// </summary>
        private void cheReencrypt_CheckedChanged(object sender, EventArgs e)
        {
            UpdateKeyEditorsEnabled();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Grid placement: regenerate in row 2, algorithm in row 4, re-encrypt in row 6,
        /// certificate and asymmetric key with their combos in rows 8 and 10, the option caption
        /// and encryption switch in rows 12 and 14, and the state panel in the stretching row 16.
        /// The captions set here are replaced by LocalizeComponent.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblEncryptionKey = new DevExpress.XtraEditors.LabelControl();
            this.lblEncryptionAlgorithm = new DevExpress.XtraEditors.LabelControl();
            this.cbeEncryptionAlgorithms = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cbeCertificates = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cbeAsymmetricKeys = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cheUseCertificate = new DevExpress.XtraEditors.CheckEdit();
            this.cheUseAsymmetricKey = new DevExpress.XtraEditors.CheckEdit();
            this.lblEncryptionOption = new DevExpress.XtraEditors.LabelControl();
            this.cheEncryptionEnabled = new DevExpress.XtraEditors.CheckEdit();
            this.cheRegenerate = new DevExpress.XtraEditors.CheckEdit();
            this.cheReencrypt = new DevExpress.XtraEditors.CheckEdit();
            this.stateTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblEncryptionStateCaption = new DevExpress.XtraEditors.LabelControl();
            this.lblEncryptionState = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbeEncryptionAlgorithms)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeEncryptionAlgorithms.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeCertificates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeCertificates.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeAsymmetricKeys)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeAsymmetricKeys.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheUseCertificate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheUseCertificate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheUseAsymmetricKey)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheUseAsymmetricKey.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheEncryptionEnabled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheEncryptionEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheRegenerate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheRegenerate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheReencrypt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheReencrypt.Properties)).BeginInit();
            this.stateTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.lblEncryptionKey, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.lblEncryptionAlgorithm, 2, 4);
            this.tableLayoutPanel.Controls.Add(this.cbeEncryptionAlgorithms, 4, 4);
            this.tableLayoutPanel.Controls.Add(this.cbeCertificates, 4, 8);
            this.tableLayoutPanel.Controls.Add(this.cbeAsymmetricKeys, 4, 10);
            this.tableLayoutPanel.Controls.Add(this.cheUseCertificate, 2, 8);
            this.tableLayoutPanel.Controls.Add(this.cheUseAsymmetricKey, 2, 10);
            this.tableLayoutPanel.Controls.Add(this.lblEncryptionOption, 0, 12);
            this.tableLayoutPanel.Controls.Add(this.cheEncryptionEnabled, 1, 14);
            this.tableLayoutPanel.Controls.Add(this.cheRegenerate, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.cheReencrypt, 1, 6);
            this.tableLayoutPanel.Controls.Add(this.stateTableLayoutPanel, 0, 16);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(8, 8);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 17;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(534, 292);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // lblEncryptionKey
            // 
            this.lblEncryptionKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.SetColumnSpan(this.lblEncryptionKey, 4);
            this.lblEncryptionKey.Location = new System.Drawing.Point(0, 0);
            this.lblEncryptionKey.Margin = new System.Windows.Forms.Padding(0);
            this.lblEncryptionKey.Name = "lblEncrypionKey";
            this.lblEncryptionKey.Size = new System.Drawing.Size(121, 13);
            this.lblEncryptionKey.TabIndex = 0;
            this.lblEncryptionKey.Text = "Database Encryption Key";
            // 
            // lblEncryptionAlgorithm
            // 
            this.lblEncryptionAlgorithm.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblEncryptionAlgorithm.Location = new System.Drawing.Point(37, 43);
            this.lblEncryptionAlgorithm.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.lblEncryptionAlgorithm.Name = "labelControl2";
            this.lblEncryptionAlgorithm.Size = new System.Drawing.Size(103, 13);
            this.lblEncryptionAlgorithm.TabIndex = 1;
            this.lblEncryptionAlgorithm.Text = "Encryption &Algorithm:";
            // 
            // cbeEncryptionAlgorithms
            // 
            this.cbeEncryptionAlgorithms.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbeEncryptionAlgorithms.Location = new System.Drawing.Point(191, 40);
            this.cbeEncryptionAlgorithms.Margin = new System.Windows.Forms.Padding(0);
            this.cbeEncryptionAlgorithms.Name = "cbeEncryptionAlgorithms";
            this.cbeEncryptionAlgorithms.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeEncryptionAlgorithms.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbeEncryptionAlgorithms.Size = new System.Drawing.Size(343, 20);
            this.cbeEncryptionAlgorithms.TabIndex = 2;
            // 
            // cbeCertificates
            // 
            this.cbeCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbeCertificates.Location = new System.Drawing.Point(191, 87);
            this.cbeCertificates.Margin = new System.Windows.Forms.Padding(0);
            this.cbeCertificates.Name = "cbeCertificates";
            this.cbeCertificates.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeCertificates.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbeCertificates.Size = new System.Drawing.Size(343, 20);
            this.cbeCertificates.TabIndex = 6;
            // 
            // cbeAsymmetricKeys
            // 
            this.cbeAsymmetricKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbeAsymmetricKeys.Location = new System.Drawing.Point(191, 115);
            this.cbeAsymmetricKeys.Margin = new System.Windows.Forms.Padding(0);
            this.cbeAsymmetricKeys.Name = "cbeAsymmetricKeys";
            this.cbeAsymmetricKeys.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeAsymmetricKeys.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbeAsymmetricKeys.Size = new System.Drawing.Size(343, 20);
            this.cbeAsymmetricKeys.TabIndex = 7;
            // 
            // cheUseCertificate
            // 
            this.cheUseCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cheUseCertificate.Location = new System.Drawing.Point(32, 87);
            this.cheUseCertificate.Margin = new System.Windows.Forms.Padding(0);
            this.cheUseCertificate.Name = "cheUseCertificate";
            this.cheUseCertificate.Properties.AutoWidth = true;
            this.cheUseCertificate.Properties.Caption = "Use server &certificate:";
            this.cheUseCertificate.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.cheUseCertificate.Properties.RadioGroupIndex = 0;
            this.cheUseCertificate.Size = new System.Drawing.Size(129, 19);
            this.cheUseCertificate.TabIndex = 3;
            this.cheUseCertificate.TabStop = false;
            // 
            // cheUseAsymmetricKey
            // 
            this.cheUseAsymmetricKey.Location = new System.Drawing.Point(32, 115);
            this.cheUseAsymmetricKey.Margin = new System.Windows.Forms.Padding(0);
            this.cheUseAsymmetricKey.Name = "cheUseAsymmetricKey";
            this.cheUseAsymmetricKey.Properties.AutoWidth = true;
            this.cheUseAsymmetricKey.Properties.Caption = "Use server asymmetric &key:";
            this.cheUseAsymmetricKey.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.cheUseAsymmetricKey.Properties.RadioGroupIndex = 0;
            this.cheUseAsymmetricKey.Size = new System.Drawing.Size(155, 19);
            this.cheUseAsymmetricKey.TabIndex = 5;
            this.cheUseAsymmetricKey.TabStop = false;
            // 
            // lblEncryptionOption
            // 
            this.lblEncryptionOption.Location = new System.Drawing.Point(0, 151);
            this.lblEncryptionOption.Margin = new System.Windows.Forms.Padding(0);
            this.lblEncryptionOption.Name = "labelControl3";
            this.lblEncryptionOption.Size = new System.Drawing.Size(135, 13);
            this.lblEncryptionOption.TabIndex = 8;
            this.lblEncryptionOption.Text = "Database Encryption Option";
            // 
            // cheEncryptionEnabled
            // 
            this.cheEncryptionEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.SetColumnSpan(this.cheEncryptionEnabled, 4);
            this.cheEncryptionEnabled.Location = new System.Drawing.Point(16, 172);
            this.cheEncryptionEnabled.Margin = new System.Windows.Forms.Padding(0);
            this.cheEncryptionEnabled.Name = "cheEncryptionEnabled";
            this.cheEncryptionEnabled.Properties.Caption = "Set Database Encryption &On";
            this.cheEncryptionEnabled.Size = new System.Drawing.Size(518, 19);
            this.cheEncryptionEnabled.TabIndex = 9;
            // 
            // cheRegenerate
            // 
            this.cheRegenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.SetColumnSpan(this.cheRegenerate, 4);
            this.cheRegenerate.Location = new System.Drawing.Point(16, 13);
            this.cheRegenerate.Margin = new System.Windows.Forms.Padding(0);
            this.cheRegenerate.Name = "cheRegenerate";
            this.cheRegenerate.Properties.Caption = "Re&generate Database Encryption Key";
            this.cheRegenerate.Size = new System.Drawing.Size(518, 19);
            this.cheRegenerate.TabIndex = 10;
            // 
            // cheReencrypt
            // 
            this.cheReencrypt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.SetColumnSpan(this.cheReencrypt, 4);
            this.cheReencrypt.Location = new System.Drawing.Point(16, 60);
            this.cheReencrypt.Margin = new System.Windows.Forms.Padding(0);
            this.cheReencrypt.Name = "cheReencrypt";
            this.cheReencrypt.Properties.Caption = "Re-&Encrypt Database Encryption Key";
            this.cheReencrypt.Size = new System.Drawing.Size(518, 19);
            this.cheReencrypt.TabIndex = 11;
            this.cheReencrypt.CheckedChanged += new EventHandler(cheReencrypt_CheckedChanged);
            // 
            // stateTableLayoutPanel
            // 
            this.stateTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.stateTableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.SetColumnSpan(this.stateTableLayoutPanel, 5);
            this.stateTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.stateTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.stateTableLayoutPanel.Controls.Add(this.lblEncryptionStateCaption, 0, 0);
            this.stateTableLayoutPanel.Controls.Add(this.lblEncryptionState, 1, 2);
            this.stateTableLayoutPanel.Location = new System.Drawing.Point(0, 237);
            this.stateTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.stateTableLayoutPanel.Name = "tableLayoutPanel1";
            this.stateTableLayoutPanel.RowCount = 3;
            this.stateTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.stateTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.stateTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.stateTableLayoutPanel.Size = new System.Drawing.Size(534, 55);
            this.stateTableLayoutPanel.TabIndex = 13;
            // 
            // lblEncryptionStateCaption
            // 
            this.lblEncryptionStateCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.lblEncryptionStateCaption.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblEncryptionStateCaption.Location = new System.Drawing.Point(0, 0);
            this.lblEncryptionStateCaption.Margin = new System.Windows.Forms.Padding(0);
            this.lblEncryptionStateCaption.Name = "labelControl4";
            this.lblEncryptionStateCaption.Size = new System.Drawing.Size(151, 13);
            this.lblEncryptionStateCaption.TabIndex = 12;
            this.lblEncryptionStateCaption.Text = "Database Encryption State";
            // 
            // lblEncryptionState
            // 
            this.lblEncryptionState.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblEncryptionState.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lblEncryptionState.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblEncryptionState.Location = new System.Drawing.Point(16, 21);
            this.lblEncryptionState.Margin = new System.Windows.Forms.Padding(0);
            this.lblEncryptionState.Name = "lblEncryptionState";
            this.lblEncryptionState.Size = new System.Drawing.Size(518, 0);
            this.lblEncryptionState.TabIndex = 13;
            // 
            // EncryptionView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "EncryptionView";
            this.Padding = new System.Windows.Forms.Padding(8, 8, 8, 0);
            this.Size = new System.Drawing.Size(550, 300);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbeEncryptionAlgorithms.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeEncryptionAlgorithms)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeCertificates.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeCertificates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeAsymmetricKeys.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbeAsymmetricKeys)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheUseCertificate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheUseCertificate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheUseAsymmetricKey.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheUseAsymmetricKey)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheEncryptionEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheEncryptionEnabled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheRegenerate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheRegenerate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheReencrypt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cheReencrypt)).EndInit();
            this.stateTableLayoutPanel.ResumeLayout(false);
            this.stateTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Sets captions from MsSqlRes; the state label and combo boxes are left alone, and OnReady
        /// may later replace lblEncryptionKey's text for encrypted states.
        /// </summary>
        private void LocalizeComponent()
        {
            this.lblEncryptionKey.Text = MsSqlRes.EncryptionView_lblEncrypionKey_Text;
            this.lblEncryptionAlgorithm.Text = MsSqlRes.EncryptionView_labelControl2_Text;
            this.cheUseCertificate.Properties.Caption = MsSqlRes.EncryptionView_cheUseCertificate_Properties_Caption;
            this.cheUseAsymmetricKey.Properties.Caption = MsSqlRes.EncryptionView_cheUseAsymmetricKey_Properties_Caption;
            this.lblEncryptionOption.Text = MsSqlRes.EncryptionView_labelControl3_Text;
            this.cheEncryptionEnabled.Properties.Caption = MsSqlRes.EncryptionView_cheEncryptionEnabled_Properties_Caption;
            this.cheRegenerate.Properties.Caption = MsSqlRes.EncryptionView_cheRegenerate_Properties_Caption;
            this.cheReencrypt.Properties.Caption = MsSqlRes.EncryptionView_cheReencrypt_Properties_Caption;
            this.lblEncryptionStateCaption.Text = MsSqlRes.EncryptionView_labelControl4_Text;
        }

        /// <summary>
        /// Forwards to Control.Enabled, so disabling through the wait container disables this panel
        /// together with all of its child editors.
        /// </summary>
        bool Devart.Shell.Controls.IWaitContainer.Enabled
        {
            get
            {
                return this.Enabled;
            }
            set
            {
                this.Enabled = value;
            }
        }
    }
}
