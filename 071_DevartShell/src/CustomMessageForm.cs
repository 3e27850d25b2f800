/*
 * Shows a modal message box and returns the zero-based index of the button the user chose. Show
 * creates the form, measures the message against the caption, appends a Help button when a help
 * keyword is given, and calls Initialize. Initialize lays out an icon column, a message panel that
 * scrolls when the text is large, an optional check box and a centered row of buttons. Each
 * button's Tag holds its index, and a click stores that index in pressedButtonNumber before
 * closing. After the dialog closes, Show writes the check box state back through its ref
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using Devart.Shell.Images;
using Devart.Common;

namespace Devart.Shell
{
  internal sealed class CustomMessageForm : SizeableDialog
  {
    private const int ButtonHeight = 23;
    private const int MinimumButtonWidth = 75;
    private const int MinimumWidth = 200;
    /// <summary>
    /// Horizontal space kept on each side of the button row; the layout adds it twice to the width
    /// of the row.
    /// </summary>
    private const int HDistanceFromForm = 64;
    /// <summary>
    /// Button widths are rounded up to a multiple of this value before the minimum width and
    /// ButtonWidthDelta are applied.
    /// </summary>
    private const int DiscreteButtonWidth = 10;
    private const int ButtonWidthDelta = 5;

    /// <summary>
    /// These margins are not constant: InitIcon sets both icon margins to zero when there is no
    /// icon, so an icon-less layout has no empty column.
    /// </summary>
    private int iconWidthMargin = 10;
    private int iconHeightMargin = 10;
    private int textWidthMargin = 10;
    private int textHeightMargin = 10;
    private int buttonsHeightMargin = 10;
    private int buttonOffset = 10;

    private List<SimpleButton> buttons = new List<SimpleButton>(4);
    private XtraPanel pnMessage;
    private TextLabel lbMessage;
    private LabelControl lbFalseMessage;
    private SimpleButton buttonHelp;
    private Image icon;
    private CheckEdit chkAdditionalQuestion;
    private string helpKeyword = string.Empty;
    /// <summary>
    /// Show overwrites this with the result used when no button is clicked; AnyButton_Click
    /// replaces it with the clicked button's index.
    /// </summary>
    private int pressedButtonNumber = -1;
    /// <summary>
    /// Set by Initialize and read by OnPaint, because the icon is painted straight onto the form
    /// rather than held by a control.
    /// </summary>
    private Point iconDrawOrigin = Point.Empty;
    /// <summary>
    /// Holds the measured text size (widened by CalculateMessageSize, then by 2 pixels in
    /// InitMessage) until it sizes the label.
    /// </summary>
    private Size messageSize = Size.Empty;

    private CustomMessageForm()
    {
      this.SuspendLayout();
      ((System.Windows.Forms.Control)this).ClientSize = new System.Drawing.Size(392, 93);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
      ((System.Windows.Forms.Control)this).Name = "CustomMessageForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "";
      this.Font = VisualStyleConstants.FontUI;
      ((Form)this).ShowInTaskbar = false;
      lbMessage = new TextLabel();
      lbFalseMessage = new LabelControl();
      ((System.Windows.Forms.Control)lbFalseMessage).Visible = false;
      lbMessage.Font = VisualStyleConstants.FontUI;
      ((System.Windows.Forms.Control)lbMessage).BackColor = this.BackColor;
      pnMessage = new XtraPanel();
      // With no main window, or one whose handle is zero, the dialog takes the product icon and
      // shows in the taskbar.
      if ((ServiceManager.MainWindow == null) || (ServiceManager.MainWindow.Handle == IntPtr.Zero))
      {
        this.Icon = ServiceManager.Shell.ProductInfo.Icon;
        ((Form)this).ShowInTaskbar = true;
      }
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Caps the visible message width at 65% of the primary monitor width, for example 1248 pixels
    /// on a 1920-pixel screen.
    /// </summary>
    internal static int MaxMessageWidth
    {
      get { return (int)(SystemInformation.PrimaryMonitorSize.Width * 0.65f); }
    }

    /// <summary>
    /// Caps the visible message height at 20% of the primary monitor height, for example 216 pixels
    /// on a 1080-pixel screen.
    /// </summary>
    internal static int MaxMessageHeight
    {
      get
      {
        return (int)(SystemInformation.PrimaryMonitorSize.Height * 0.2f);
      }
    }

    /// <summary>
    /// The caption's width replaces the message width only when it is wider and still under
    /// MaxMessageWidth; the height always comes from the message. For example, a 300x15 message
    /// with a 400-pixel caption gives 400x15.
    /// </summary>
    internal void CalculateMessageSize(string message, string caption)
    {
      this.messageSize = GetStringSize(message);
      Size stringSize = GetStringSize(caption);
      if (stringSize.Width < MaxMessageWidth && stringSize.Width > this.messageSize.Width)
        this.messageSize.Width = stringSize.Width;
    }

    /// <summary>
    /// defaultButton and cancelButton are indices into buttonTexts. helpKeyword must be stored
    /// before Initialize runs, because Initialize checks it to decide whether the last button is
    /// the Help button.
    /// </summary>
    internal static int Show(IWin32Window owner, string message, string caption, string helpKeyword,
                             string[] buttonTexts, int defaultButton, int cancelButton, MessageBoxIcon icon,
                             string checkBoxText, ref bool checkBoxChecked)
    {
      CustomMessageForm messageBox = new CustomMessageForm();
      messageBox.CalculateMessageSize(message, caption);
      messageBox.Text = caption;
      messageBox.helpKeyword = helpKeyword;

      // Help is appended as the last button, and Initialize treats the last button it creates as
      // buttonHelp.
      if (!string.IsNullOrEmpty(helpKeyword))
      {
        string[] extendedButtonTexts = new string[buttonTexts.Length + 1];
        Array.Copy(buttonTexts, extendedButtonTexts, buttonTexts.Length);
        extendedButtonTexts[extendedButtonTexts.Length - 1] = GlossaryRes.HelpButton;
        buttonTexts = extendedButtonTexts;
      }

      messageBox.Initialize(owner, message, buttonTexts, defaultButton, cancelButton, icon, checkBoxText);

      // With several buttons and no valid cancel index, the system Close command is disabled, so
      // the user has to pick a button.
      if (buttonTexts.Length > 1)
      {
        if (cancelButton == -1 || cancelButton > buttonTexts.Length - 1)
          Common.Utils.WinUtils.EnableMenuItem(messageBox.Handle, NativeMethods.SC_CLOSE, false);
      }

      // When there is a single button, closing the dialog any other way still returns 0. Otherwise
      // it returns cancelButton, which may be -1.
      if (buttonTexts.Length == 1)
        messageBox.pressedButtonNumber = 0;

      else
        messageBox.pressedButtonNumber = cancelButton;

      if (messageBox.chkAdditionalQuestion != null)
        messageBox.chkAdditionalQuestion.Checked = checkBoxChecked;

      // Plays the system sound that matches the icon. MessageBoxIcon.None plays nothing.
      if (icon == MessageBoxIcon.Hand)
        UnsafeNativeMethods.MessageBeep(NativeMethods.MB_ICONERROR);

      else if (icon == MessageBoxIcon.Exclamation)
        UnsafeNativeMethods.MessageBeep(NativeMethods.MB_ICONWARNING);
      
      else if (icon == MessageBoxIcon.Asterisk)
        UnsafeNativeMethods.MessageBeep(NativeMethods.MB_ICONINFORMATION);
      
      else if (icon == MessageBoxIcon.Question)
        UnsafeNativeMethods.MessageBeep(NativeMethods.MB_ICONQUESTION);
      
      // Initialize switches the position to CenterParent when an owner is given.
      if (owner == null)
        messageBox.StartPosition = FormStartPosition.CenterScreen;
      
      messageBox.ShowDialog(owner);

      // The check box exists only when checkBoxText is non-empty, so the control is read only in
      // that case.
      checkBoxChecked = !string.IsNullOrEmpty(checkBoxText) && messageBox.chkAdditionalQuestion.Checked;
      int result = messageBox.pressedButtonNumber;
      // The Dispose override also releases the icon image that InitIcon loaded.
      messageBox.Dispose();
      return result;
    }

    internal static Size GetStringSize(string text)
    {
      return TextRenderer.MeasureText(text, VisualStyleConstants.FontUI);
    }

    /// <summary>
    /// The icon is loaded for each form by InitIcon, so the form disposes it here. Setting it to
    /// null makes a second Dispose call skip it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (icon != null)
      {
        icon.Dispose();
        icon = null;
      }
    }

    /// <summary>
    /// Each time the dialog becomes visible, it is brought to the foreground and to the top of the
    /// Z order without being moved or resized.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);

      if (((Form)this).Visible)
      {
        UnsafeNativeMethods.SetForegroundWindow(this.Handle);
        UnsafeNativeMethods.SetWindowPos(this.Handle, NativeMethods.HWND_TOP, 0, 0, 0, 0, 
          NativeMethods.SWP_NOSIZE|NativeMethods.SWP_NOMOVE); 
      }
    }

    /// <summary>
    /// The form's back color is filled under the icon before the image is drawn at iconDrawOrigin.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      if (icon != null)
      {
        Graphics graphics = e.Graphics;
        using (Brush brush = new SolidBrush(this.BackColor)) // erase background
        {
          graphics.FillRectangle(brush, iconDrawOrigin.X, iconDrawOrigin.Y, icon.Width, icon.Height);
        }
        graphics.DrawImage(icon, iconDrawOrigin.X, iconDrawOrigin.Y);
      }
    }

    /// <summary>
    /// Ctrl+C or Ctrl+Insert, pressed while the message label does not have focus, copies the whole
    /// box as text. The copy has a 27-dash line, the caption, a dash line, the message, a dash
    /// line, the button labels with their ampersands removed and each followed by three spaces, and
    /// a closing dash line. The text is placed in both the Text and UnicodeText formats.
    /// </summary>
    protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
    {
      if (!lbMessage.Focused && (keyData & System.Windows.Forms.Keys.Control) != 0)
      {
        if ((keyData & System.Windows.Forms.Keys.KeyCode) == System.Windows.Forms.Keys.C
          || (keyData & System.Windows.Forms.Keys.KeyCode) == System.Windows.Forms.Keys.Insert)
        {
          var lineSeparator = Environment.NewLine;
          var caption = new string('-', 27) + lineSeparator;
          var text = caption + this.Text + lineSeparator + caption + lbMessage.Text + lineSeparator + caption;
          foreach (var button in buttons)
          {
            // For example, buttons "&Yes" and "&No" add "Yes   No   ".
            text += button.Text.Replace("&", "") + " ".PadRight(3);
          }
          text += lineSeparator + caption;

          Common.Utils.MiscUtils.SetDataToClipboard(text, DataFormats.Text);
          Common.Utils.MiscUtils.SetDataToClipboard(text, DataFormats.UnicodeText);
          return true;
        }
      }

      return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// F1 opens help for the same keyword as the Help button, and Handled reports whether help was
    /// shown.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      hevent.Handled = Common.Utils.MiscUtils.ShowHelpFromF1Keyword(helpKeyword);
    }

    /// <summary>
    /// Measures each button text with GDI+ MeasureString in the form's font, truncating each width
    /// to an int; CalculateButtons later adjusts these widths in place.
    /// </summary>
    int[] GetStringWidthes(string[] texts)
    {
      int[] result = new int[texts.Length];

      using (Graphics g = Graphics.FromHwnd(this.Handle))
        for (int i = 0; i < texts.Length; i++)
          result[i] = (int)g.MeasureString(texts[i], this.Font).Width;

      return result;
    }

    void AnyButton_Click(object sender, EventArgs e)
    {
      SimpleButton button = sender as SimpleButton;
      if (button == null)
        return;
      
      // The Help button does not close the dialog and never becomes the result.
      if (button == buttonHelp)
      {
        Common.Utils.MiscUtils.ShowHelpFromF1Keyword(helpKeyword);
        return;
      }
      // The Tag was set to the button's index in Initialize, so the result matches the position in
      // buttonTexts.
      pressedButtonNumber = (int)button.Tag;
      
      Close();
    }

    /// <summary>
    /// Loads a 32x32 image for each icon kind. With MessageBoxIcon.None, the icon stays null and
    /// the icon margins drop to zero.
    /// </summary>
    void InitIcon(MessageBoxIcon icon)
    {
      switch (icon)
      {
        case MessageBoxIcon.None:
          this.icon = null;
          break;
        case MessageBoxIcon.Question:
          this.icon = Common.XamlImage.Load(ShellImages.Help_32x, 32, 32, true);
          break;
        case MessageBoxIcon.Exclamation:
          this.icon = Common.XamlImage.Load(ShellImages.Warning_32x, 32, 32, true);
          break;
        case MessageBoxIcon.Asterisk:
          this.icon = Common.XamlImage.Load(ShellImages.Information_32, 32, 32, true);
          break;
        case MessageBoxIcon.Hand:
          this.icon = Common.XamlImage.Load(ShellImages.Error_32x, 32, 32, true);
          break;
      }
      if (this.icon == null)
        iconWidthMargin = iconHeightMargin = 0;
    }

		/// <summary>
		/// Initialize places this check box under the message area and adds 26 pixels of form
		/// height for it.
		/// </summary>
		void InitCheckBox(string checkBoxText)
		{
			chkAdditionalQuestion = new CheckEdit();
			chkAdditionalQuestion.Properties.AutoWidth = true;
			chkAdditionalQuestion.Text = checkBoxText;
			Controls.Add(chkAdditionalQuestion);
		}

    /// <summary>
    /// The panel shows at most MaxMessageWidth by MaxMessageHeight of the label. A vertical scroll
    /// bar's width is reserved whenever the text exceeds either limit, and a horizontal scroll
    /// bar's height is added when only the width overflows. For example, on 1920x1080 a 1500x100
    /// text gives a panel 1248 wide plus the scroll bar width, and 100 high plus the scroll bar
    /// height.
    /// </summary>
    void InitMessage(string message)
    {
      messageSize.Width += 2; 
      lbMessage.Location = Point.Empty;
      lbMessage.Size = messageSize;
      lbMessage.Text = message;

      ((System.Windows.Forms.ScrollableControl)pnMessage).AutoScroll = true;
      pnMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;

      ((System.Windows.Forms.Control)pnMessage).Width = Math.Min(MaxMessageWidth, this.messageSize.Width);
      if (this.messageSize.Width > MaxMessageWidth ||
        this.messageSize.Height > MaxMessageHeight)
        ((System.Windows.Forms.Control)pnMessage).Width += SystemInformation.VerticalScrollBarWidth;
      ((System.Windows.Forms.Control)pnMessage).Height = Math.Min(this.messageSize.Height, MaxMessageHeight);
      if (((System.Windows.Forms.Control)pnMessage).Height == this.messageSize.Height &&
        this.messageSize.Width > ((System.Windows.Forms.Control)pnMessage).Width)
        ((System.Windows.Forms.Control)pnMessage).Height += SystemInformation.HorizontalScrollBarHeight;
      this.Controls.Add(pnMessage);
      pnMessage.Controls.Add(lbMessage);
      pnMessage.Controls.Add(lbFalseMessage);
      lbMessage.ForeColor = lbFalseMessage.ForeColor;
    }

    /// <summary>
    /// Each width is rounded up to a multiple of 10, raised to at least 75, and widened by 5.
    /// Buttons are then grouped so that every member is within 45 pixels of both the group's
    /// smallest and largest width, and each group takes its largest width. For example, widths 43,
    /// 100 and 200 become 80, 105 and 205. Then 80 and 105 form one group, both set to 105, and 205
    /// stays alone.
    /// </summary>
    void CalculateButtons(int[] buttonWidth)
    {
      List<int> indices = new List<int>();
      List<int> groupIndices = new List<int>();

      for (int i = 0; i < buttonWidth.Length; i++)
      {
        indices.Add(i);
        buttonWidth[i] = ((buttonWidth[i] + DiscreteButtonWidth - 1) / DiscreteButtonWidth) * DiscreteButtonWidth;

        if (buttonWidth[i] < MinimumButtonWidth)
          buttonWidth[i] = MinimumButtonWidth;
        buttonWidth[i] += ButtonWidthDelta;
      }

      // Each pass seeds a group with the first unassigned button and scans the rest from the end,
      // so removing items from indices does not skip any.
      while (indices.Count != 0)
      {
        int defMin, defMax;
        groupIndices.Add(indices[0]);
        indices.RemoveAt(0);

        const int dif = 45;
        
        defMax = defMin = buttonWidth[groupIndices[0]];

        int cur;

        for (int j = indices.Count - 1; j >= 0; j--)
        {
          cur = buttonWidth[indices[j]];
          // Checking against both the minimum and the maximum keeps the spread within one group at
          // 45 pixels or less.
          if (Math.Abs(cur - defMin) <= dif && Math.Abs(cur - defMax) <= dif)
          {
            groupIndices.Add(indices[j]);
            indices.RemoveAt(j);
            if (cur > defMax)
              defMax = cur;
            else if (cur < defMin)
              defMin = cur;
          }
        }

        for (int j = 0; j < groupIndices.Count; j++)
          buttonWidth[groupIndices[j]] = defMax;

        groupIndices.Clear();
      }
    }

    /// <summary>
    /// The steps run in a fixed order. The widths are measured and the message panel is sized
    /// first, because the layout below reads pnMessage.Size, the icon margins and the adjusted
    /// button widths.
    /// </summary>
    void Initialize(IWin32Window owner, string message, string[] buttonTexts, int defaultButton,
                    int cancelButton, MessageBoxIcon icon, string checkBoxText)
    {
      int [] buttonWidth = GetStringWidthes(buttonTexts);
      bool hasAdditionalCheck = !string.IsNullOrEmpty(checkBoxText);

      InitMessage(message);
      InitIcon(icon);
      if (hasAdditionalCheck)
        InitCheckBox(checkBoxText);

      CalculateButtons(buttonWidth);

      Size iconSize = this.icon == null ? Size.Empty : this.icon.Size;
      Size messageSize = pnMessage.Size;
      
      // The row width is the sum of the button widths plus 10 pixels between each pair; for
      // example, 105, 105 and 205 give 435.
      int buttonsWidth = this.buttonOffset * (buttonWidth.Length - 1);

      for (int i = 0; i < buttonWidth.Length; i++)
        buttonsWidth += buttonWidth[i];

      Size buttonsSize = new Size(buttonsWidth, ButtonHeight);
      // The top band is tall enough for whichever is taller: the icon with its margins or the
      // message panel with its margins.
      int bigPanelHeight = Math.Max(iconSize.Height + this.iconHeightMargin * 2,
        messageSize.Height + this.textHeightMargin * 2);

      Size iconPanelSize = new Size(iconSize.Width + this.iconWidthMargin * 2, bigPanelHeight);
      // The message column grows so that the icon column plus the message column can hold the
      // button row with 64 pixels on each side, and it is never narrower than 200.
      Size messagePanelSize = new Size(Math.Max(messageSize.Width + this.textWidthMargin * 2,
        Math.Max(MinimumWidth, buttonsSize.Width + 2 * HDistanceFromForm - (iconSize.Width + this.iconWidthMargin * 2))),
        bigPanelHeight);

      // The client width is the widest of 200, the button row plus 128, and the icon column plus
      // the message column.
      Size bottomPanelSize = new Size(Math.Max(MinimumWidth, Math.Max(buttonsSize.Width +
        2 * HDistanceFromForm, iconPanelSize.Width + messagePanelSize.Width)),
        buttonsSize.Height + this.buttonsHeightMargin * 2);
      
      ((System.Windows.Forms.Control)this).ClientSize = new System.Drawing.Size(
        Math.Max(bottomPanelSize.Width, MinimumWidth),
        iconPanelSize.Height + bottomPanelSize.Height + (hasAdditionalCheck ? 26 : 0));

      if (this.icon != null)
      {
        // The icon is centered in its column and vertically in the top band, and the message panel
        // starts to the right of that column.
        this.iconDrawOrigin.X = (iconPanelSize.Width - iconSize.Width) / 2;
        this.iconDrawOrigin.Y = (bigPanelHeight - iconSize.Height) / 2;
        pnMessage.Left = iconPanelSize.Width + this.textWidthMargin;
      }
      else
        pnMessage.Left = this.textWidthMargin;

      // The message panel is vertically centered in the top band.
      pnMessage.Top = (bigPanelHeight - messageSize.Height) / 2;
      if (hasAdditionalCheck)
      {
        chkAdditionalQuestion.Location = new Point(pnMessage.Left, bigPanelHeight);
        // The check box tab index comes after every button, whose tab indices run from 1 to the
        // number of buttons.
        chkAdditionalQuestion.TabIndex = buttonTexts.Length + 1;
      }

      // The button row is centered horizontally in the final client width.
      int curX = (((System.Windows.Forms.Control)this).ClientSize.Width - buttonsWidth) / 2;
      // Buttons already in the list are reused, and any beyond the requested count are hidden.
      for (int i = buttonTexts.Length; i < buttons.Count; i++)
        buttons[i].Visible = false;

      SimpleButton newButton = null;
      for (int i = 0; i < buttonTexts.Length; i++)
      {
        if (i < buttons.Count)
        {
          newButton = buttons[i];
          newButton.Visible = true;
        }
        else
        {
          newButton = new SimpleButton();
          buttons.Add(newButton);
        }
        newButton.Width = buttonWidth[i];
        newButton.Height = ButtonHeight;
        newButton.Left = curX;
        newButton.Top = bigPanelHeight + (bottomPanelSize.Height - buttonsSize.Height) / 2 + (hasAdditionalCheck ? 26 : 0);
        newButton.Text = buttonTexts[i];
        newButton.Tag = i;
        newButton.TabIndex = i + 1;
        newButton.Click += AnyButton_Click;

        this.Controls.Add(newButton);
        // Selecting the default button gives it the initial focus.
        if (defaultButton == i)
          newButton.Select();

        // This button becomes the form's CancelButton, so Escape clicks it and the result is its
        // index.
        if (cancelButton == i)
          CancelButton = newButton;
        
        curX += buttonWidth[i] + this.buttonOffset;
      }

      // Show appends Help as the last text, so the last button created is the Help button when a
      // keyword is set; otherwise buttonHelp is null.
      buttonHelp = string.IsNullOrEmpty(helpKeyword) ? null : newButton;

      if (owner != null)
        StartPosition = FormStartPosition.CenterParent;
    }
  }
}
