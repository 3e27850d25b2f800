/*
 * Provides an options page for outgoing mail (SMTP) settings that works on a "Smtp" option group.
 * LoadToControls opens an edit of the group and fills the editors. ApplyChanges then writes them
 * back and commits, while DiscardChanges closes the edit without saving, so LoadToControls must
 * run first. The inherited loading flag keeps programmatic edits from counting as user choices.
 * While no port has been marked as chosen, turning SSL on or off switches the port between 465 and
 * 25.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
namespace Devart.Shell
{
    public class MailOptionsControl : BaseOptionsControl
    {
        private System.ComponentModel.Container components = null;
        private DevExpress.XtraEditors.LabelControl lbFromAddress;
        private DevExpress.XtraEditors.TextEdit edFromAddress;
        private DevExpress.XtraEditors.TextEdit edSmtpServer;
        private DevExpress.XtraEditors.LabelControl lbSmtpServer;
        private DevExpress.XtraEditors.SpinEdit edPort;
        private DevExpress.XtraEditors.LabelControl lbPort;
        private DevExpress.XtraEditors.SpinEdit edTimeout;
        private DevExpress.XtraEditors.LabelControl lbTimeout;
        private DevExpress.XtraEditors.CheckEdit chkEnableSsl;
        private DevExpress.XtraEditors.CheckEdit chkAuthentication;
        private DevExpress.XtraEditors.XtraPanel pnAuthentication;
        private DevExpress.XtraEditors.TextEdit edName;
        private DevExpress.XtraEditors.LabelControl lbName;
        private DevExpress.XtraEditors.LabelControl lbPassword;
        private DevExpress.XtraEditors.TextEdit edPassword;

        public MailOptionsControl()
        {
            InitializeComponent();
            InitResources();
            // For Russian, the server box narrows by 40 and the port column moves 40 left and
            // grows 40 wider, so its right edge stays put. For example, the server width goes from
            // 196 to 156, Left goes from 210 to 170 and the port width from 82 to 122.
            if (ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase))
            {
                int expand = 40;
                edSmtpServer.Width -= expand;
                // The chain takes lbPort's old Left minus 40 once and gives that value to all
                // three controls.
                lbPort.Left = edPort.Left = chkEnableSsl.Left = lbPort.Left - expand;
                edPort.Width += expand;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public override string HelpKeyword
        {
            get { return CommonHelpKeywords.OptionsEnvironmentMail; }
        }

        public override string OptionGroupId
        {
            get { return "Smtp"; }
        }

        MailOptionGroup smtpOptionGroup;
        bool isDefaultPortSuggested = false;

        public override void LoadToControls()
        {
            // The group kept here is the one ApplyChanges writes into, so ApplyChanges depends on
            // this call having run.
            smtpOptionGroup = (MailOptionGroup)ServiceManager.Options.StartEditGroup("Smtp");

            // The earlier loading value is saved and restored, so filling edPort here does not
            // mark the port as chosen through edPort_ValueChanged, and filling chkEnableSsl does
            // not replace the port.
            bool oldLoading = loading;
            loading = true;
            try
            {
                edFromAddress.Text = smtpOptionGroup.FromAddress;
                edSmtpServer.Text = smtpOptionGroup.SmtpServer;
                edPort.Value = smtpOptionGroup.SmtpPort;
                edTimeout.Value = smtpOptionGroup.SmtpTimeout;
                chkEnableSsl.Checked = smtpOptionGroup.SmtpEnableSsl;
                // The panel is set directly along with the check box, so the name and password
                // boxes match the stored flag.
                pnAuthentication.Enabled = chkAuthentication.Checked = smtpOptionGroup.SmtpRequireAuthentication;
                edName.Text = smtpOptionGroup.SmtpAuthenticationName;
                edPassword.Text = smtpOptionGroup.SmtpAuthenticationPassword;

                // A stored port that differs from the standard one for the stored SSL state (465
                // with SSL, 25 without) counts as a user choice, so toggling SSL will keep it. For
                // example, SSL on with port 443 sets the flag to true.
                isDefaultPortSuggested = smtpOptionGroup.SmtpEnableSsl
                    ? (smtpOptionGroup.SmtpPort != 465)
                    : (smtpOptionGroup.SmtpPort != 25);
            }
            finally
            {
                loading = oldLoading;
            }

            base.LoadToControls();
        }

        public override void ApplyChanges()
        {
            smtpOptionGroup.FromAddress = edFromAddress.Text;
            smtpOptionGroup.SmtpServer = edSmtpServer.Text;
            // The spin editor allows only whole numbers from 1 to 65535, so the cast to int loses
            // nothing.
            smtpOptionGroup.SmtpPort = (int)edPort.Value;
            smtpOptionGroup.SmtpTimeout = (int)edTimeout.Value;
            smtpOptionGroup.SmtpEnableSsl = chkEnableSsl.Checked;
            smtpOptionGroup.SmtpRequireAuthentication = chkAuthentication.Checked;
            smtpOptionGroup.SmtpAuthenticationName = edName.Text;
            smtpOptionGroup.SmtpAuthenticationPassword = edPassword.Text;

            // True commits the edited group.
            ServiceManager.Options.FinishEditGroup("Smtp", true);

            base.ApplyChanges();
        }
        public override void DiscardChanges()
        {
            // The base class is called first here, and the group edit is then closed with false so
            // nothing is saved.
            base.DiscardChanges();

            ServiceManager.Options.FinishEditGroup("Smtp", false);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Fonts are scaled only once the page has a parent, so they are not scaled while the
            // page is detached.
            if (Parent != null)
            {
                PerformFontScaling();
            }
        }

        /// <summary>
        /// Builds the layout, limits the port to 1–65535 and the timeout to 0 or more, and connects
        /// the three change handlers used below.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbFromAddress = new DevExpress.XtraEditors.LabelControl();
            this.edFromAddress = new DevExpress.XtraEditors.TextEdit();
            this.edSmtpServer = new DevExpress.XtraEditors.TextEdit();
            this.lbSmtpServer = new DevExpress.XtraEditors.LabelControl();
            this.edPort = new DevExpress.XtraEditors.SpinEdit();
            this.lbPort = new DevExpress.XtraEditors.LabelControl();
            this.edTimeout = new DevExpress.XtraEditors.SpinEdit();
            this.lbTimeout = new DevExpress.XtraEditors.LabelControl();
            this.edName = new DevExpress.XtraEditors.TextEdit();
            this.lbName = new DevExpress.XtraEditors.LabelControl();
            this.pnAuthentication = new DevExpress.XtraEditors.XtraPanel();
            this.lbPassword = new DevExpress.XtraEditors.LabelControl();
            this.edPassword = new DevExpress.XtraEditors.TextEdit();
            this.chkEnableSsl = new DevExpress.XtraEditors.CheckEdit();
            this.chkAuthentication = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPort.Properties)).BeginInit();
            this.pnAuthentication.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbFromAddress
            // 
            this.lbFromAddress.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbFromAddress.Location = new System.Drawing.Point(8, 8);
            this.lbFromAddress.Name = "lbFromAddress";
            this.lbFromAddress.TabIndex = 0;
            this.lbFromAddress.Text = "&From address:";
            // 
            // edFromAddress
            // 
            this.edFromAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edFromAddress.Location = new System.Drawing.Point(8, 24);
            this.edFromAddress.Name = "edFromAddress";
            this.edFromAddress.Size = new System.Drawing.Size(284, 20);
            this.edFromAddress.TabIndex = 1;
            // 
            // lbSmtpServer
            // 
            this.lbSmtpServer.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbSmtpServer.Location = new System.Drawing.Point(8, 59);
            this.lbSmtpServer.Name = "lbSmtpServer";
            this.lbSmtpServer.TabIndex = 2;
            this.lbSmtpServer.Text = "&SMTP server:";
            // 
            // edSmtpServer
            // 
            this.edSmtpServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edSmtpServer.Location = new System.Drawing.Point(8, 75);
            this.edSmtpServer.Name = "edSmtpServer";
            this.edSmtpServer.Size = new System.Drawing.Size(196, 20);
            this.edSmtpServer.TabIndex = 3;
            // 
            // lbPort
            // 
            this.lbPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbPort.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbPort.Location = new System.Drawing.Point(210, 59);
            this.lbPort.Name = "lbPort";
            this.lbPort.Size = new System.Drawing.Size(29, 13);
            this.lbPort.TabIndex = 4;
            this.lbPort.Text = "&Port:";
            // 
            // edPort
            // 
            this.edPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.edPort.Location = new System.Drawing.Point(210, 75);
            this.edPort.Name = "edPort";
            this.edPort.EditValue = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.edPort.Size = new System.Drawing.Size(82, 20);
            this.edPort.TabIndex = 5;
            this.edPort.ValueChanged += new System.EventHandler(this.edPort_ValueChanged);
            this.edPort.Properties.Appearance.Options.UseTextOptions = true;
            this.edPort.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.edPort.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.edPort.Properties.IsFloatValue = false;
            this.edPort.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.edPort.Properties.Mask.EditMask = "\\d{1,5}";
            this.edPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.edPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbTimeout
            // 
            this.lbTimeout.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbTimeout.Location = new System.Drawing.Point(8, 104);
            this.lbTimeout.Name = "lbTimeout";
            this.lbTimeout.Size = new System.Drawing.Size(97, 13);
            this.lbTimeout.TabIndex = 6;
            this.lbTimeout.Text = "&Timeout (seconds):";
            // 
            // edTimeout
            // 
            this.edTimeout.Location = new System.Drawing.Point(8, 120);
            this.edTimeout.Name = "edTimeout";
            this.edTimeout.Size = new System.Drawing.Size(139, 20);
            this.edTimeout.EditValue = 100;
            this.edTimeout.TabIndex = 7;
            this.edTimeout.Properties.Appearance.Options.UseTextOptions = true;
            this.edTimeout.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.edTimeout.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.edTimeout.Properties.IsFloatValue = false;
            this.edTimeout.Properties.Mask.EditMask = "d";
            this.edTimeout.Properties.MaxValue = new decimal(int.MaxValue);
            this.edTimeout.Properties.MinValue = new decimal(0);
            // 
            // chkEnableSsl
            // 
            this.chkEnableSsl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkEnableSsl.Properties.AutoWidth = true;
            this.chkEnableSsl.Location = new System.Drawing.Point(210, 122);
            this.chkEnableSsl.Name = "chkEnableSsl";
            this.chkEnableSsl.Size = new System.Drawing.Size(82, 17);
            this.chkEnableSsl.TabIndex = 8;
            this.chkEnableSsl.Text = "&Enable SSL";
            this.chkEnableSsl.CheckedChanged += new System.EventHandler(this.chkEnableSsl_CheckedChanged);
            // 
            // chkAuthentication
            // 
            this.chkAuthentication.Location = new System.Drawing.Point(8, 155);
            this.chkAuthentication.Name = "chkAuthentication";
            this.chkAuthentication.Size = new System.Drawing.Size(462, 20);
            this.chkAuthentication.TabIndex = 9;
            this.chkAuthentication.Text = "Requires &authentication";
            this.chkAuthentication.CheckedChanged += new System.EventHandler(this.chkAuthentication_CheckedChanged);
            // 
            // pnAuthentication
            // 
            this.pnAuthentication.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnAuthentication.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pnAuthentication.Controls.Add(this.lbPassword);
            this.pnAuthentication.Controls.Add(this.edPassword);
            this.pnAuthentication.Controls.Add(this.lbName);
            this.pnAuthentication.Controls.Add(this.edName);
            this.pnAuthentication.Location = new System.Drawing.Point(8, 175);
            this.pnAuthentication.Name = "pnAuthentication";
            this.pnAuthentication.Size = new System.Drawing.Size(284, 108);
            this.pnAuthentication.TabIndex = 10;
            this.pnAuthentication.TabStop = false;
            // 
            // lbName
            // 
            this.lbName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbName.Location = new System.Drawing.Point(8, 20);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(38, 13);
            this.lbName.TabIndex = 1;
            this.lbName.Text = "&Name:";
            // 
            // edName
            // 
            this.edName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edName.Location = new System.Drawing.Point(8, 36);
            this.edName.Name = "edName";
            this.edName.Size = new System.Drawing.Size(268, 20);
            this.edName.TabIndex = 2;
            // 
            // lbPassword
            // 
            this.lbPassword.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbPassword.Location = new System.Drawing.Point(8, 64);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(56, 13);
            this.lbPassword.TabIndex = 3;
            this.lbPassword.Text = "Pass&word:";
            // 
            // edPassword
            // 
            this.edPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edPassword.Location = new System.Drawing.Point(8, 80);
            this.edPassword.Name = "edPassword";
            this.edPassword.Properties.PasswordChar = '*';
            this.edPassword.Size = new System.Drawing.Size(268, 20);
            this.edPassword.TabIndex = 4;
            // 
            // MailOptionsControl
            // 
            this.ClientSize = new System.Drawing.Size(300, 286);
            this.Controls.Add(this.chkEnableSsl);
            this.Controls.Add(this.lbFromAddress);
            this.Controls.Add(this.chkAuthentication);
            this.Controls.Add(this.pnAuthentication);
            this.Controls.Add(this.edFromAddress);
            this.Controls.Add(this.edTimeout);
            this.Controls.Add(this.lbSmtpServer);
            this.Controls.Add(this.lbTimeout);
            this.Controls.Add(this.edSmtpServer);
            this.Controls.Add(this.edPort);
            this.Controls.Add(this.lbPort);
            this.Name = "MailOptionsControl";
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPort.Properties)).EndInit();
            this.pnAuthentication.ResumeLayout(false);
            this.pnAuthentication.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the fixed English captions with resource strings, which run before the
        /// constructor's locale check.
        /// </summary>
        void InitResources()
        {
            lbFromAddress.Text = ShellRes.MailOptionsControl_lbFromAddress_Text;
            lbSmtpServer.Text = ShellRes.MailOptionsControl_lbSmtpServer_Text;
            lbPort.Text = ShellRes.MailOptionsControl_lbPort_Text;
            lbTimeout.Text = ShellRes.MailOptionsControl_lbTimeout_Text;
            chkEnableSsl.Text = ShellRes.MailOptionsControl_chkEnableSsl_Text;
            lbName.Text = ShellRes.MailOptionsControl_lbName_Text;
            lbPassword.Text = ShellRes.MailOptionsControl_lbPassword_Text;
            chkAuthentication.Text = ShellRes.MailOptionsControl_chkAuthentication_Text;
        }

        void chkAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            pnAuthentication.Enabled = chkAuthentication.Checked;
        }

        /// <summary>
        /// Any port change made outside loading counts as a user choice, so later SSL toggles leave
        /// that port alone.
        /// </summary>
        private void edPort_ValueChanged(object sender, EventArgs e)
        {
            if (!loading)
            {
                isDefaultPortSuggested = true;
            }
        }

        private void chkEnableSsl_CheckedChanged(object sender, EventArgs e)
        {
            // The port is set under loading so that this automatic change does not itself mark the
            // port as user chosen.
            if (!loading && !isDefaultPortSuggested)
            {
                loading = true;
                try
                {
                    edPort.Value = chkEnableSsl.Checked ? 465 : 25;
                }
                finally
                {
                    loading = false;
                }
            }
        }
    }
}
