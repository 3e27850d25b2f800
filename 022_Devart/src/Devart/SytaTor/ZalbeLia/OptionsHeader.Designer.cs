using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;

namespace Devart.SytaTor.ZalbeLia
{
  public partial class OptionsHeader
  {
    private IContainer components;
    private TableLayoutPanel tlpPanel;
    private LabelControl lbText;
    private LineControl lbTextPan;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      tlpPanel = new TableLayoutPanel();
      lbText = new LabelControl();
      lbTextPan = new LineControl();
      tlpPanel.SuspendLayout();
      SuspendLayout();

      tlpPanel.ColumnCount = 2;
      tlpPanel.ColumnStyles.Add(new ColumnStyle());
      tlpPanel.ColumnStyles.Add(new ColumnStyle());
      tlpPanel.Controls.Add(lbText, 0, 0);
      tlpPanel.Controls.Add(lbTextPan, 1, 0);
      tlpPanel.Dock = DockStyle.Fill;
      tlpPanel.Location = new Point(0, 0);
      tlpPanel.Name = "tlpPanel";
      tlpPanel.RowCount = 1;
      tlpPanel.RowStyles.Add(new RowStyle());
      tlpPanel.TabIndex = 0;
      tlpPanel.Margin = new Padding(0);

      lbText.AutoSizeMode = LabelAutoSizeMode.Vertical;
      lbText.Location = new Point(0, 0);
      lbText.Margin = new Padding(0, 0, 2, 0);
      lbText.Name = "lbText";
      lbText.Size = new Size(104, 17);
      lbText.TabIndex = 0;

      lbTextPan.Margin = new Padding(2, 2, 0, 0);
      lbTextPan.Name = "lbTextPan";
      lbTextPan.Anchor = AnchorStyles.Left | AnchorStyles.Right;

      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      AutoScaleDimensions = new SizeF(8F, 16F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(tlpPanel);
      Margin = new Padding(0);
      Name = "OptionsHeader";
      tlpPanel.ResumeLayout(false);
      tlpPanel.PerformLayout();
      ResumeLayout(false);
    }
  }
}
