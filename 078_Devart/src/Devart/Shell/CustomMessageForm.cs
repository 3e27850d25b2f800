/*
 * Shows a modal message box as a WinForms dialog with DevExpress buttons and returns the index of
 * the button the user chose. The static Show creates the form and may append a help button. It
 * then calls Initialize, which measures the button texts, sizes the scrolling message panel, loads
 * the icon, evens out button widths and places the controls. Clicking a button stores its index in
 * pressedButtonNumber and closes the form; the help button only opens help. After ShowDialog
 * returns, Show reads that index and the show-again checkbox, then disposes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Devart.Shell
{
  internal sealed class CustomMessageForm : Devart.Shell.Controls.SizeableDialog
  {
    private const int ButtonHeight = 23;
    private const int MinimumButtonWidth = 75;
    private const int MinimumWidth = 200;
    private const int HDistanceFromForm = 64;
    /// <summary>
    /// Rounding step for button widths in CalculateButtons; the constructor also uses it as the
    /// 10-pixel value for every margin and for the gap between buttons.
    /// </summary>
    private const int DiscreteButtonWidth = 10;
    /// <summary>
    /// Padding added to each button width after rounding and after the 75-pixel minimum is applied.
    /// </summary>
    private const int ButtonWidthDelta = 5;

    private Panel pnMessage;
    private Devart.Shell.Controls.TextLabel lbMessage;
    private DevExpress.XtraEditors.SimpleButton buttonHelp;
    private System.Drawing.Icon icon;
    private DevExpress.XtraEditors.CheckEdit cbShowAgain;

    /// <summary>
    /// Margins around the icon, the text and the button row; Initialize counts each one on both
    /// sides. InitIcon sets the icon margins to 0 when no icon loads.
    /// </summary>
    private int iconWidthMargin;
    private int iconHeightMargin;
    private int textWidthMargin;
    private int textHeightMargin;
    private int buttonsHeightMargin;
    private int buttonOffset;
    private List<DevExpress.XtraEditors.SimpleButton> buttons;
    private string helpKeyword;
    /// <summary>
    /// Index returned by Show. It is -1 until Show presets it to the cancel index, or to 0 for a
    /// single button, so closing the window without a click still yields a value.
    /// </summary>
    private int pressedButtonNumber;
    /// <summary>
    /// Top-left point where OnPaint draws the icon; Initialize sets it.
    /// </summary>
    private Point iconDrawOrigin;
    /// <summary>
    /// Measured size of the message text passed to Show; InitMessage widens it by 2 and uses it for
    /// the label and the panel.
    /// </summary>
    private Size messageSize;

    /// <summary>
    /// Sets fixed dialog defaults only; the start position, message, buttons and final client size
    /// come later from Initialize.
    /// </summary>
    private CustomMessageForm()
    {
      this.iconWidthMargin = DiscreteButtonWidth;
      this.iconHeightMargin = DiscreteButtonWidth;
      this.textWidthMargin = DiscreteButtonWidth;
      this.textHeightMargin = DiscreteButtonWidth;
      this.buttonsHeightMargin = DiscreteButtonWidth;
      this.buttonOffset = DiscreteButtonWidth;

      this.buttons = new List<DevExpress.XtraEditors.SimpleButton>(4);
      this.helpKeyword = String.Empty;
      this.pressedButtonNumber = -1;
      this.iconDrawOrigin = Point.Empty;
      this.messageSize = Size.Empty;

      SuspendLayout();
      //
      // CustomMessageForm
      //
      ClientSize = new Size(392, 93);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "CustomMessageForm";
      StartPosition = FormStartPosition.CenterScreen;
      Text = "";
      Font = Devart.Shell.Utils.WinUtils.FontTahoma;
      ShowInTaskbar = false;

      lbMessage = new Devart.Shell.Controls.TextLabel();
      lbMessage.BackColor = BackColor;

      pnMessage = new Panel();

      // With no main window, or one whose handle is not yet created, the dialog takes the product
      // icon and appears in the taskbar on its own.
      if (ServiceManager.MainWindow == null
        || ServiceManager.MainWindow.Handle == IntPtr.Zero)
      {
        this.Icon = ServiceManager.Shell.ProductInfo.Icon;
        this.ShowInTaskbar = true;
      }
      ResumeLayout(false);
    }

    /// <summary>
    /// 65% of the primary monitor width; e.g. 1920 gives 1248. A wider message scrolls inside
    /// pnMessage.
    /// </summary>
    internal static int MaxMessageWidth
    {
      get { return (int)(SystemInformation.PrimaryMonitorSize.Width * 0.65f); }
    }

    /// <summary>
    /// 20% of the primary monitor height; e.g. 1080 gives 216.
    /// </summary>
    internal static int MaxMessageHeight
    {
      get { return (int)(SystemInformation.PrimaryMonitorSize.Height * 0.2f); }
    }

    /// <summary>
    /// Must run before Initialize, because InitMessage sizes the label from this value.
    /// </summary>
    internal void SetMessageSize(Size value)
    {
      this.messageSize = value;
    }

    /// <summary>
    /// defaultButton and cancelButton are indexes into buttonTexts. The result is the clicked
    /// index, or the preset value (cancelButton, or 0 for a single button) when the dialog closes
    /// without a click.
    /// </summary>
    internal static int Show(
      IWin32Window owner,
      string message,
      string caption,
      string helpKeyword,
      string[] buttonTexts,
      int defaultButton,
      int cancelButton,
      MessageBoxIcon icon,
      Size messageSize,
      bool displayShowAgainCheckBox,
      out bool showAgain)
    {
      CustomMessageForm form = new CustomMessageForm();
      form.SetMessageSize(messageSize);
      form.Text = caption;
      form.helpKeyword = helpKeyword;
      // The help text is appended last, so its index equals the original button count, and
      // Initialize later takes the last button it sets up as buttonHelp.
      if (!string.IsNullOrEmpty(helpKeyword))
      {
        string[] buttons = new string[buttonTexts.Length + 1];
        Array.Copy(buttonTexts, buttons, buttonTexts.Length);
        buttons[buttons.Length - 1] = GlossaryRes.HelpButton;
        buttonTexts = buttons;
      }
      
      form.Initialize(owner, message, buttonTexts, defaultButton, cancelButton, icon, displayShowAgainCheckBox);

      if (buttonTexts.Length > 1)
      {
        // With several buttons and no valid cancel index, closing the window has no answer, so the
        // system menu Close item is disabled.
        if (cancelButton == -1 || cancelButton > buttonTexts.Length - 1)
          Devart.Shell.Utils.WinUtils.EnableMenuItem(form.Handle, Devart.Common.UnsafeNativeMethods.SC_CLOSE, false);
      }

      // Presets the result so a close through the caption, Alt+F4 or Escape returns a defined
      // index.
      if (buttonTexts.Length == 1)
        form.pressedButtonNumber = 0;
      else
        form.pressedButtonNumber = cancelButton;

      // Plays the system sound that matches the icon. Error, Warning and Information share enum
      // values with Hand, Exclamation and Asterisk, so they beep too; other icons stay silent.
      if (icon == MessageBoxIcon.Hand)
        Devart.Common.UnsafeNativeMethods.MessageBeep(Devart.Common.UnsafeNativeMethods.MB_ICONHAND);
      else if (icon == MessageBoxIcon.Exclamation)
        Devart.Common.UnsafeNativeMethods.MessageBeep(Devart.Common.UnsafeNativeMethods.MB_ICONEXCLAMATION);
      else if (icon == MessageBoxIcon.Asterisk)
        Devart.Common.UnsafeNativeMethods.MessageBeep(Devart.Common.UnsafeNativeMethods.MB_ICONASTERISK);
      else if (icon == MessageBoxIcon.Question)
        Devart.Common.UnsafeNativeMethods.MessageBeep(Devart.Common.UnsafeNativeMethods.MB_ICONQUESTION);

      form.ShowDialog(owner);

      // The checkbox means "do not show again", so its state is inverted; without the checkbox the
      // result is true.
      showAgain = displayShowAgainCheckBox ? !form.cbShowAgain.Checked : true;

      // The result is read before Dispose; the form is not touched after that.
      int result = form.pressedButtonNumber;
      form.Dispose();
      return result;
    }

    /// <summary>
    /// Measures through a 1x1 bitmap's Graphics, so no window handle is needed. It uses the Tahoma
    /// font the form also uses, and ToSize truncates the fractional size.
    /// </summary>
    internal static Size GetStringSize(string text)
    {
      Size textSize;
      using (Bitmap bitmap = new Bitmap(1, 1))
      using (Graphics g = Graphics.FromImage(bitmap))
      {
        textSize = g.MeasureString(text, Devart.Shell.Utils.WinUtils.FontTahoma).ToSize();
      }

      return textSize;
    }

    protected override void Dispose(bool disposing)
    {
      // The icon loaded by InitIcon belongs to the form and is released here, after the base
      // dispose.
      base.Dispose(disposing);
      if (this.icon != null)
      {
        this.icon.Dispose();
        this.icon = null;
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      // Fills the icon area with the back color, then draws the icon at the origin Initialize
      // computed.
      if (icon != null)
      {
        Graphics g = e.Graphics;
        using (Brush brush = new SolidBrush(this.BackColor))
        {
          g.FillRectangle(brush, this.iconDrawOrigin.X, this.iconDrawOrigin.Y, this.icon.Width, this.icon.Height);
        }
        g.DrawIcon(icon, iconDrawOrigin.X, iconDrawOrigin.Y);
      }
    }

    protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
    {
      // Ctrl+C or Ctrl+Insert copy a text summary of the box only when the message label lacks
      // focus; otherwise the key goes to the base handling.
      if (!lbMessage.Focused)
      {
        if ((keyData & System.Windows.Forms.Keys.Control) != 0)
        {
          if (((keyData & System.Windows.Forms.Keys.KeyCode) == System.Windows.Forms.Keys.C) ||
              ((keyData & System.Windows.Forms.Keys.KeyCode) == System.Windows.Forms.Keys.Insert))
          {
            string crlf = Environment.NewLine;
            // The summary reads: a line of 27 dashes, the caption, dashes, the message, dashes,
            // then each button text with its '&' removed and followed by three spaces (e.g. "&Yes"
            // becomes "Yes   "), a newline and dashes.
            string sline = "".PadRight(27, '-') + crlf;
            string txt = sline + this.Text + crlf + sline + lbMessage.Text + crlf + sline;
            foreach (DevExpress.XtraEditors.SimpleButton button in this.buttons)
              txt += button.Text.Replace("&", "") + " ".PadRight(3);
            txt += crlf + sline;
            // Stored as both ANSI and Unicode text; returning true consumes the key.
            Devart.Shell.Utils.MiscUtils.SetDataToClipboard(txt, DataFormats.Text);
            Devart.Shell.Utils.MiscUtils.SetDataToClipboard(txt, DataFormats.UnicodeText);
            return true;
          }
        }
      }
      return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// F1 opens help for the same keyword as the help button; Handled tells whether help was shown.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      hevent.Handled = Devart.Shell.Utils.MiscUtils.ShowHelpFromF1Keyword(helpKeyword);
    }
    
    /// <summary>
    /// Measures each text with the form's font on this form's window, which creates the handle if
    /// needed. Widths are truncated to whole pixels and adjusted later by CalculateButtons.
    /// </summary>
    private int[] GetStringWidthes(string[] texts)
    {
      int[] buttonWidthes = new int[texts.Length];
      using (Graphics g = Graphics.FromHwnd(Handle))
      {
        for (int i = 0; i < texts.Length; i++)
          buttonWidthes[i] = (int)g.MeasureString(texts[i], this.Font).Width;
      }
      return buttonWidthes;
    }

    private void InitIcon(MessageBoxIcon icon)
    {
      this.icon = Devart.Shell.Utils.WinUtils.LoadStdIcon(icon);

      // With no icon both icon margins become 0, so the icon column collapses to zero width and
      // the message starts at textWidthMargin.
      if (this.icon == null)
        iconWidthMargin = iconHeightMargin = 0;
    }

    private void InitAgainCheckBox()
    {
      // Created here; Initialize positions it under the icon and message area.
      cbShowAgain = new DevExpress.XtraEditors.CheckEdit();
      cbShowAgain.Properties.AutoWidth = true;
      cbShowAgain.Text = StringsRes.DoNotShowMessageAgain;

      this.Controls.Add(cbShowAgain);
    }

    /// <summary>
    /// Makes pnMessage a scrolling view over lbMessage. The label keeps the full text size, the
    /// panel is capped at MaxMessageWidth by MaxMessageHeight, and the panel grows by a scrollbar's
    /// thickness where a bar will show.
    /// </summary>
    private void InitMessage(string message)
    {
      this.messageSize.Width += 2;
      this.lbMessage.Location = Point.Empty;
      this.lbMessage.Size = this.messageSize;
      this.lbMessage.Text = message;

      this.pnMessage.AutoScroll = true;
      this.pnMessage.BorderStyle = BorderStyle.None;

      this.pnMessage.Width = Math.Min(CustomMessageForm.MaxMessageWidth, this.messageSize.Width);

      // Overflow in either direction widens the panel by a vertical scrollbar; e.g. on 1920x1080 a
      // 1500x100 message gives 1248 plus the bar.
      if (this.messageSize.Width > CustomMessageForm.MaxMessageWidth
        || this.messageSize.Height > CustomMessageForm.MaxMessageHeight)
        this.pnMessage.Width += SystemInformation.VerticalScrollBarWidth;

      // Capped height; e.g. a 300-pixel-high message on a 1080-pixel screen gets a 216-pixel panel
      // and scrolls vertically.
      this.pnMessage.Height = Math.Min(this.messageSize.Height, CustomMessageForm.MaxMessageHeight);

      // if pnMessage.Height greater than messageSize.Height then HScrollBar did not appear
      if (this.pnMessage.Height == this.messageSize.Height
        && this.messageSize.Width > this.pnMessage.Width)
        this.pnMessage.Height += SystemInformation.HorizontalScrollBarHeight;

      // With large system fonts both controls grow by 1 pixel on each side and move 1 pixel up and
      // left.
      if (Devart.Shell.Utils.WinUtils.SystemHasLargeFonts)
      {
        this.pnMessage.Bounds = Rectangle.Inflate(this.pnMessage.Bounds, 1, 1);
        this.lbMessage.Bounds = Rectangle.Inflate(this.lbMessage.Bounds, 1, 1);
      }

      // The panel goes on the form and the label inside it, so the panel's AutoScroll scrolls the
      // label.
      this.Controls.Add(this.pnMessage);
      this.pnMessage.Controls.Add(this.lbMessage);
    }

    /// <summary>
    /// Changes the caller's widths in place. Each width is rounded up to a multiple of 10, raised
    /// to at least 75, then given 5 more: 42 → 50 → 75 → 80, and 113 → 120 → 125.
    /// </summary>
    private void CalculateButtons(int[] buttonWidth)
    {
      List<int> group = new List<int>();
      List<int> buttons = new List<int>();

      for (int i = 0; i < buttonWidth.Length; i++)
      {
        group.Add(i);
        buttonWidth[i] = (buttonWidth[i] + DiscreteButtonWidth - 1) / DiscreteButtonWidth * DiscreteButtonWidth;

        if (buttonWidth[i] < MinimumButtonWidth)
          buttonWidth[i] = MinimumButtonWidth;
        buttonWidth[i] += ButtonWidthDelta;
      }

      // Each pass starts a group with the first ungrouped button. It scans the rest from the end
      // and adds any width within 45 of both the group's current min and max, so the range widens
      // as it goes. For 80, 125, 200: 200 is skipped and 125 joins, so the first two become 125
      // and 200 stands alone.
      while (group.Count != 0)
      {
        buttons.Add(group[0]);
        group.RemoveAt(0);

        int maxW = buttonWidth[buttons[0]];
        int minW = maxW;

        int z;

        int MAX_W_BETWEEN_BUTTONS_OF_ONE_GROUP = 45;

        for (int i = group.Count - 1; i >= 0; i--)
        {
          z = buttonWidth[group[i]];
          if (Math.Abs(z - minW) <= MAX_W_BETWEEN_BUTTONS_OF_ONE_GROUP
            && Math.Abs(z - maxW) <= MAX_W_BETWEEN_BUTTONS_OF_ONE_GROUP)
          {
            buttons.Add(group[i]);
            group.RemoveAt(i);

            if (z > maxW)
              maxW = z;
            else if (z < minW)
              minW = z;
          }
        }

        for (int i = 0; i < buttons.Count; i++)
          buttonWidth[buttons[i]] = maxW;

        buttons.Clear();
      }
    }
    
    /// <summary>
    /// The order matters. Widths are measured, the message panel is sized, and the icon is loaded,
    /// which may zero its margins. Widths are then normalised, and only then are panel sizes and
    /// positions computed; SetMessageSize must have run first.
    /// </summary>
    private void Initialize(
      IWin32Window owner,
      string message,
      string[] buttonTexts,
      int defaultButton,
      int cancelButton,
      MessageBoxIcon icon,
      bool displayShowAgainCheckBox)
    {
      int[] buttonWidth = GetStringWidthes(buttonTexts);

      InitMessage(message);

      // second - calculate the BOUNDS of icon and message items
      InitIcon(icon);
      if (displayShowAgainCheckBox)
        InitAgainCheckBox();

      CalculateButtons(buttonWidth);
      Size iconSize = (this.icon != null) ? this.icon.Size : Size.Empty;
      Size pnlMessageSize = pnMessage.Size;

      // calculate the length of all buttons text with button offsets
      int messageWidth = (buttonOffset * (buttonWidth.Length - 1));
      for (int i = 0; i < buttonWidth.Length; i++)
        messageWidth += buttonWidth[i];

      // Row width is the widths plus a 10-pixel gap between neighbours; e.g. two 80-pixel buttons
      // give 170. With a 32x32 icon and a 300x40 panel, the icon column is 52 wide and the shared
      // height is max(52, 60) = 60. The message column is max(320, 200, 246) = 320, and the button
      // row is max(298, 372) = 372 wide and 43 high. ClientSize is therefore 372x103.
      Size buttonsSize = new Size(messageWidth, ButtonHeight);

      // DECIDE THE SIZE ot THE ICON + MESSAGE PANEL, DEPENDING ON EACH OTHER
      int iconPanelHeight = (Math.Max(iconSize.Height + iconHeightMargin * 2, pnlMessageSize.Height + textHeightMargin * 2));
      // determine the size of the icon panel
      Size iconPanelSize = new Size(iconSize.Width + iconWidthMargin * 2, iconPanelHeight);
      // determine the size of the message panel
      Size messagePanelSize = new Size(Math.Max(pnlMessageSize.Width + textWidthMargin * 2, Math.Max(CustomMessageForm.MinimumWidth,
                                    buttonsSize.Width + 128 - (iconSize.Width + iconWidthMargin * 2))), iconPanelHeight);
      // default buttons panel size depends on the buttons, as well as on the two above panels sizes
      Size buttonsPanelSize = new Size(Math.Max(CustomMessageForm.MinimumWidth, Math.Max(buttonsSize.Width + 128,
                                    iconPanelSize.Width + messagePanelSize.Width)), buttonsSize.Height + buttonsHeightMargin * 2);

      // we know the dimensions of the icon + message panel, then we could determine
      // the SIZE OF THE FORM
      ClientSize = new Size(Math.Max(buttonsPanelSize.Width, CustomMessageForm.MinimumWidth),
          iconPanelSize.Height + buttonsPanelSize.Height + (displayShowAgainCheckBox ? 26 : 0));

      // initialize the LOCATION OF THE ICON AND THE MESSAGE PANEL
      if (this.icon != null)
      {
        // center the icon within the x panel's space
        iconDrawOrigin.X = (iconPanelSize.Width - iconSize.Width) / 2;
        // center the icon within the y panel's space
        iconDrawOrigin.Y = (iconPanelHeight - iconSize.Height) / 2;

        // to locate the message panel we must know the width of the icon's panel
        pnMessage.Left = iconPanelSize.Width + textWidthMargin;
      }
      else
      {
        pnMessage.Left = textWidthMargin;
      }
      // Centers the panel vertically in the shared height; in the example (60-40)/2 = 10, the
      // panel's left is 52+10 = 62, and the icon origin is (10,14).
      pnMessage.Top = (iconPanelHeight - pnlMessageSize.Height) / 2;

      if (displayShowAgainCheckBox)
      {
          // Sits just below the icon and message area, lined up with the message; the 26 pixels
          // added to ClientSize and to each button's Top keep it clear of the buttons.
          cbShowAgain.Location = new Point(pnMessage.Left, iconPanelHeight);
      }

      // set the location of the first button
      int left = (ClientSize.Width - messageWidth) / 2;

      // hide unused buttons
      for (int i = buttonTexts.Length; i < buttons.Count; i++)
        buttons[i].Visible = false;

      // After the loop this holds the last button set up, which is the help button when a help
      // keyword was given.
      DevExpress.XtraEditors.SimpleButton button = null;
      // setup buttons
      for (int i = 0; i < buttonTexts.Length; i++)
      {
        // Existing entries of the buttons list are reused and shown again; new buttons are created
        // and added as needed.
        if (i < buttons.Count)
        {
          button = buttons[i];
          button.Visible = true;
        }
        else
        {
          button = new DevExpress.XtraEditors.SimpleButton();
          buttons.Add(button);
        }

        button.Width = buttonWidth[i];
        button.Height = CustomMessageForm.ButtonHeight;
        button.Left = left;
        // Centered in the button row, (43-23)/2 = 10 pixels below the message area, plus 26 when
        // the checkbox is shown.
        button.Top = iconPanelHeight + (buttonsPanelSize.Height - buttonsSize.Height) / 2 + (displayShowAgainCheckBox ? 26 : 0);

        button.Text = buttonTexts[i];
        // AnyButton_Click returns the index stored in Tag through pressedButtonNumber.
        button.Tag = i;
        button.Click += new EventHandler(AnyButton_Click);
        this.Controls.Add(button);

        if (defaultButton == i)
          button.Select();

        // Escape then clicks this button, so its index becomes the result.
        if (cancelButton == i)
          this.CancelButton = button;

        left += buttonWidth[i] + buttonOffset;
      }

      // determine the help button (last button)
      buttonHelp = string.IsNullOrEmpty(helpKeyword) ? null : button;

      // With an owner the dialog centers on it instead of on the screen.
      if (owner != null)
        this.StartPosition = FormStartPosition.CenterParent;
    }

    /// <summary>
    /// Shared click handler for every button.
    /// </summary>
    private void AnyButton_Click(object sender, EventArgs e)
    {
      DevExpress.XtraEditors.SimpleButton button = sender as DevExpress.XtraEditors.SimpleButton;

      if (button == null)
        return;

      if (button == buttonHelp)
      {
        Devart.Shell.Utils.MiscUtils.ShowHelpFromF1Keyword(helpKeyword);
        return;
      }
      // Recorded after the help check, so a help click never becomes the stored result.
      pressedButtonNumber = (int)button.Tag;
      this.Close();
    }
  }
}
