/*
 * Shows and edits a MySQL user's SSL authentication mode and its X509 issuer, subject and cipher
 * values. LoadToControlsInternal fills the controls from a MySqlUser, and the combo box and memo
 * handlers then write each change straight back to LocalObject and set WasChanged, skipping both
 * while Loading is set. The combo box index is cast to and from Authentications, so the items
 * added in the constructor must stay in enum order. Before changes are applied, Specified mode
 * with all three values empty is rejected; after they are applied, the three values are cleared
 * for any other mode.
 */
#pragma warning disable 1591

namespace Devart.SytaTor.Security.UI.MySql
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Devart.SytaTor.Security;
    using Devart.SytaTor.Security.MySql;
    using Devart.SytaTor.Utils;
    using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.DbObjects.MySql;  

    using Devart.Shell.Common;
    using Devart.Shell;
    using c = Devart.Shell.Common.Utils.MiscUtils;
    using Devart.SytaTor.MySql;
    using Devart.SytaTor.UI;

    using DevExpress.XtraEditors;

    
    /// <summary>
    /// Represents Secure Socket Layer (<see cref="SecurityEditorPage"/>) properties page
    /// </summary>
    internal class MySqlUserSSLEditorPage : SecurityEditorPage
    {
        /// <summary>
        /// Places labels at left 16 and editors at left 104, with each label and memo pair 64
        /// pixels below the previous one, and wires the change handlers that push edits into the
        /// user object.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbAuthentication = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbAuthentication = new DevExpress.XtraEditors.LabelControl();
            this.lbIssuer = new DevExpress.XtraEditors.LabelControl();
            this.lbSubject = new DevExpress.XtraEditors.LabelControl();
            this.lbCipher = new DevExpress.XtraEditors.LabelControl();
            this.edIssuer = new DevExpress.XtraEditors.MemoEdit();
            this.edSubject = new DevExpress.XtraEditors.MemoEdit();
            this.edCipher = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAuthentication.Properties)).BeginInit();
            this.SuspendLayout();
            //
            // lbAuthentication
            //
            this.lbAuthentication.AutoSize = true;
            this.lbAuthentication.Location = new System.Drawing.Point(16, 12);
            this.lbAuthentication.Name = "lbAuthentication";
            this.lbAuthentication.Size = new System.Drawing.Size(79, 16);
            this.lbAuthentication.TabIndex = 0;
            this.lbAuthentication.Text = "&Authentication:";

            //
            // cbAuthentication
            //
            this.cbAuthentication.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbAuthentication.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;            
            this.cbAuthentication.Location = new System.Drawing.Point(104, 8);
            this.cbAuthentication.Name = "cbAuthentication";
            this.cbAuthentication.Size = new System.Drawing.Size(175, 21);
            this.cbAuthentication.TabIndex = 1;
            this.cbAuthentication.SelectedIndexChanged += new System.EventHandler(this.cbAuthentication_SelectedIndexChanged);

            //
            // lbIssuer
            //
            this.lbIssuer.AutoSize = true;
            this.lbIssuer.Location = new System.Drawing.Point(16, 44);
            this.lbIssuer.Name = "lbIssuer";
            this.lbIssuer.Text = "&Issuer:";
            this.lbIssuer.TabIndex = 2;

            //
            // edIssuer
            //
            this.edIssuer.Location = new System.Drawing.Point(104, 40);
            this.edIssuer.Name = "edIssuer";
            this.edIssuer.Size = new System.Drawing.Size(175-7, 52);
            this.edIssuer.TabIndex = 3;            
            this.edIssuer.Text = "";
            this.edIssuer.TextChanged += new System.EventHandler(this.edIssuer_TextChanged);

            //
            // lbSubject
            //
            this.lbSubject.AutoSize = true;
            this.lbSubject.Location = new System.Drawing.Point(16, 44 + 64);
            this.lbSubject.Name = "lbSubject";
            this.lbSubject.Text = "&Subject:";
            this.lbSubject.TabIndex = 4;
            
            //
            // edSubject
            //
            this.edSubject.Location = new System.Drawing.Point(104, 40 + 64);
            this.edSubject.Name = "edSubject";
            this.edSubject.Size = new System.Drawing.Size(175-7, 52);
            this.edSubject.TabIndex = 5;            
            this.edSubject.Text = "";
            this.edSubject.TextChanged += new System.EventHandler(this.edSubject_TextChanged);

            //
            // lbCipher
            //
            this.lbCipher.AutoSize = true;
            this.lbCipher.Location = new System.Drawing.Point(16, 44 + 128);
            this.lbCipher.Name = "lbCipher";
            this.lbCipher.Text = "&Cipher:";
            this.lbCipher.TabIndex = 6;

            //
            // edCipher
            //
            this.edCipher.Location = new System.Drawing.Point(104, 40 + 128);
            this.edCipher.Name = "edCipher";
            this.edCipher.Size = new System.Drawing.Size(175-7, 52);
            this.edCipher.TabIndex = 7;            
            this.edCipher.Text = "";
            this.edCipher.TextChanged += new System.EventHandler(this.edCipher_TextChanged);

            //
            // Secure Socket Layer Properties Page
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.cbAuthentication);
            this.Controls.Add(this.edIssuer);
            this.Controls.Add(this.edSubject);
            this.Controls.Add(this.edCipher);
            this.Controls.Add(this.lbAuthentication);
            this.Controls.Add(this.lbIssuer);
            this.Controls.Add(this.lbSubject);
            this.Controls.Add(this.lbCipher);
            this.Name = "MySqlUserSSLEditor";
            this.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbAuthentication.Properties)).EndInit();
            this.PerformLayout();
        }

        private void InitializeLocalization()
        {
                      
            // Replaces the designer captions with localized text, so it must run after
            // InitializeComponent has created the labels.
            this.lbAuthentication.Text = MySqlSecurityManagerRes.MySqlUserSSLEditorPage_lbAuthentication_Text;
            this.lbIssuer.Text = MySqlSecurityManagerRes.MySqlUserSSLEditorPage_lbIssuer_Text;
            this.lbSubject.Text = MySqlSecurityManagerRes.MySqlUserSSLEditorPage_lbSubject_Text;
            this.lbCipher.Text = MySqlSecurityManagerRes.MySqlUserSSLEditorPage_lbCipher_Text;
        }

        private DevExpress.XtraEditors.ComboBoxEdit cbAuthentication;
        private DevExpress.XtraEditors.LabelControl lbAuthentication;
        protected DevExpress.XtraEditors.LabelControl lbIssuer;
        protected DevExpress.XtraEditors.MemoEdit edIssuer;
        protected DevExpress.XtraEditors.LabelControl lbSubject;
        protected DevExpress.XtraEditors.MemoEdit edSubject;
        protected DevExpress.XtraEditors.LabelControl lbCipher;
        protected DevExpress.XtraEditors.MemoEdit edCipher;

        private System.ComponentModel.IContainer components = null;

        public MySqlUserSSLEditorPage()
        {
            InitializeComponent();
            InitializeLocalization();

            // Item position is the numeric Authentications value, because LoadToControlsInternal
            // and the selection handler convert directly between the two.
            this.cbAuthentication.Properties.Items.Add(Devart.SytaTor.MySql.MySqlSR.AuthenticationNotRequired);
            this.cbAuthentication.Properties.Items.Add("SSL");
            this.cbAuthentication.Properties.Items.Add("X509");
            this.cbAuthentication.Properties.Items.Add(Devart.SytaTor.MySql.MySqlSR.AuthenticationSpecified);
        }

        #region Component Designer generated code

        protected override void Dispose( bool disposing )
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }        

        #endregion

        /// <summary>
        /// Identifier this page reports to the security editor framework.
        /// </summary>
        public override string Id { get { return "PageUserSSL"; } }
        
        // load object to edit
        protected override void LoadToControlsInternal(DbObject val)
        {
            // Any other object type leaves the page untouched, and the base load is skipped too.
            if (!(val is MySqlUser)) return;
            base.LoadToControlsInternal(val);

            MySqlUser editObject = (MySqlUser)val;
            this.cbAuthentication.SelectedIndex = (int)editObject.Authentication;

            // Only servers with a version number above 40000 show the stored X509 values and allow
            // choosing a mode; older servers get blank, disabled controls.
            if (val.ConnectionSupport.ServerInformation.ServerVersionNumber > 40000)
            {
                edIssuer.Text = editObject.X509Issuer;
                edSubject.Text = editObject.X509Subject;
                edCipher.Text = editObject.SslCipher;

                cbAuthentication.Enabled = true;
                // The issuer, subject and cipher fields are editable only in Specified mode.
                lbIssuer.Enabled = edIssuer.Enabled = edSubject.Enabled = lbSubject.Enabled = lbCipher.Enabled =
                edCipher.Enabled = edCipher.Enabled = lbCipher.Enabled = editObject.Authentication == Authentications.Specified;
            }
            else
            {
                edIssuer.Text = edSubject.Text = edCipher.Text = string.Empty;

                cbAuthentication.Enabled = false;

                lbIssuer.Enabled = edIssuer.Enabled = edSubject.Enabled = lbSubject.Enabled = lbCipher.Enabled =
                edCipher.Enabled = edCipher.Enabled = lbCipher.Enabled = false;
            }

            // The whole page is disabled for embedded connections; the cast expects the IsEmbedded
            // property to hold a bool.
            this.Enabled = !(bool)val.ConnectionSupport.GetProperty("IsEmbedded");
        }

        public override void BeforeApplyChanges()
        {
            // The direct cast expects LocalObject to be a MySqlUser.
            MySqlUser user = (MySqlUser)LocalObject;

            // Specified mode needs at least one of the three values; an empty cipher, issuer and
            // subject raises MessageException with the SslOptionsAreNotSet text.
            if (user.Authentication == Authentications.Specified &&  
                string.IsNullOrEmpty(user.SslCipher) &&
                string.IsNullOrEmpty(user.X509Issuer) && 
                string.IsNullOrEmpty(user.X509Subject))                
                throw new MessageException(MySqlSR.SslOptionsAreNotSet);
        }

        public override void AfterApplyChanges()
        {
            MySqlUser user = LocalObject as MySqlUser;

            if (user == null) return;

            // Values typed while Specified was selected are discarded once another mode is chosen,
            // so they are not kept for non-Specified users.
            if (user.Authentication != Authentications.Specified)
            {                
                user.X509Issuer = user.X509Subject = user.SslCipher = string.Empty;                
            }
        }

        #region Page methods overrided

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Aligns every editor one pixel past a 7-pixel gap after the widest label, e.g. a
            // widest label of 79 at left 16 puts the editors at 103.
            int width = c.Max(lbAuthentication.Width, lbIssuer.Width,
                            lbSubject.Width, lbCipher.Width);

            edIssuer.Left = edSubject.Left = edCipher.Left = lbAuthentication.Left + width + 7 + 1;

            // The combo box takes the same left edge so all inputs line up.
            cbAuthentication.Left = edIssuer.Left = edSubject.Left = edCipher.Left;
        }

        #endregion

        #region General tab event handlers

        // user changed authentication method
        private void cbAuthentication_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Turns the selected item position back into the matching Authentications value.
            Authentications newAuth = (Authentications)Enum.ToObject(
                typeof(Authentications), cbAuthentication.SelectedIndex);

            // Selection changes made while Loading is set are not written back or flagged as
            // edits.
            if (!Loading)
            {
                ((MySqlUser)LocalObject).Authentication = newAuth;
                WasChanged = true;
                lbIssuer.Enabled = edIssuer.Enabled = edSubject.Enabled = lbSubject.Enabled = lbCipher.Enabled =
                edCipher.Enabled = edCipher.Enabled = lbCipher.Enabled = (newAuth == Authentications.Specified);
            }
        }

        // user changed issuer
        private void edIssuer_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke updates the user's X509 issuer when not loading.
            if (!Loading)
            {
                ((MySqlUser)LocalObject).X509Issuer = edIssuer.Text;

                WasChanged = true;
            }
        }

        private void edSubject_TextChanged(object sender, EventArgs e)
        {
            // Same write-back as the issuer handler, for the X509 subject.
            if (!Loading)
            {
                ((MySqlUser)LocalObject).X509Subject = edSubject.Text;

                WasChanged = true;
            }
        }

        private void edCipher_TextChanged(object sender, EventArgs e)
        {
            // Same write-back as the issuer handler, for the SSL cipher.
            if (!Loading)
            {
                ((MySqlUser)LocalObject).SslCipher = edCipher.Text;

                WasChanged = true;
            }
        }

        #endregion        
    }
}
