using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// A small message window of the compare views: an image, a message and a row of buttons
  /// (see CustomMessageBoxButtons). Each button closes the window with its DialogResult; the
  /// default button takes Enter, Cancel (when shown) takes Escape.
  /// </summary>
  public class CustomMessageBox : Form
  {
    private readonly PictureBox pictureBox;
    private readonly Label messageLabel;
    private readonly FlowLayoutPanel buttonPanel;

    public CustomMessageBox()
    {
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      AutoScaleMode = AutoScaleMode.Font;

      pictureBox = new PictureBox();
      pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
      pictureBox.Location = new Point(12, 12);

      messageLabel = new Label();
      messageLabel.AutoSize = true;
      messageLabel.Location = new Point(12, 12);

      buttonPanel = new FlowLayoutPanel();
      buttonPanel.FlowDirection = FlowDirection.RightToLeft;
      buttonPanel.Dock = DockStyle.Bottom;
      buttonPanel.AutoSize = true;
      buttonPanel.Padding = new Padding(6);

      Controls.Add(messageLabel);
      Controls.Add(pictureBox);
      Controls.Add(buttonPanel);
    }

    /// <summary>
    /// Fills the window: the message beside the image (none when null), the caption, the buttons
    /// in the order OK, Yes, No, Cancel, the default button, whether the window shows in the
    /// task bar, and the client width, which the message wraps within.
    /// </summary>
    public void Initialize(string message, string title, Image image, CustomMessageBoxButtons buttons,
      CustomMessageBoxButtons defaultButton, bool showInTaskbar, int width)
    {
      Text = title ?? string.Empty;
      ShowInTaskbar = showInTaskbar;

      pictureBox.Image = image;
      pictureBox.Visible = image != null;
      int textLeft = image != null ? pictureBox.Right + 12 : 12;
      messageLabel.Location = new Point(textLeft, 12);
      messageLabel.MaximumSize = new Size(Math.Max(width - textLeft - 12, 50), 0);
      messageLabel.Text = message ?? string.Empty;

      buttonPanel.Controls.Clear();
      AcceptButton = null;
      CancelButton = null;
      // Added right to left, so Cancel ends up rightmost.
      var order = new List<KeyValuePair<CustomMessageBoxButtons, DialogResult>>
      {
        new KeyValuePair<CustomMessageBoxButtons, DialogResult>(CustomMessageBoxButtons.Cancel, DialogResult.Cancel),
        new KeyValuePair<CustomMessageBoxButtons, DialogResult>(CustomMessageBoxButtons.No, DialogResult.No),
        new KeyValuePair<CustomMessageBoxButtons, DialogResult>(CustomMessageBoxButtons.Yes, DialogResult.Yes),
        new KeyValuePair<CustomMessageBoxButtons, DialogResult>(CustomMessageBoxButtons.OK, DialogResult.OK)
      };
      foreach (var pair in order)
      {
        if ((buttons & pair.Key) == 0)
          continue;
        Button button = new Button();
        button.Text = pair.Key.ToString();
        button.DialogResult = pair.Value;
        buttonPanel.Controls.Add(button);
        if (pair.Key == defaultButton)
          AcceptButton = button;
        if (pair.Key == CustomMessageBoxButtons.Cancel)
          CancelButton = button;
      }

      int textHeight = messageLabel.PreferredSize.Height;
      int top = Math.Max(textHeight, image != null ? image.Height : 0) + 24;
      ClientSize = new Size(width, top + buttonPanel.PreferredSize.Height);
    }
  }
}
