namespace Devart.SytaTor.SqlServer.Profiler
{
    partial class ProfilerDiagramCompareView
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.layoutControl = new DevExpress.XtraLayout.LayoutControl();
            this.layoutControlGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            xtraScrollableControl = new DevExpress.XtraEditors.XtraScrollableControl();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).BeginInit();
            this.layoutControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup)).BeginInit();
            xtraScrollableControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutControl
            // 
            this.layoutControl.Anchor |= System.Windows.Forms.AnchorStyles.Right;
            this.layoutControl.AllowCustomizationMenu = false;
            this.layoutControl.Root = this.layoutControlGroup;
            this.layoutControl.Padding = new System.Windows.Forms.Padding(0);
            this.layoutControl.Margin = new System.Windows.Forms.Padding(0);
            this.layoutControl.TabIndex = 0;
            // 
            // layoutControlGroup
            // 
            this.layoutControlGroup.DefaultLayoutType = DevExpress.XtraLayout.Utils.LayoutType.Vertical;
            this.layoutControlGroup.GroupBordersVisible = false;
            this.layoutControlGroup.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            this.layoutControlGroup.ShowInCustomizationForm = false;
            this.layoutControlGroup.TextVisible = false;
            // 
            // xtraScrollableControl
            // 
            xtraScrollableControl.AlwaysScrollActiveControlIntoView = false;
            xtraScrollableControl.BackColor = System.Drawing.Color.Transparent;
            xtraScrollableControl.Controls.Add(this.layoutControl);
            xtraScrollableControl.Dock = System.Windows.Forms.DockStyle.Fill;
            xtraScrollableControl.ScrollBarSmallChange = 10;
            xtraScrollableControl.TabIndex = 0;
            // 
            // DiagramCompareControl
            // 
            this.Controls.Add(xtraScrollableControl);
            this.MinimumSize = new System.Drawing.Size(200, 100);
            this.Name = "DiagramCompareControl";
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).EndInit();
            this.layoutControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup)).EndInit();
            xtraScrollableControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraLayout.LayoutControl layoutControl;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup;
        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl;
    }
}
