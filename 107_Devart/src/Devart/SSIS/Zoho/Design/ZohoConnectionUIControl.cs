/*
 * Builds the Zoho page of the SSIS connection editor on top of ConnectionUIControl by reusing its
 * inherited controls, hiding those Zoho does not use and adding domain, token and time zone
 * inputs. The constructor fills the lists and stacks the visible rows, and the API version combo
 * then switches the token box between a v1 security token and a refresh token. LoadSettings copies
 * stored values into the controls with the updating flag set, so the version handler does not
 * reload during the copy, while time zone picks are written back through SetEntry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Devart.Data.Zoho;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Zoho.Design;

namespace Devart.SSIS.Zoho.Design
{
	internal class ZohoConnectionControl : ConnectionUIControl
    {
        /// <summary>
        /// First entry of the time zone list; choosing it stores an empty "Zoho Time Zone" entry
        /// instead of a zone name.
        /// </summary>
        private const string localTimeZoneStr = "Local time zone";

        private System.ComponentModel.IContainer components;
        private Label lbDomain;
        protected ComboBox DomainComboBox;
        private Label lbSecurityToken;
        protected TextBox SecurityTokenTextBox;
        private Label lbTimeZone;
        private ComboBox cbTimeZone;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: moves and resizes inherited controls, adds the four new controls to
        /// pnlSettings and wires text changes of the domain and token boxes to OnValueChanged; the
        /// constructor later overrides most Top values.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbDomain = new System.Windows.Forms.Label();
            this.DomainComboBox = new System.Windows.Forms.ComboBox();
            this.lbSecurityToken = new System.Windows.Forms.Label();
            this.SecurityTokenTextBox = new System.Windows.Forms.TextBox();
            this.cbTimeZone = new System.Windows.Forms.ComboBox();
            this.lbTimeZone = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.tbAuthorizationCode)).BeginInit();
            this.pnlSettings.SuspendLayout();
            this.SuspendLayout();
            this.tbClientId.Location = new System.Drawing.Point(8, 164);
            this.tbClientSecret.Location = new System.Drawing.Point(8, 189);
            this.lbApiVersion.Location = new System.Drawing.Point(7, 140);
            this.tbProxyServer.Location = new System.Drawing.Point(7, 113);
            this.tbConnectionString.Location = new System.Drawing.Point(0, 277);
            this.tbConnectionString.Size = new System.Drawing.Size(393, 21);
            this.tbAccessToken.Location = new System.Drawing.Point(123, 186);
            this.tbAccessToken.Size = new System.Drawing.Size(261, 21);
            this.lbClientSecret.Location = new System.Drawing.Point(122, 110);
            this.lbClientSecret.Size = new System.Drawing.Size(261, 21);
            this.tbAuthorizationCode.Location = new System.Drawing.Point(123, 162);
            this.tbAuthorizationCode.Size = new System.Drawing.Size(261, 21);
            this.pnlSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSettings.Controls.Add(this.lbTimeZone);
            this.pnlSettings.Controls.Add(this.lbSecurityToken);
            this.pnlSettings.Controls.Add(this.SecurityTokenTextBox);
            this.pnlSettings.Controls.Add(this.cbTimeZone);
            this.pnlSettings.Controls.Add(this.lbDomain);
            this.pnlSettings.Controls.Add(this.DomainComboBox);
            this.pnlSettings.Size = new System.Drawing.Size(393, 254);
            this.pnlSettings.Controls.SetChildIndex(this.DomainComboBox, 0);
            this.pnlSettings.Controls.SetChildIndex(this.lbDomain, 0);
            this.pnlSettings.Controls.SetChildIndex(this.cbRefreshToken, 0);
            this.pnlSettings.Controls.SetChildIndex(this.cbTimeZone, 0);
            this.pnlSettings.Controls.SetChildIndex(this.SecurityTokenTextBox, 0);
            this.pnlSettings.Controls.SetChildIndex(this.lbSecurityToken, 0);
            this.pnlSettings.Controls.SetChildIndex(this.tbClientId, 0);
            this.pnlSettings.Controls.SetChildIndex(this.tbClientSecret, 0);
            this.pnlSettings.Controls.SetChildIndex(this.tbProxyServer, 0);
            this.pnlSettings.Controls.SetChildIndex(this.lbClientSecret, 0);
            this.pnlSettings.Controls.SetChildIndex(this.tbAccessToken, 0);
            this.pnlSettings.Controls.SetChildIndex(this.lbApiVersion, 0);
            this.pnlSettings.Controls.SetChildIndex(this.cbSecurityToken, 0);
            this.pnlSettings.Controls.SetChildIndex(this.tbAuthorizationCode, 0);
            this.pnlSettings.Controls.SetChildIndex(this.cbPersistSecurityInfo, 0);
            this.pnlSettings.Controls.SetChildIndex(this.tbRedirectUri, 0);
            this.pnlSettings.Controls.SetChildIndex(this.tbProxyPassword, 0);
            this.pnlSettings.Controls.SetChildIndex(this.lbTimeZone, 0);
            this.lbConnectionString.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbConnectionString.Location = new System.Drawing.Point(0, 261);
            this.tbProxyPassword.Location = new System.Drawing.Point(123, 214);
            this.tbProxyPassword.Size = new System.Drawing.Size(261, 21);
            this.tbRedirectUri.Location = new System.Drawing.Point(8, 217);
            this.cbPersistSecurityInfo.Location = new System.Drawing.Point(123, 85);
            this.cbSecurityToken.Location = new System.Drawing.Point(122, 137);
            this.cbSecurityToken.Size = new System.Drawing.Size(261, 21);
            this.cbRefreshToken.Location = new System.Drawing.Point(122, 130);
            this.lbDomain.AutoSize = true;
            this.lbDomain.Location = new System.Drawing.Point(7, 27);
            this.lbDomain.Name = "lbDomain";
            this.lbDomain.Size = new System.Drawing.Size(42, 13);
            this.lbDomain.TabIndex = 1;
            this.lbDomain.Text = "&Domain";
            this.DomainComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DomainComboBox.Location = new System.Drawing.Point(122, 24);
            this.DomainComboBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.DomainComboBox.Name = "cbDomain";
            this.DomainComboBox.Size = new System.Drawing.Size(261, 21);
            this.DomainComboBox.TabIndex = 2;
            this.DomainComboBox.Tag = "Domain";
            this.DomainComboBox.TextChanged += new System.EventHandler(this.OnValueChanged);
            this.lbSecurityToken.AutoSize = true;
            this.lbSecurityToken.Location = new System.Drawing.Point(7, 57);
            this.lbSecurityToken.Name = "lbSecurityToken";
            this.lbSecurityToken.Size = new System.Drawing.Size(109, 13);
            this.lbSecurityToken.TabIndex = 3;
            this.lbSecurityToken.Text = "Authent&ication Token";
            this.SecurityTokenTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SecurityTokenTextBox.Location = new System.Drawing.Point(122, 54);
            this.SecurityTokenTextBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.SecurityTokenTextBox.Name = "tbSecurityToken";
            this.SecurityTokenTextBox.PasswordChar = '*';
            this.SecurityTokenTextBox.Size = new System.Drawing.Size(261, 21);
            this.SecurityTokenTextBox.TabIndex = 4;
            this.SecurityTokenTextBox.Tag = "Security Token";
            this.SecurityTokenTextBox.TextChanged += new System.EventHandler(this.OnValueChanged);
            this.cbTimeZone.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbTimeZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTimeZone.FormattingEnabled = true;
            this.cbTimeZone.Location = new System.Drawing.Point(122, 84);
            this.cbTimeZone.MaxDropDownItems = 20;
            this.cbTimeZone.Name = "cbTimeZone";
            this.cbTimeZone.Size = new System.Drawing.Size(261, 21);
            this.cbTimeZone.TabIndex = 6;
            this.cbTimeZone.SelectedIndexChanged += new System.EventHandler(this.cbTimeZone_SelectedIndexChanged);
            this.lbTimeZone.AutoSize = true;
            this.lbTimeZone.Location = new System.Drawing.Point(8, 87);
            this.lbTimeZone.Name = "lbTimeZone";
            this.lbTimeZone.Size = new System.Drawing.Size(80, 13);
            this.lbTimeZone.TabIndex = 5;
            this.lbTimeZone.Text = "&Zoho time zone";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ZohoConnectionUIControl";
            this.Size = new System.Drawing.Size(399, 313);
            ((System.ComponentModel.ISupportInitialize)(this.tbAuthorizationCode)).EndInit();
            this.pnlSettings.ResumeLayout(false);
            this.pnlSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public ZohoConnectionControl()
            : base(ZohoConnectionManagerInfo.Instance)
        {
            // Must run first, because InitializeTimeZones and the lines below use the controls
            // created here.
            InitializeComponent();
            InitializeTimeZones();
            DomainComboBox.Items.Add("crm.zoho.com");
            DomainComboBox.Items.Add("crm.zoho.eu");
            DomainComboBox.Items.Add("crm.zoho.com.cn");
            DomainComboBox.SelectedIndex = 0;
            lbApiVersion.Text = "API Version";
            // The inherited cbSecurityToken combo is reused as the API version picker holding v1
            // and v2.
            cbSecurityToken.Tag = "API Version";
            cbSecurityToken.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSecurityToken.Items.Add(ZohoAPIVersion.v1.ToString());
            cbSecurityToken.Items.Add(ZohoAPIVersion.v2.ToString());
            cbSecurityToken.SelectedIndexChanged += new EventHandler(cbSecurityToken_SelectedIndexChanged);
            cbRefreshToken.Visible = true;
            // Hides the inherited OAuth client and proxy inputs.
            tbClientId.Visible = false;
            tbAuthorizationCode.Visible = false;
            tbRedirectUri.Visible = false;
            tbProxyPassword.Visible = false;
            tbProxyServer.Visible = false;
            lbClientSecret.Visible = false;
            tbClientSecret.Visible = false;
            tbAccessToken.Visible = false;
            // Rows sit 33 pixels apart: labels at 27, 60, 93 and 126, inputs at 21, 54, 87 and
            // 120, and cbRefreshToken at 153, with 165 passed to ModifyLayoutSize.
            int h = 33;
            lbApiVersion.Top = 27;
            cbSecurityToken.Top = 21;
            lbDomain.Top = lbApiVersion.Top + h; 
            DomainComboBox.Top = cbSecurityToken.Top + h; 
            lbSecurityToken.Top = lbDomain.Top + h; 
            SecurityTokenTextBox.Top = DomainComboBox.Top + h; 
            lbTimeZone.Top = lbSecurityToken.Top + h;
            cbTimeZone.Top = SecurityTokenTextBox.Top + h;
            cbRefreshToken.Top = cbTimeZone.Top + h;
            ModifyLayoutSize(h * 5); 
        }

        
        /// <summary>
        /// v1 labels the box as a security token and enables the time zone; any other version
        /// labels it as a refresh token, enables cbRefreshToken and disables the time zone.
        /// </summary>
        void cbSecurityToken_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbSecurityToken.Text == ZohoAPIVersion.v1.ToString())
            {
                lbSecurityToken.Text = "&Security Token";
                SecurityTokenTextBox.Tag = "Security Token";
                tbAccessToken.ReadOnly = false;
                cbRefreshToken.Enabled = false;
                cbTimeZone.Enabled = true;
            }
            else
            {
                lbSecurityToken.Text = "&Refresh Token";
                SecurityTokenTextBox.Tag = "Refresh Token";
                tbAccessToken.ReadOnly = true;
                cbRefreshToken.Enabled = true;
                cbTimeZone.Enabled = false;
            }

            // Outside LoadSettings, reloads so the box shows the token stored for the newly chosen
            // version.
            if (!updating)
                LoadSettings();
        }

        protected void OnValueChanged(object sender, EventArgs e)
        {
            OnTextChanged(sender, e);
        }

        public override void LoadSettings()
        {
            updating = true;
            try
            {
                // A missing entry gives false; a stored value Boolean.Parse cannot read throws.
                cbPersistSecurityInfo.Checked = (UIConnection()["Persist Security Info"] != null) && Boolean.Parse(UIConnection()["Persist Security Info"].ToString());
                DomainComboBox.Text = UIConnection()["Domain"] == null ? string.Empty : UIConnection()["Domain"].ToString();
                // A missing API Version defaults to v1; setting Text can fire the version handler,
                // which only relabels because updating is set.
                cbSecurityToken.Text = UIConnection()["API Version"] == null ? ZohoAPIVersion.v1.ToString() : UIConnection()["API Version"].ToString();
                if (cbSecurityToken.Text == ZohoAPIVersion.v1.ToString())
                {
                    SecurityTokenTextBox.Text = UIConnection()["Security Token"] == null ? string.Empty : UIConnection()["Security Token"].ToString();
                    // setup timeZone
                    var zTzStr = UIConnection()["Zoho Time Zone"] as string;
                    if (!string.IsNullOrEmpty(zTzStr))
                    {
                        // Matches the stored name against DisplayName, Id or StandardName of the
                        // system zones, since the time zone handler saves StandardName.
                        var zTz = TimeZoneInfo.GetSystemTimeZones().Cast<TimeZoneInfo>().Where(x => x.DisplayName == zTzStr || x.Id == zTzStr || x.StandardName == zTzStr).FirstOrDefault();
                        if (zTz != null)
                        {
                            // look for match
                            var indexOf = cbTimeZone.Items.IndexOf(zTz);
                            cbTimeZone.SelectedIndex = indexOf;
                        }
                    }
                }
                else
                {
                    SecurityTokenTextBox.Text = UIConnection()["Refresh Token"] == null ? string.Empty : UIConnection()["Refresh Token"].ToString();
                }

                tbConnectionString.Text = ConnectionString();
            }
            finally 
            {
                // Reset in finally so a parse failure above does not leave the version handler
                // permanently suppressed.
                updating = false; 
            }
        }

        private void InitializeTimeZones()
        {
            cbTimeZone.Items.Add(localTimeZoneStr);
            // Already fires the selection handler, which stores an empty "Zoho Time Zone" entry
            // before the system zones are appended.
            cbTimeZone.SelectedIndex = 0;
            foreach (var tz in TimeZoneInfo.GetSystemTimeZones())
                cbTimeZone.Items.Add(tz);
        }

        private void cbTimeZone_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Items hold either the local-time string or TimeZoneInfo objects; a zone is saved by
            // StandardName, local time as an empty entry.
            var selectedValue = cbTimeZone.Items[cbTimeZone.SelectedIndex];
            if (selectedValue is TimeZoneInfo)
            {
                var selectedTz = (TimeZoneInfo)selectedValue;
                SetEntry("Zoho Time Zone", selectedTz.StandardName);
            }
            else if ((selectedValue is string) && (string)selectedValue == localTimeZoneStr)
            {
                SetEntry("Zoho Time Zone", string.Empty);
            }
            else
                throw new InvalidOperationException();
        }
    }
}
