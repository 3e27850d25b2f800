using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// The band at the top of a document that works on two sides (the source control document: the database on the
  /// left, the repository on the right): each side's image, two lines of text and a tool tip, the connection's
  /// category image, and Refresh and Settings buttons. While the document waits, Refresh is off.
  /// </summary>
  public class DocumentTopPanel : ScalableControl
  {
    private readonly PictureBox category = new PictureBox { Dock = DockStyle.Left, Width = 6, SizeMode = PictureBoxSizeMode.StretchImage };
    private readonly PictureBox sourcePicture = NewPicture();
    private readonly PictureBox targetPicture = NewPicture();
    private readonly Label sourceLine1 = NewLine(true), sourceLine2 = NewLine(false), targetLine1 = NewLine(true), targetLine2 = NewLine(false);
    private readonly Button refreshButton = new Button { Text = "Refresh", AutoSize = true };
    private readonly Button settingsButton = new Button { Text = GlossaryRes.Options, AutoSize = true };
    private readonly ToolTip toolTip = new ToolTip();
    private SuperToolTip sourceSuperTip, targetSuperTip;

    public DocumentTopPanel()
    {
      var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 5, RowCount = 2 };
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      layout.Controls.Add(sourcePicture, 0, 0);
      layout.SetRowSpan(sourcePicture, 2);
      layout.Controls.Add(sourceLine1, 1, 0);
      layout.Controls.Add(sourceLine2, 1, 1);
      layout.Controls.Add(targetPicture, 2, 0);
      layout.SetRowSpan(targetPicture, 2);
      layout.Controls.Add(targetLine1, 3, 0);
      layout.Controls.Add(targetLine2, 3, 1);
      layout.Controls.Add(refreshButton, 4, 0);
      layout.Controls.Add(settingsButton, 4, 1);
      Controls.Add(layout);
      Controls.Add(category);
      refreshButton.Click += (sender, e) => RefreshClick?.Invoke(this, e);
      settingsButton.Click += (sender, e) => SettingsClick?.Invoke(this, e);
    }

    public event EventHandler RefreshClick;

    public event EventHandler SettingsClick;

    public Image CategoryImage { get { return category.Image; } set { category.Image = value; category.Visible = value != null; } }

    public Image SourceImage { get { return sourcePicture.Image; } set { sourcePicture.Image = value; } }

    public Image TargetImage { get { return targetPicture.Image; } set { targetPicture.Image = value; } }

    public string SourceLine1 { get { return sourceLine1.Text; } set { sourceLine1.Text = value; } }

    public string SourceLine2 { get { return sourceLine2.Text; } set { sourceLine2.Text = value; } }

    public string TargetLine1 { get { return targetLine1.Text; } set { targetLine1.Text = value; } }

    public string TargetLine2 { get { return targetLine2.Text; } set { targetLine2.Text = value; } }

    public SuperToolTip SourceSuperTip { get { return sourceSuperTip; } set { sourceSuperTip = value; SetTip(value, sourcePicture, sourceLine1, sourceLine2); } }

    public SuperToolTip TargetSuperTip { get { return targetSuperTip; } set { targetSuperTip = value; SetTip(value, targetPicture, targetLine1, targetLine2); } }

    public void BeginWait()
    {
      refreshButton.Enabled = false;
    }

    public void EndWait()
    {
      refreshButton.Enabled = true;
    }

    private void SetTip(SuperToolTip tip, params Control[] controls)
    {
      string text = tip == null ? null : string.Join(Environment.NewLine, tip.Items.Select(item => item.GetText()));
      foreach (Control control in controls)
        toolTip.SetToolTip(control, text);
    }

    private static PictureBox NewPicture()
    {
      return new PictureBox { Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.CenterImage, Margin = new Padding(6) };
    }

    private static Label NewLine(bool bold)
    {
      var label = new Label { AutoSize = true, AutoEllipsis = true };
      if (bold)
        label.Font = new Font(label.Font, FontStyle.Bold);
      return label;
    }
  }
}
