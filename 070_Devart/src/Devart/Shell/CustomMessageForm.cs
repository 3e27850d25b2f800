/*
 * Shows a modal message dialog with caller-supplied button captions, an optional icon and an
 * optional check box, and returns the index of the chosen button. Show builds the form and
 * Initialize fills in the text, icon and buttons before ShowDialog runs it. Each button's Tag
 * holds its index, which ChildButton_Click copies into m_dialogResult before closing. Show first
 * sets m_dialogResult to the Escape index, or 0 for a single button, so closing without a click
 * returns that value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Images;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Devart.Shell
{
	sealed partial class CustomMessageForm : SizeableDialog
	{
		/// <summary>
		/// Index returned by Show; Show replaces the -1 before the dialog opens, and a button click
		/// replaces it again.
		/// </summary>
		private int m_dialogResult = -1;

		/// <summary>
		/// Caps the message label's width at 65% of the primary monitor, e.g. 1248 pixels on a
		/// screen 1920 pixels wide.
		/// </summary>
		static internal int DefaultWidth
		{
			get { return (int)(SystemInformation.PrimaryMonitorSize.Width * 0.65f); }
		}

		/// <summary>
		/// Caps the label's height at 20% of the primary monitor, e.g. 216 pixels on a screen 1080
		/// pixels high.
		/// </summary>
		static internal int DefaultHeight
		{
			get { return (int)(SystemInformation.PrimaryMonitorSize.Height * 0.2f); }
		}

		private CustomMessageForm()
		{
			InitializeComponent();

			this.lbMessage.MaximumSize = new System.Drawing.Size(DefaultWidth, DefaultHeight);

			// With no main window to sit over, the dialog takes the product icon and its own
			// taskbar entry so it can still be found.
			if (ServiceManager.MainWindow == null || ServiceManager.MainWindow.Handle == System.IntPtr.Zero)
			{
				this.Icon = ServiceManager.Shell.ProductInfo.Icon;
				this.ShowInTaskbar = true;
			}

			this.border.Visible = false;

			this.BackColor = lbMessage.BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.ControlWindow);
			this.lbMessage.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.ControlText);
			this.tlpButtons.BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.ControlWindow);
		}

		protected override void OnLoad(EventArgs e)
		{
			System.Drawing.Size sz = System.Drawing.Size.Empty;

			// Measures the message with a temporary label in the UI font, then adds 8 by 4 scaled
			// pixels of slack.
			using (LabelControl c = new LabelControl())
			{
				c.Font = VisualStyleConstants.FontUI;
				c.BackColor = Color.Red;
				c.Text = lbMessage.Text;
				sz = c.GetPreferredSize(c.Size);
				sz = new System.Drawing.Size(sz.Width + WinUtils.Scale(8), sz.Height + WinUtils.Scale(4));
			}

			this.lbMessage.Width = sz.Width;
			this.lbMessage.Height = sz.Height;

			if (pbImage.BackgroundImage != null)
			{
				pbImage.Width = pbImage.BackgroundImage.Width;
				pbImage.Height = pbImage.BackgroundImage.Height;
			}

			// The MaximumSize set in the constructor can cap the height just assigned; when it
			// does, the text is taller than the label and a vertical scroll bar is turned on.
			if (lbMessage.Height < sz.Height)
			{
				lbMessage.Properties.ScrollBars = ScrollBars.Vertical;
			}

			base.OnLoad(e);
		}

		static internal int Show(IWin32Window owner, string messageText, string title, string helpKeyword, string[] buttons, int defaultButton, int escButton, MessageIcon icon, string additionalQuestion, ref bool additionalQuestionChecked)
		{
			using (var form = new CustomMessageForm())
			{
				form.Text = title;
				form.HelpKeyword = helpKeyword;

				form.Initialize(owner, messageText, buttons, defaultButton, escButton, icon, additionalQuestion);

				// With several buttons and no valid Escape index, the system Close command is
				// disabled, so the user has to pick a button.
				if (buttons.Length > 1)
				{
					if (escButton == -1 || escButton > buttons.Length - 1)
					{
						WinUtils.EnableMenuItem(form.Handle, NativeConstants.SC_CLOSE, false);
					}
				}

				// This is the result if the dialog closes without a button click: 0 for a single
				// button, otherwise the Escape index exactly as passed, even -1.
				if (buttons.Length == 1)
				{
					form.m_dialogResult = 0;
				}
				else
				{
					form.m_dialogResult = escButton;
				}

				if (form.chkAdditionalQuestion != null)
				{
					form.chkAdditionalQuestion.Checked = additionalQuestionChecked;
				}

				switch (icon)
				{
					case MessageIcon.Warning:
						UnsafeNativeMethods.MessageBeep(0x30);
						break;
					case MessageIcon.Error:
						UnsafeNativeMethods.MessageBeep(0x10);
						break;
					case MessageIcon.Information:
					case MessageIcon.Success:
						UnsafeNativeMethods.MessageBeep(0x40);
						break;
					case MessageIcon.Question:
						UnsafeNativeMethods.MessageBeep(0x20);
						break;
				}

				form.ShowDialog(owner);
				// The check state is reported only when a question was shown; otherwise the result
				// is false.
				additionalQuestionChecked = !string.IsNullOrEmpty(additionalQuestion) && form.chkAdditionalQuestion.Checked;
				return form.m_dialogResult;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (this.Visible)
			{
				UnsafeNativeMethods.SetForegroundWindow(Handle);
				UnsafeNativeMethods.SetWindowPos(Handle, NativeMethods.HWND_TOP, 0, 0, 0, 0, NativeConstants.SWP_NOSIZE | NativeConstants.SWP_NOMOVE);
			}
		}

		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
		{
			// While the message label has focus, this block is skipped and the key goes to the
			// default handling.
			if (!lbMessage.Focused)
			{
				if ((keyData & Keys.Control) != 0)
				{
					// Ctrl+C or Ctrl+Insert copies the whole dialog as text: a rule of 27 dashes,
					// the title, the message, then the button captions with their & marks removed,
					// each caption followed by three spaces. Rules separate the parts, and the
					// text is stored in both the plain and the Unicode clipboard formats.
					if ((keyData & Keys.KeyCode) == Keys.C || (keyData & Keys.KeyCode) == Keys.Insert)
					{
						string crlf = Environment.NewLine;
						string Header = "".PadRight(27, '-') + crlf;
						string clipboardText = Header + this.Text + crlf + Header + lbMessage.Text + crlf + Header;

						foreach (SimpleButton button in tlpButtons.Controls)
						{
							clipboardText += button.Text.Replace("&", "") + " ".PadRight(3);
						}

						clipboardText += crlf + Header;
						MiscUtils.SetDataToClipboard(clipboardText, DataFormats.Text);
						MiscUtils.SetDataToClipboard(clipboardText, DataFormats.UnicodeText);

						return true;
					}
				}
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs e)
		{
			e.Handled = MiscUtils.ShowHelpFromF1Keyword(this.HelpKeyword);
		}

		private void ShowIconInternal(MessageIcon icon)
		{
			switch (icon)
			{
				// None hides the picture; any other icon loads a 32 by 32 image drawn on the
				// panel's back color.
				case MessageIcon.None:
					pbImage.Visible = false;
					break;
				case MessageIcon.Question:
					pbImage.BackgroundImage = XamlImage.Load(ShellImages.Help, 32, 32, tlpMain.BackColor, true);
					break;
				case MessageIcon.Warning:
					pbImage.BackgroundImage = XamlImage.Load(ShellImages.Warning, 32, 32, tlpMain.BackColor, true);
					break;
				case MessageIcon.Information:
					pbImage.BackgroundImage = XamlImage.Load(ShellImages.Information, 32, 32, tlpMain.BackColor, true);
					break;
				case MessageIcon.Error:
					pbImage.BackgroundImage = XamlImage.Load(ShellImages.Error, 32, 32, tlpMain.BackColor, true);
					break;
				case MessageIcon.Success:
					pbImage.BackgroundImage = XamlImage.Load(ShellImages.Success, 32, 32, tlpMain.BackColor, true);
					break;
			}

			if (pbImage.BackgroundImage != null)
			{
				pbImage.Width = pbImage.BackgroundImage.Width;
				pbImage.Height = pbImage.BackgroundImage.Height;
			}
		}

		private void Initialize(IWin32Window owner, string messageText, string[] buttons, int defaultButton, int escButton, MessageIcon icon, string additionalQuestion)
		{
			this.lbMessage.Text = messageText;
			ShowIconInternal(icon);
			this.chkAdditionalQuestion.Visible = !string.IsNullOrEmpty(additionalQuestion);

			if (!string.IsNullOrEmpty(additionalQuestion))
			{
				this.chkAdditionalQuestion.Text = additionalQuestion;
				this.chkAdditionalQuestion.TabIndex = buttons.Length + 1;
				this.tlpMain.RowStyles[1].Height = 0;
			}

			AutoSizeSimpleButton resButton = null;

			// Button i goes in column i + 1, so the designer's 100% column 0 stays empty and
			// pushes the buttons to the right; Tag holds the index that ChildButton_Click returns.
			for (int i = 0; i < buttons.Length; i++)
			{
				resButton = new AutoSizeSimpleButton();
				resButton.AutoSizeType = AutoSizeType.Width;
				resButton.Text = buttons[i];
				resButton.Tag = i;
				resButton.TabIndex = i + 1;
				resButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				resButton.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
				resButton.Click += new EventHandler(ChildButton_Click);

				tlpButtons.Controls.Add(resButton);
				tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
				tlpButtons.SetColumn(resButton, i + 1);
			}

			// Controls keeps the order in which buttons were added, so a button index also indexes
			// Controls; default and Escape indices out of range are ignored.
			if (defaultButton >= 0 && defaultButton < tlpButtons.Controls.Count)
			{
				tlpButtons.Controls[defaultButton].Select();
			}

			// As CancelButton, this button is clicked by Esc and so returns its own index.
			if (escButton >= 0 && escButton < tlpButtons.Controls.Count)
			{
				CancelButton = (AutoSizeSimpleButton)tlpButtons.Controls[escButton];
			}

			if (owner != null)
			{
				StartPosition = FormStartPosition.CenterParent;
			}
			else
			{
				StartPosition = FormStartPosition.CenterScreen;
			}

			UpdateDialogMetric();
		}

		private void UpdateDialogMetric()
		{
			if (this.FormPainter == null)
			{
				return;
			}

			// Needed width = title text width + window icon width (when shown) + caption buttons
			// width + twice the painter margins, e.g. 200 + 16 + 60 + 2 × 8 = 292.
			int minWidth = ComputeMessageDialogTextWidth();

			if (ShowIcon)
			{
				minWidth += Icon.Size.Width;
			}

			minWidth += Decorator.GetCaptionButtonsWidth();
			minWidth += FormPainter.Margins.Width * 2;

			// Both minimums can only grow here, so a larger existing minimum is kept.
			if (tlpMain.Width < minWidth)
			{
				tlpMain.MinimumSize = new System.Drawing.Size(minWidth, tlpMain.MinimumSize.Height);
			}

			if (MinimumSize.Width < minWidth)
			{
				MinimumSize = new System.Drawing.Size(minWidth, MinimumSize.Height);
			}
		}

		private int ComputeMessageDialogTextWidth()
		{
			int result = 0;

			// An empty title measures as 0; any other title is measured in the font of the
			// painter's default appearance.
			if (!string.IsNullOrEmpty(Text))
			{
				AppearanceObject appearanceObject = new AppearanceObject(FormPainter.GetDefaultAppearance());
				result = TextRenderer.MeasureText(Text, appearanceObject.Font).Width;
			}

			return result;
		}

		protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
		{
			MiscUtils.ShowHelpFromF1Keyword(this.HelpKeyword);
			base.OnHelpButtonClicked(e);
		}

		void ChildButton_Click(object sender, EventArgs e)
		{
			// Senders that are not a SimpleButton are ignored; for a button, its Tag index becomes
			// the result, and Close ends the ShowDialog call in Show.
			SimpleButton button = sender as SimpleButton;
			if (button == null)
			{
				return;
			}
			m_dialogResult = (int)button.Tag;
			Close();
		}
	}
}
