/*
 * Edits a role's name and host on a general tab. LoadToControlsInternal fills two text boxes from
 * the loaded role, and the two TextChanged handlers write edits back onto the page's LocalObject.
 * InitializeComponent builds a table that puts the labels in column 0 and the editors in column 1.
 * InitializeResources then overwrites the label captions the designer set, so it must run after
 * InitializeComponent.
 */
#region using directives

using System;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using Devart.SytaTor.Security;
using System.Runtime;
using Devart.SytaTor.Security.MySql;
using Devart.Shell.Controls;
using System.ComponentModel;

#endregion

namespace MySql.Security
{
    class MySqlGeneralEditorPage : SecurityEditorPage
    {
        private System.Windows.Forms.TableLayoutPanel tlpRole;
        private DevExpress.XtraEditors.LabelControl lblName;
        private DevExpress.XtraEditors.LabelControl lbHost;
        private DevExpress.XtraEditors.TextEdit edName;
        private DevExpress.XtraEditors.TextEdit edHost;

        private System.ComponentModel.IContainer components = null;

        public MySqlGeneralEditorPage()
        {
            this.InitializeComponent();
            this.InitializeResources();
        }

        public override string Id
        {
            get { return "General"; }
        }

        #region Actions

        protected override void LoadToControlsInternal(Devart.SytaTor.DbObjects.DbObject obj)
        {
            // Only role objects are loaded; for any other type the base load is skipped and the
            // controls keep whatever they held.
            if (obj.ObjectType != "DatabaseRole")
                return;

            base.LoadToControlsInternal(obj);
            edHost.Text = ((MySqlRole)obj).Host;
            edName.Text = obj.Name;
            // Name and host can be edited only while the object is not yet created.
            this.edHost.Enabled = this.edName.Enabled = obj.IsNotCreated;
            // The host label and editor are hidden unless the server information reports the
            // SupportsMultipleDefaultRoles property.
            this.edHost.Visible = this.lbHost.Visible = this.LocalObject.ServerInformation.IsPropertySupported("SupportsMultipleDefaultRoles");
        }

        private void edName_TextChanged(object sender, System.EventArgs e)
        {
            this.LocalObject.Name = this.edName.Text;
        }

        private void edHost_TextChanged(object sender, System.EventArgs e)
        {
            // The Loading guard keeps the host value filled in during load from marking the page
            // changed. The stored host is trimmed, so " localhost " becomes "localhost".
            if (!this.Loading)
            {
                ((MySqlRole)this.LocalObject).Host = this.edHost.Text.Trim();
                this.WasChanged = true;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tlpRole = new System.Windows.Forms.TableLayoutPanel();
            this.lbHost = new DevExpress.XtraEditors.LabelControl();
            this.lblName = new DevExpress.XtraEditors.LabelControl();
            this.edName = new DevExpress.XtraEditors.TextEdit();
            this.edHost = new DevExpress.XtraEditors.TextEdit();
            this.tlpRole.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpRole
            // 
            this.tlpRole.ColumnCount = 3;
            this.tlpRole.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpRole.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpRole.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpRole.Controls.Add(this.lblName, 0, 0);
            this.tlpRole.Controls.Add(this.edName, 1, 0);
            this.tlpRole.Controls.Add(this.lbHost, 0, 1);
            this.tlpRole.Controls.Add(this.edHost, 1, 1);
            this.tlpRole.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpRole.Margin = new System.Windows.Forms.Padding(0);
            this.tlpRole.Name = "tlpRole";
            this.tlpRole.Padding = new System.Windows.Forms.Padding(8);
            this.tlpRole.RowCount = 3;
            this.tlpRole.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpRole.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpRole.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize, 100F));
            this.tlpRole.TabIndex = 5;
            // 
            // lbHost
            // 
            this.lbHost.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbHost.Margin = new System.Windows.Forms.Padding(4);
            this.lbHost.Name = "lbHost";
            this.lbHost.Size = new System.Drawing.Size(41, 13);
            this.lbHost.TabIndex = 2;
            this.lbHost.Text = "Ho&st:";
            // 
            // lblName
            // 
            this.lblName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblName.Margin = new System.Windows.Forms.Padding(4);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(41, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "&Name:";
            // 
            // edName
            // 
            this.edName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edName.Margin = new System.Windows.Forms.Padding(4);
            this.edName.Name = "edName";
            this.edName.Size = new System.Drawing.Size(350, 20);
            this.edName.TabIndex = 1;
            this.edName.TextChanged += new System.EventHandler(this.edName_TextChanged);
            // 
            // edHost
            // 
            this.edHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edHost.Margin = new System.Windows.Forms.Padding(4);
            this.edHost.Name = "edHost";
            this.edHost.Size = new System.Drawing.Size(350, 20);
            this.edHost.TabIndex = 3;
            this.edHost.TextChanged += new System.EventHandler(this.edHost_TextChanged);
            // 
            // MySqlRoleEditorPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScrollMinSize = new System.Drawing.Size(400, 100);
            this.Controls.Add(this.tlpRole);
            this.Name = "MySqlRoleEditorPage";
            this.Size = new System.Drawing.Size(823, 454);
            this.tlpRole.ResumeLayout(false);
            this.tlpRole.PerformLayout();
            this.ResumeLayout(false);

        }

        private void InitializeResources()
        {
            this.lblName.Text = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlRoleGeneralEditorPage_lblName_Text;
            this.lbHost.Text = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlRoleGeneralEditorPage_lblHost_Text;
        }
    }
}
