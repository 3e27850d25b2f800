/*
 * A SugarCRM variant of the connection editor bound to the Sugar component descriptor: it
 * repositions the base controls, hides the port and database rows and shrinks the control to fit,
 * and it fills host, user, save-password and password inputs back from the connection builder.
 */
using System.Windows.Forms;

namespace Devart.SSIS.Sugar.Design
{
    internal class SugarConnectionControl : Common.Design.ConnectionControl
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.PortNumeric)).BeginInit();
            this.ParametersGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // PortLabel
            // 
            this.PortLabel.Location = new System.Drawing.Point(9, 208);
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
            this.ConnectionStringBox.Location = new System.Drawing.Point(0, 268);
            this.ConnectionStringBox.Size = new System.Drawing.Size(370, 21);
            // 
            // PasswordBox
            // 
            this.PasswordBox.Location = new System.Drawing.Point(104, 92);
            this.PasswordBox.Size = new System.Drawing.Size(256, 21);
            // 
            // UserIdBox
            // 
            this.UserIdBox.Location = new System.Drawing.Point(104, 59);
            this.UserIdBox.Size = new System.Drawing.Size(256, 21);
            // 
            // PortNumeric
            // 
            this.PortNumeric.Location = new System.Drawing.Point(103, 206);
            this.PortNumeric.Size = new System.Drawing.Size(256, 21);
            // 
            // ParametersGroup
            // 
            this.ParametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ParametersGroup.Size = new System.Drawing.Size(370, 245);
            // 
            // ConnectionStringLabel
            // 
            this.ConnectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.ConnectionStringLabel.Location = new System.Drawing.Point(0, 252);
            // 
            // DatabaseCombo
            // 
            this.DatabaseCombo.Location = new System.Drawing.Point(103, 174);
            this.DatabaseCombo.Size = new System.Drawing.Size(256, 21);
            // 
            // DatabaseLabel
            // 
            this.DatabaseLabel.Location = new System.Drawing.Point(6, 179);
            // 
            // SavePasswordCheck
            // 
            this.SavePasswordCheck.Location = new System.Drawing.Point(105, 124);
            // 
            // HostCombo
            // 
            this.HostCombo.Location = new System.Drawing.Point(105, 28);
            this.HostCombo.Size = new System.Drawing.Size(256, 21);
            // 
            // WebLoginButton
            // 
            this.WebLoginButton.Location = new System.Drawing.Point(104, 148);
            // 
            // SugarConnectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SugarConnectionUIControl";
            this.Size = new System.Drawing.Size(376, 304);
            ((System.ComponentModel.ISupportInitialize)(this.PortNumeric)).EndInit();
            this.ParametersGroup.ResumeLayout(false);
            this.ParametersGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Constructors

        public SugarConnectionControl()
            : base(Sugar.SugarComponentInfo.Instance)
        {
            InitializeComponent();
            // The host is typed directly; this control does not override IsScanEnabled, so no scan
            // fills the list.
            HostCombo.DropDownStyle = ComboBoxStyle.Simple;

            PortLabel.Visible = false;
            PortNumeric.Visible = false;
            DatabaseLabel.Visible = false;
            DatabaseCombo.Visible = false;

            // Each hidden row is taken as 33 pixels tall; the two rows give 33 * 2 = 66 pixels
            // removed from both the height and the minimum height.
            int lineHeight = 33;
            ReduceHeight(lineHeight * 2);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Fills the input controls from the current connection string.
        /// </summary>
        public override void LoadFromConnectionString()
        {
            // Set so assigning the inputs below does not raise writes back into the builder
            // through OnParameterChanged.
            suppressEvents = true;
            try
            {
                HostCombo.Text = GetConnectionBuilder()["Host"] == null ? string.Empty : GetConnectionBuilder()["Host"].ToString();
                UserIdBox.Text = GetConnectionBuilder()["User Id"] == null ? string.Empty : GetConnectionBuilder()["User Id"].ToString();
                // A stored value that bool.Parse cannot read throws and ends the load; the finally
                // block still clears the flag.
                SavePasswordCheck.Checked = GetConnectionBuilder()["Persist Security Info"] == null ? false : bool.Parse(GetConnectionBuilder()["Persist Security Info"].ToString());
                PasswordBox.Text = GetConnectionBuilder()["Password"] == null ? string.Empty : GetConnectionBuilder()["Password"].ToString();
                // This assignment still raises TextChanged, whose handler does not check
                // suppressEvents, so the connection-changed event fires after loading.
                ConnectionStringBox.Text = BuildConnectionString();
            }
            finally
            {
                suppressEvents = false;
            }
        }

        #endregion
    }
}
