/*
 * Shows a modal message box with caller-supplied button labels, an optional Help button, an
 * optional check box and a standard icon. Form is the entry point: it creates the dialog, appends
 * the Help label when a help topic is given, and has ApplyParameters measure and lay out the text
 * panel, icon, check box and buttons. It seeds resultIndex with the cancel index (or 0 for a
 * single button), shows the dialog, and returns resultIndex, which OnButtonClick overwrites with
 * the clicked button's index. Ctrl+C copies the whole dialog as text, and F1 or the Help button
 * shows help without closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Common;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;

using XEditors = DevExpress.XtraEditors;

namespace Devart.Shell.Vs {
    /// <summary>
    /// Only Form creates instances, because the constructor is private.
    /// </summary>
    internal sealed class MessageBoxForm: Devart.Shell.Controls.SizeableDialog {
        private DevExpress.XtraEditors.XtraPanel panel;
        private Devart.Shell.Controls.TextLabel captionLabel;
        private DevExpress.XtraEditors.LabelControl messageLabel;
        private SimpleButton helpButton;
        private Icon icon;
        private DevExpress.XtraEditors.CheckEdit checkEdit;

        /// <summary>
        /// Controls are only created here; CreateMessageLabel and ApplyParameters size and place
        /// them later. With no usable main window, the product icon and a taskbar entry keep the
        /// ownerless dialog reachable.
        /// </summary>
        private MessageBoxForm() {
            this.SuspendLayout();

            this.ClientSize = new System.Drawing.Size(392, 93);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomMessageForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "";
            this.Font = Devart.Shell.Utils.WinUtils.FontTahoma;
            this.ShowInTaskbar = false;

            this.captionLabel = new Devart.Shell.Controls.TextLabel();
            this.messageLabel = new DevExpress.XtraEditors.LabelControl();
            messageLabel.Visible = false;
            this.captionLabel.BackColor = this.BackColor;
            this.panel = new DevExpress.XtraEditors.XtraPanel();

            if (Devart.Shell.ServiceManager.MainWindow == null || Devart.Shell.ServiceManager.MainWindow.Handle == IntPtr.Zero) {
                Icon = Devart.Shell.ServiceManager.Shell.ProductInfo.Icon;
                ShowInTaskbar = true;
            }
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Margins in pixels used by the layout math in ApplyParameters; the two icon margins are
        /// zeroed when no icon loads.
        /// </summary>
        private int spaceBetweenIconAndDialogSuccessor = 10;
        private int spaceBetweenTopAndIcon = 10;
        private int spaceBetweenIconAndText = 10;
        private int spaceBetweenDialogAndBottom = 10;
        private int spaceBetweenDialogAndButton = 10;
        private int spaceBetweenButtons = 10;
        /// <summary>
        /// Buttons are kept and reused across layout passes; ApplyParameters hides any beyond the
        /// current label count.
        /// </summary>
        private List<SimpleButton> buttons = new List<SimpleButton>(4);
        private string helpKeyword = string.Empty;
        /// <summary>
        /// Result returned by Form; Form sets it before the dialog is shown, so -1 survives only if
        /// that step does not run.
        /// </summary>
        private int resultIndex = -1;
        private Point iconLocation = Point.Empty;
        /// <summary>
        /// Caller-measured size of the message text (for example from CalculateTextWidth), used to
        /// size captionLabel and the scroll panel.
        /// </summary>
        private Size originalTextSize = Size.Empty;
        /// <summary>
        /// Despite the name, this acts as the cap on the text panel's width: 65% of the primary
        /// monitor, so 1920 px gives 1248.
        /// </summary>
        static internal int MinWidth {
            get { return (int)(SystemInformation.PrimaryMonitorSize.Width * 0.65f); }
        }
        /// <summary>
        /// Caps the text panel's height at 20% of the primary monitor, so 1080 px gives 216.
        /// </summary>
        static internal int MinHeight {
            get { return (int)(SystemInformation.PrimaryMonitorSize.Height * 0.2f); }
        }
        internal void SetOriginalTextSize(Size originalSize) {
            this.originalTextSize = originalSize;
        }
        /// <summary>
        /// Returns an index into the label list, including the appended Help label when helpTopic
        /// is non-empty. For labels {"Yes","No"} with cancelButtonIndex 1, Esc returns 1.
        /// checkButtonChecked is an input for the initial state and an output for the final one.
        /// </summary>
        static internal int Form(IWin32Window owner, string message, string title, string helpTopic,
             string[] buttonLabels, int defButtonIndex, int cancelButtonIndex, MessageBoxIcon icon, Size originalTextSize, string checkButtonText, ref bool checkButtonChecked) {
            MessageBoxForm form = new MessageBoxForm();
            form.SetOriginalTextSize(originalTextSize);
            form.Text = title;
            form.helpKeyword = helpTopic;
            if (!string.IsNullOrEmpty(helpTopic)) {
                string[] newButtonLabels = new string[buttonLabels.Length + 1];
                Array.Copy(buttonLabels, newButtonLabels, buttonLabels.Length);
                newButtonLabels[newButtonLabels.Length - 1] = GlossaryRes.HelpButton;
                buttonLabels = newButtonLabels;
            }
            form.ApplyParameters(owner, message, buttonLabels, defButtonIndex, cancelButtonIndex, icon, checkButtonText);

            // With several buttons and no valid cancel index, the window's close command is
            // disabled, so the user must pick a button.
            if (buttonLabels.Length > 1)
                if (cancelButtonIndex == -1 || cancelButtonIndex > buttonLabels.Length - 1)
                    WinUtils.EnableMenuItem(form.Handle, NativeMethods.SC_CLOSE, false);
            // A single-button box reports 0 however it is dismissed.
            if (buttonLabels.Length == 1)
                form.resultIndex = 0;
            else
                form.resultIndex = cancelButtonIndex;

            if (form.checkEdit != null)
                form.checkEdit.Checked = checkButtonChecked;

            // Plays the system sound that matches the icon; any other icon value stays silent.
            if (icon == MessageBoxIcon.Hand) UnsafeNativeMethods.MessageBeep(0x00000010);
            else if (icon == MessageBoxIcon.Exclamation) UnsafeNativeMethods.MessageBeep(0x00000030);
            else if (icon == MessageBoxIcon.Asterisk) UnsafeNativeMethods.MessageBeep(0x00000040);
            else if (icon == MessageBoxIcon.Question) UnsafeNativeMethods.MessageBeep(0x00000020);

            // Reading Handle creates the window, so the window exists before it is brought to the
            // foreground and raised to the top of the z-order.
            UnsafeNativeMethods.SetForegroundWindow(form.Handle);
            UnsafeNativeMethods.SetWindowPos(form.Handle, NativeMethods.HWND_TOP, 0, 0, 0, 0, NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOMOVE);

            if (owner == null)
                form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            form.ShowDialog(owner);

            // The check box state is read after ShowDialog returns and before Dispose. Without
            // check box text, false is returned whatever was passed in.
            checkButtonChecked = !string.IsNullOrEmpty(checkButtonText) && form.checkEdit.Checked;
            form.Dispose();
            return form.resultIndex;
        }
        /// <summary>
        /// Measures text in the dialog's Tahoma font on a 1x1 bitmap, so no window is needed.
        /// SizeF.ToSize truncates the fractional size.
        /// </summary>
        static internal Size CalculateTextWidth(string text) {
            using (Bitmap generateTextBmp = new Bitmap(1, 1)) {
                using (Graphics formGraphic = Graphics.FromImage(generateTextBmp)) {
                    SizeF textSize = formGraphic.MeasureString(text, WinUtils.FontTahoma);
                    return textSize.ToSize();
                }
            }
        }
        /// <summary>
        /// Releases the standard icon after the base cleanup and nulls it, so OnPaint skips
        /// drawing.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if (icon != null) {
                icon.Dispose();
                icon = null;
            }
        }
        /// <summary>
        /// The icon is painted directly on the form, not hosted in a control, so its background is
        /// filled first to clear what was there.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            if (icon != null) {
                Graphics g = e.Graphics;
                using (Brush br = new SolidBrush(this.BackColor))
                    g.FillRectangle(br, iconLocation.X, iconLocation.Y, icon.Width, icon.Height);
                g.DrawIcon(icon, iconLocation.X, iconLocation.Y);
            }
        }
        /// <summary>
        /// When the message label is not focused, Ctrl+C or Ctrl+Insert copies the title, message
        /// and button labels (ampersand mnemonics removed) between dashed rules, in both plain and
        /// Unicode text formats. Otherwise the key gets normal handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            if (!captionLabel.Focused) {
                if ((keyData & Keys.Control) != 0) {
                    if ((keyData & Keys.KeyCode) == Keys.C || (keyData & Keys.KeyCode) == Keys.Insert) {
                        string ln = Environment.NewLine;
                        string line = "".PadRight(27, '-') + ln;
                        string text = line + this.Text + ln + line + captionLabel.Text + ln + line;
                        foreach (SimpleButton b in buttons)
                            text += b.Text.Replace("&", "") + " ".PadRight(3);
                        text += ln + line;

                        MiscUtils.SetDataToClipboard(text, DataFormats.Text);
                        MiscUtils.SetDataToClipboard(text, DataFormats.UnicodeText);
                        return true;
                    }
                }
            }
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Handled reports whether help was actually shown for the stored keyword.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs e) {
            e.Handled = MiscUtils.ShowHelpFromF1Keyword(helpKeyword);
        }
        /// <summary>
        /// Measures each label in the form's own font, which creates the window handle. Widths are
        /// truncated to whole pixels and padded later by ReallignSizes.
        /// </summary>
        private int[] CalculateButtonsWidth(string[] texts) {
            int[] widths = new int[texts.Length];
            using (Graphics g = Graphics.FromHwnd(this.Handle)) {
                for (int i = 0; i < texts.Length; i++)
                    widths[i] = (int)g.MeasureString(texts[i], this.Font).Width;
            }
            return widths;
        }
        /// <summary>
        /// When no standard icon loads, the icon column's margins collapse to zero, so the text
        /// starts near the left edge.
        /// </summary>
        private void CreateIconFromStdIcon(MessageBoxIcon stdIcon) {
            icon = WinUtils.LoadStdIcon(stdIcon);
            if (icon == null)
                spaceBetweenIconAndDialogSuccessor = spaceBetweenTopAndIcon = 0;
        }
        /// <summary>
        /// Only adds the control; ApplyParameters places it under the text and orders its tab
        /// position after the buttons.
        /// </summary>
        private void CreateCheckEdit(string text) {
            checkEdit = new DevExpress.XtraEditors.CheckEdit();
            checkEdit.Properties.AutoWidth = true;
            checkEdit.Text = text;
            this.Controls.Add(checkEdit);
        }
        /// <summary>
        /// Puts the message in a scrolling panel capped by MinWidth and MinHeight. For a 1500x100
        /// text with a 1248 px cap: the panel becomes 1248 plus the vertical scrollbar width, and
        /// because its height equals the text height while the text is wider, the horizontal
        /// scrollbar height is added.
        /// </summary>
        private void CreateMessageLabel(string message) {
            this.originalTextSize.Width += 2;
            captionLabel.Location = Point.Empty;
            captionLabel.Size = this.originalTextSize;
            captionLabel.Text = message;

            panel.AutoScroll = true;
            panel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            panel.Width = Math.Min(MinWidth, this.originalTextSize.Width);
            if (this.originalTextSize.Width > MinWidth || this.originalTextSize.Height > MinHeight)
                panel.Width += System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
            panel.Height = Math.Min(this.originalTextSize.Height, MinHeight);
            // Messagebox icon will be damaged if we do not add this height
            // when scrollbars were appeared
            if (panel.Height == this.originalTextSize.Height && this.originalTextSize.Width > panel.Width)
                panel.Height += System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight;
            // Under large system fonts, both the panel and the label grow by 2 px on each side and
            // 1 px at the top and bottom.
            if (WinUtils.SystemHasLargeFonts) {
                panel.Bounds = Rectangle.Inflate(panel.Bounds, 2, 1);
                captionLabel.Bounds = Rectangle.Inflate(captionLabel.Bounds, 2, 1);
            }
            this.Controls.Add(panel);
            panel.Controls.Add(captionLabel);
            panel.Controls.Add(this.messageLabel);
            // The hidden messageLabel only supplies its fore color to the visible caption label.
            captionLabel.ForeColor = messageLabel.ForeColor;
        }
        /// <summary>
        /// Normalizes button widths in place: each width is rounded up to a multiple of 10, raised
        /// to at least 75, then padded by 5. Widths within 45 px of each other are then grouped and
        /// set to the group's largest. Measured 60, 110 and 200 become 80, 115 and 205; 80 and 115
        /// group to 115, and 205 stays alone.
        /// </summary>
        private void ReallignSizes(int[] sizes) {
            List<int> indexList = new List<int>();
            List<int> reallignList = new List<int>();

            //construct a list of all sizes
            for (int i = 0; i < sizes.Length; i++) {
                indexList.Add(i);
                //round the sizes
                sizes[i] = ((sizes[i] + 10 - 1) / 10) * 10;
                //set a minimal size for all buttons
                if (sizes[i] < 75) {
                    sizes[i] = 75;
                }
                //widen the buttons a little so that the test fits
                sizes[i] += 5;
            }

            while (indexList.Count != 0) {
                int lastSize;
                //the width of the button that will lead the resizing of its
                //sisteren in the reallignList
                //the first width is the width of the first item in the indexList
                int nextSize;
                int currentSize;
                //the maximal difference in width that is acceptable for buttons
                //to be resized
                const int MAX_DIFF = 45;

                //select the first item in indexList and remove it from it
                //all directly accecable buttons will have the width of this
                reallignList.Add(indexList[0]);
                indexList.RemoveAt(0);
                // nextSize tracks the group's smallest width and lastSize its largest; checking a
                // candidate against both keeps every group's spread within MAX_DIFF.
                nextSize = lastSize = sizes[reallignList[0]];

                // Scanning backwards lets RemoveAt drop matches without shifting the entries still
                // to be visited.
                for (int i = indexList.Count - 1; i >= 0; i--) {
                    currentSize = sizes[indexList[i]];
                    //as soon as there is a button that fits (inside the maxDiff)
                    //in boundry of lastsizes, move it to the realligned list
                    if ((Math.Abs(currentSize - nextSize) <= MAX_DIFF && Math.Abs(currentSize - lastSize) <= MAX_DIFF)) {
                        reallignList.Add(indexList[i]);
                        indexList.RemoveAt(i);

                        if (currentSize > lastSize)
                            lastSize = currentSize;
                        else if (currentSize < nextSize)
                            nextSize = currentSize;

                    }
                }
                //Apply the largest width to all buttons in the realligned list
                for (int i = 0; i < reallignList.Count; i++) {
                    sizes[reallignList[i]] = lastSize;
                }
                reallignList.Clear();
            }
        }
        /// <summary>
        /// Order matters: the icon must be loaded before the sizes are computed, because a missing
        /// icon zeroes its margins, and helpKeyword must already be set by Form for the Help button
        /// to be recognized.
        /// </summary>
        private void ApplyParameters(IWin32Window owner, string message, string[] buttonLabels,
            int preferredDefaultListIndex, int cancelButtonIndex, MessageBoxIcon messageIcon, string checkButtonText) {

            int[] buttonWidths = CalculateButtonsWidth(buttonLabels);
            bool needAddCheckButton = !string.IsNullOrEmpty(checkButtonText);

            //the original button width is fixed, so calculate the width and heigt
            //and the gap in between the buttons and the ressulting clientwidth
            CreateMessageLabel(message);
            CreateIconFromStdIcon(messageIcon);

            if (needAddCheckButton)
                CreateCheckEdit(checkButtonText);

            ReallignSizes(buttonWidths);

            Size iconSize = icon == null ? Size.Empty : icon.Size;
            Size textSize = panel.Size;
            //button with is a little tricky, eacht buttons has a little space
            //between them and padding to left and right of its content
            int buttonsWidth = (buttonWidths.Length - 1) * spaceBetweenButtons;
            for (int i = 0; i < buttonWidths.Length; i++) {
                buttonsWidth += buttonWidths[i];
            }

            Size buttonSpace = new Size(buttonsWidth, 23);

            // The content height is the taller of the icon with its margins and the text panel
            // with its margins: with a 32 px icon and a 100 px panel, max(52, 120) = 120.
            int height = Math.Max(iconSize.Height + spaceBetweenTopAndIcon * 2, textSize.Height + spaceBetweenDialogAndBottom * 2);
            Size iconSpace = new Size(iconSize.Width + spaceBetweenIconAndDialogSuccessor * 2, height);
            // The text column is widened until icon plus text span at least max(200, button row +
            // 128). With a 52 px icon column and a 455 px row, the text column becomes 531 and the
            // client width 583.
            Size textSpace = new Size(Math.Max(textSize.Width + spaceBetweenIconAndText * 2, Math.Max(200, buttonSpace.Width + 128 - (iconSize.Width + spaceBetweenIconAndDialogSuccessor * 2))), height);
            Size usedSpace = new Size(Math.Max(Math.Max(200, buttonSpace.Width + 128), iconSpace.Width + textSpace.Width),
                buttonSpace.Height + spaceBetweenDialogAndButton * 2);
            // Client height is the content height plus the 43 px button band (23 + 2 x 10), plus
            // 26 px when a check box sits between them.
            ClientSize = new Size(Math.Max(usedSpace.Width, 200) /*required to prevent the buttons from locating outside form*/, iconSpace.Height + usedSpace.Height + (needAddCheckButton ? 26 : 0));

            if (icon != null) {
                // The icon is centered in its column, and the panel starts after that column plus
                // the text gap.
                iconLocation.X = (iconSpace.Width - iconSize.Width) / 2;
                iconLocation.Y = (height - iconSize.Height) / 2;
                panel.Left = iconSpace.Width + spaceBetweenIconAndText;
            } else {
                panel.Left = spaceBetweenIconAndText;
            }
            panel.Top = (height - textSize.Height) / 2;

            if (needAddCheckButton) {
                // The check box goes straight under the content area, aligned with the text,
                // inside the extra 26 px band.
                checkEdit.Location = new Point(panel.Left, height);
                checkEdit.TabIndex = buttonLabels.Length + 1;//after all buttons
            }

            // Centers the button row: (583 - 455) / 2 = 64.
            int x = (ClientSize.Width - buttonsWidth) / 2;

            // Buttons left over from a longer earlier label list are hidden, not removed.
            for (int i = buttonLabels.Length; i < buttons.Count; i++) {
                buttons[i].Visible = false;
            }

            SimpleButton button = null;
            for (int i = 0; i < buttonLabels.Length; i++) {
                if (i < buttons.Count) {
                    button = buttons[i];
                    button.Visible = true;
                } else {
                    button = new SimpleButton();
                    buttons.Add(button);
                }

                button.Width = buttonWidths[i];
                button.Height = 23;
                button.Left = x;
                button.Top = height + (usedSpace.Height - buttonSpace.Height) / 2 + (needAddCheckButton ? 26 : 0);
                button.Text = buttonLabels[i];
                // Tag carries the index that OnButtonClick returns as the result.
                button.Tag = i;
                button.TabIndex = i + 1; //to support man to type index as accelerator from kayborad (1,2, ...)
                button.Click += new System.EventHandler(OnButtonClick);
                this.Controls.Add(button);

                // Selecting the preferred button makes it take Enter. Making the cancel button the
                // form's CancelButton lets Esc click it, which sets the cancel index.
                if (preferredDefaultListIndex == i)
                    button.Select();
                if (cancelButtonIndex == i)
                    this.CancelButton = button;

                x += buttonWidths[i] + spaceBetweenButtons;
            }
            // When a help keyword exists, the last button is the Help label that Form appended, so
            // this reference identifies it in OnButtonClick.
            helpButton = string.IsNullOrEmpty(this.helpKeyword) ? null : button;

            if (owner != null)
                StartPosition = FormStartPosition.CenterParent;
        }
        /// <summary>
        /// Any other button records its Tag index and closes the dialog, and Form returns that
        /// index.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e) {
            SimpleButton button = sender as SimpleButton;
            if (button == null)
                return;
            // This fixes the bad bug:
            // - there might be keyboard input;
            // - if F1 is pressed, this occurs, and context
            // is shown, at the same time form is closed and resultIndex is set
            // with bad value (custom button, that is left from last request).
            // The Help button shows help and leaves the dialog open without changing resultIndex,
            // so a later close still yields the index set in Form.
            if (button == helpButton) {
                MiscUtils.ShowHelpFromF1Keyword(this.helpKeyword);
                return;
            }
            resultIndex = (int)button.Tag;
            this.Close();
        }
    }
}
