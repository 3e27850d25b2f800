namespace Devart.Shell
{
	partial class AlertLayout
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public event System.EventHandler<ClickEventArgs> ItemClick;
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lbCaption = new DevExpress.XtraEditors.LabelControl();
            this.lbText = new DevExpress.XtraEditors.LabelControl();
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.tlpLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpLayout
            // 
            this.tlpLayout.AutoSize = true;
            this.tlpLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpLayout.ColumnCount = 2;
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLayout.Controls.Add(this.lbCaption, 1, 0);
            this.tlpLayout.Controls.Add(this.lbText, 1, 1);
            this.tlpLayout.Controls.Add(this.pbImage, 0, 0);
            this.tlpLayout.Location = new System.Drawing.Point(0, 0);
            this.tlpLayout.Margin = new System.Windows.Forms.Padding(0);
            this.tlpLayout.Name = "tlpLayout";
            this.tlpLayout.RowCount = 2;
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.Size = new System.Drawing.Size(370, 80);
            this.tlpLayout.TabIndex = 0;
            // 
            // lbCaption
            // 
            this.lbCaption.AllowHtmlString = true;
            this.lbCaption.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbCaption.Appearance.Options.UseFont = true;
            this.lbCaption.Appearance.Options.UseTextOptions = true;
            this.lbCaption.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.lbCaption.AutoEllipsis = true;
            this.lbCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbCaption.Location = new System.Drawing.Point(88, 8);
            this.lbCaption.Margin = new System.Windows.Forms.Padding(8, 8, 34, 0);
            this.lbCaption.MinimumSize = new System.Drawing.Size(0, 21);
            this.lbCaption.Name = "lbCaption";
            this.lbCaption.Size = new System.Drawing.Size(228, 21);
            this.lbCaption.TabIndex = 0;
            // 
            // lbText
            // 
            this.lbText.AllowHtmlString = true;
            this.lbText.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbText.Appearance.Options.UseFont = true;
            this.lbText.Appearance.Options.UseTextOptions = true;
            this.lbText.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.lbText.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lbText.AutoEllipsis = true;
            this.lbText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbText.Location = new System.Drawing.Point(88, 33);
            this.lbText.Margin = new System.Windows.Forms.Padding(8, 4, 8, 8);
            this.lbText.Name = "lbText";
            this.lbText.Size = new System.Drawing.Size(254, 39);
            this.lbText.TabIndex = 1;
            this.lbText.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.lbText_HyperlinkClick);
            // 
            // pbImage
            // 
            this.pbImage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.pbImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbImage.Location = new System.Drawing.Point(0, 0);
            this.pbImage.Margin = new System.Windows.Forms.Padding(0);
            this.pbImage.Name = "pbImage";
            this.tlpLayout.SetRowSpan(this.pbImage, 2);
            this.pbImage.Size = new System.Drawing.Size(80, 80);
            this.pbImage.TabIndex = 2;
            this.pbImage.TabStop = false;
            // 
            // AlertLayout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tlpLayout);
            this.Name = "AlertLayout";
            this.Size = new System.Drawing.Size(370, 80);
            this.tlpLayout.ResumeLayout(false);
            this.tlpLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

        private System.Windows.Forms.TableLayoutPanel tlpLayout;
        private DevExpress.XtraEditors.LabelControl lbCaption;
        private DevExpress.XtraEditors.LabelControl lbText;
        private System.Windows.Forms.PictureBox pbImage;
    }
}
