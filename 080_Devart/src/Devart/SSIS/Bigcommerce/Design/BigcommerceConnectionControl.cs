/*
 * Adapts the shared connection control to a store that connects with either Basic or OAuth
 * authentication. The database combo box becomes the authentication type selector. Picking a type
 * relabels the host, user and password fields, retags them with that mode's connection string
 * keywords and fills them from the shared builder. LoadSettings applies the type stored in the
 * builder while base write-back is suppressed.
 */
using System;

using System.Windows.Forms;
using Devart.Data.Bigcommerce;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.Bigcommerce.Design
{
    internal class BigcommerceConnectionControl : ConnectionControlBase
    {
        /// <summary>
        /// Set only while LoadSettings selects the stored type, so the selection handler skips the
        /// relabel that LoadSettings has just done.
        /// </summary>
        private bool _disableTypeSelection;

	    /// <summary>
	    /// Replaces the database list with the two authentication types and makes it a drop-down
	    /// list, so only those two values can be picked.
	    /// </summary>
	    public BigcommerceConnectionControl()
            : base(BigcommerceSsisHelper.Instance)
        {
            InitializeComponent();
            DatabaseLabel.Text = "Auth&entication Type";
            DatabaseBox.Tag = "Authentication Type";
            DatabaseBox.Items.Clear();
            DatabaseBox.Items.Add(AuthenticationType.Basic);
            DatabaseBox.Items.Add(AuthenticationType.OAuth);
            DatabaseBox.DropDownStyle = ComboBoxStyle.DropDownList;
            DatabaseBox.SelectedItem = AuthenticationType.Basic;
            // The handler is attached after the initial Basic selection, so that assignment does
            // not run the relabel before LoadSettings.
            DatabaseBox.SelectedValueChanged += cbDataSource_OnSelectedValueChanged;

            // Simple style removes the drop-down button, leaving a typed text field for the host
            // or store id.
            HostBox.DropDownStyle = ComboBoxStyle.Simple;
            PasswordLabel.Text = "Aut&hentication Token";

            PasswordBox.Tag = "Authentication Token";

            // The port controls are hidden because neither mode sets a port.
            PortLabel.Visible = false;
            PortUpDown.Visible = false;
        }

        /// <summary>
        /// Select data connection type
        /// </summary>
        public override void LoadSettings()
        {
            // Updating stops OnParameterChanged from writing the fields back into the builder
            // while they are filled from it. The finally clears it even if the cast or the relabel
            // throws.
            Updating = true;
            try
            {
                AuthenticationType currentType = (AuthenticationType)ConnectionBuilder()["AuthenticationType"];
                cbDataSource_SelectedValueChanged(currentType);
                this._disableTypeSelection = true;
                DatabaseBox.SelectedItem = currentType;
                this._disableTypeSelection = false;
                ConnectionStringBox.Text = BuildConnectionString();
            }
            finally
            {
                Updating = false;
            }
        }

        void cbDataSource_OnSelectedValueChanged(object sender, EventArgs e)
        {
            // True only during LoadSettings, which has already applied the same type.
            if (_disableTypeSelection)
                return;
            
            var currentType = (AuthenticationType)((ComboBox)sender).SelectedItem;
            cbDataSource_SelectedValueChanged(currentType);
        }

        /// <summary>
        /// Each tag is assigned before its text, because a text change with Updating off goes
        /// through OnParameterChanged and writes to whatever keyword the tag then names. A missing
        /// key shows as empty text, and any type other than Basic or OAuth throws
        /// InvalidOperationException.
        /// </summary>
        private void cbDataSource_SelectedValueChanged(AuthenticationType connectionMode)
        {
            if (connectionMode == AuthenticationType.Basic)
            {
                HostLabel.Text = "&Host";
                HostBox.Tag = "Host";
                HostBox.Text = (ConnectionBuilder()["Server"] == null ? String.Empty : ConnectionBuilder()["Server"].ToString());
                UserLabel.Text = "&User Id";
                UserIdBox.Tag = "User Id";
                // '\0' shows the user id as plain text, while OAuth masks the Client Id with '*'.
                UserIdBox.PasswordChar = '\0';
                UserIdBox.Text = (ConnectionBuilder()["User Id"] == null ? String.Empty : ConnectionBuilder()["User Id"].ToString());
                PasswordLabel.Text = "Authentication &Token";
                PasswordBox.Tag = "Authentication Token";
                PasswordBox.Text = (ConnectionBuilder()["Authentication Token"] == null ? String.Empty : ConnectionBuilder()["Authentication Token"].ToString());
            }
            else if (connectionMode == AuthenticationType.OAuth)
            {
                HostLabel.Text = "&Store Id";
                HostBox.Tag = "Store Id";
                HostBox.Text = (ConnectionBuilder()["Store Id"] == null ? String.Empty : ConnectionBuilder()["Store Id"].ToString());
                UserLabel.Text = "Client &Id";
                UserIdBox.Tag = "Client Id";
                UserIdBox.PasswordChar = '*';
                UserIdBox.Text = (ConnectionBuilder()["Client Id"] == null ? String.Empty : ConnectionBuilder()["Client Id"].ToString());
                PasswordLabel.Text = "&Access Token";
                PasswordBox.Tag = "Access Token";
                PasswordBox.Text = (ConnectionBuilder()["Access Token"] == null ? String.Empty : ConnectionBuilder()["Access Token"].ToString());
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

#region Component Designer generated code
        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container before the base control.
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
            ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).BeginInit();
            this.ConnectionParametersGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // PortLabel
            // 
            this.PortLabel.Location = new System.Drawing.Point(9, 205);
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.Location = new System.Drawing.Point(7, 95);
            // 
            // UserLabel
            // 
            this.UserLabel.Location = new System.Drawing.Point(8, 62);
            // 
            // ConnectionStringBox
            // 
            this.ConnectionStringBox.Location = new System.Drawing.Point(0, 265);
            this.ConnectionStringBox.Size = new System.Drawing.Size(370, 21);
            // 
            // PasswordBox
            // 
            this.PasswordBox.Location = new System.Drawing.Point(124, 92);
            this.PasswordBox.Size = new System.Drawing.Size(236, 21);
            // 
            // UserIdBox
            // 
            this.UserIdBox.Location = new System.Drawing.Point(124, 59);
            this.UserIdBox.Size = new System.Drawing.Size(236, 21);
            // 
            // PortUpDown
            // 
            this.PortUpDown.Location = new System.Drawing.Point(123, 203);
            this.PortUpDown.Size = new System.Drawing.Size(236, 21);
            // 
            // ConnectionParametersGroup
            // 
            this.ConnectionParametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ConnectionParametersGroup.Size = new System.Drawing.Size(370, 242);
            // 
            // ConnectionStringLabel
            // 
            this.ConnectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ConnectionStringLabel.Location = new System.Drawing.Point(0, 249);
            // 
            // DatabaseBox
            // 
            this.DatabaseBox.Location = new System.Drawing.Point(123, 171);
            this.DatabaseBox.Size = new System.Drawing.Size(236, 21);
            // 
            // DatabaseLabel
            // 
            this.DatabaseLabel.Location = new System.Drawing.Point(6, 176);
            // 
            // PersistSecurityInfoCheck
            // 
            this.PersistSecurityInfoCheck.Location = new System.Drawing.Point(123, 119);
            // 
            // HostBox
            // 
            this.HostBox.Location = new System.Drawing.Point(125, 28);
            this.HostBox.Size = new System.Drawing.Size(236, 21);
            // 
            // OAuthConnectButton
            // 
            this.OAuthConnectButton.Location = new System.Drawing.Point(122, 144);
            // 
            // BigcommerceConnectionUIControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BigcommerceConnectionUIControl";
            this.Size = new System.Drawing.Size(376, 301);
            ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).EndInit();
            this.ConnectionParametersGroup.ResumeLayout(false);
            this.ConnectionParametersGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
#endregion
    }
}
