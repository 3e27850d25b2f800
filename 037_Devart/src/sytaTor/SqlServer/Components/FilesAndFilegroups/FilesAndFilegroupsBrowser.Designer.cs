namespace sytaTor.SqlServer.Components.FilesAndFilegroups
{
    partial class FilesAndFilegroupsBrowser
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btOK = new DevExpress.XtraEditors.SimpleButton();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.treeFilesAndFilegroups = new Devart.Shell.Controls.CustomTreeView();
            this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
            this.tlpLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOK
            // 
            this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOK.Location = new System.Drawing.Point(242, 300);
            this.btOK.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 25);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "&OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(325, 300);
            this.btCancel.Margin = new System.Windows.Forms.Padding(0);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 25);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "&Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // treeFilesAndFilegroups
            // 
            this.treeFilesAndFilegroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeFilesAndFilegroups.AutoEdit = false;
            this.treeFilesAndFilegroups.CheckStates = Crownwood.DotNetMagic.Controls.CheckStates.ThreeStateCheck;
            this.tlpLayout.SetColumnSpan(this.treeFilesAndFilegroups, 2);
            this.treeFilesAndFilegroups.FocusNode = null;
            this.treeFilesAndFilegroups.LineVisibility = Crownwood.DotNetMagic.Controls.LineBoxVisibility.Nowhere;
            this.treeFilesAndFilegroups.Location = new System.Drawing.Point(0, 0);
            this.treeFilesAndFilegroups.Margin = new System.Windows.Forms.Padding(0);
            this.treeFilesAndFilegroups.Name = "treeFilesAndFilegroups";
            this.treeFilesAndFilegroups.SelectedNode = null;
            this.treeFilesAndFilegroups.Size = new System.Drawing.Size(400, 292);
            this.treeFilesAndFilegroups.TabIndex = 0;
            // 
            // tlpLayout
            // 
            this.tlpLayout.ColumnCount = 2;
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.Controls.Add(this.treeFilesAndFilegroups, 0, 0);
            this.tlpLayout.Controls.Add(this.btCancel, 1, 1);
            this.tlpLayout.Controls.Add(this.btOK, 0, 1);
            this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLayout.Location = new System.Drawing.Point(8, 8);
            this.tlpLayout.Name = "tlpLayout";
            this.tlpLayout.RowCount = 2;
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.Size = new System.Drawing.Size(400, 325);
            this.tlpLayout.TabIndex = 3;
            // 
            // FilesAndFilegroupsBrowser
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(416, 341);
            this.Controls.Add(this.tlpLayout);
            this.MinimumSize = new System.Drawing.Size(300, 270);
            this.Name = "FilesAndFilegroupsBrowser";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Text = "Select Files and Filegroups";
            this.tlpLayout.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        
        private DevExpress.XtraEditors.SimpleButton btOK;
        private DevExpress.XtraEditors.SimpleButton btCancel;
        private Devart.Shell.Controls.CustomTreeView treeFilesAndFilegroups;
        private System.Windows.Forms.TableLayoutPanel tlpLayout;
    }
}
