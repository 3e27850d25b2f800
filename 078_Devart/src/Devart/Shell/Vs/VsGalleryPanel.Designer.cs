namespace Devart.Shell.Vs
{
    partial class VsGalleryPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.flPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.linkGallery = new Devart.Shell.Controls.CustomLinkLabel();
            this.btClose = new DevExpress.XtraEditors.CalculatorButton();
            this.flPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // flPanel
            // 
            this.flPanel.Controls.Add(this.pbImage);
            this.flPanel.Controls.Add(this.linkGallery);
            this.flPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flPanel.Location = new System.Drawing.Point(0, 0);
            this.flPanel.Margin = new System.Windows.Forms.Padding(0);
            this.flPanel.Name = "flPanel";
            this.flPanel.Size = new System.Drawing.Size(382, 18);
            this.flPanel.TabIndex = 0;
            // 
            // pbImage
            // 
            this.pbImage.Location = new System.Drawing.Point(1, 1);
            this.pbImage.Margin = new System.Windows.Forms.Padding(1);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new System.Drawing.Size(16, 16);
            this.pbImage.TabIndex = 0;
            this.pbImage.TabStop = false;
            // 
            // linkGallery
            // 
            this.linkGallery.AutoSize = true;
            this.linkGallery.LinkArea = new System.Windows.Forms.LinkArea(22, 43);
            this.linkGallery.Location = new System.Drawing.Point(21, 0);
            this.linkGallery.Name = "linkGallery";
            this.linkGallery.Size = new System.Drawing.Size(261, 18);
            this.linkGallery.TabIndex = 4;
            this.linkGallery.TabStop = true;
            this.linkGallery.Text = "Make review of {0} on Visual Studio Gallery";
            this.linkGallery.UseCompatibleTextRendering = true;
            this.linkGallery.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkGallery_LinkClicked);
            // 
            // btClose
            // 
            this.btClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btClose.Location = new System.Drawing.Point(382, 0);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(18, 18);
            this.btClose.TabIndex = 1;
            this.btClose.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btClose.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btClose.Appearance.Options.UseBackColor = true;
            this.btClose.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // VsGalleryPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.flPanel);
            this.Controls.Add(this.btClose);
            this.Name = "VsGalleryPanel";
            this.Size = new System.Drawing.Size(400, 18);
            this.flPanel.ResumeLayout(false);
            this.flPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flPanel;
        private System.Windows.Forms.PictureBox pbImage;
        private Devart.Shell.Controls.CustomLinkLabel linkGallery;
        private DevExpress.XtraEditors.CalculatorButton btClose;
    }
}
