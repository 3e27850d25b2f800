namespace Devart.SytaTor.ZalbeLia
{
  partial class ClickableInfoWindow
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.lbText = new DevExpress.XtraEditors.LabelControl();
      this.SuspendLayout();
      // 
      // lbText
      // 
      this.lbText.BackColor = System.Drawing.Color.Transparent;
      this.lbText.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbText.Location = new System.Drawing.Point(0, 0);
      this.lbText.Name = "lbText";
      this.lbText.Size = new System.Drawing.Size(35, 13);
      this.lbText.TabIndex = 0;
      this.lbText.AllowHtmlString = true;
      this.lbText.Appearance.Options.UseTextOptions = true;
      // 
      // ClickableInfoWindow
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.Padding = new System.Windows.Forms.Padding(5, 3, 5, 3);
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ClientSize = new System.Drawing.Size(21, 16);
      this.Controls.Add(this.lbText);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "SmartTagWindow";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private DevExpress.XtraEditors.LabelControl lbText;
  }
}
