/*
 * Asks the user whether to send an error report, with choices to restart the application and to
 * add more details. The constructor builds the controls and applies localized captions. It then
 * fills in the header and warning text according to whether the error is fatal, sets the restart
 * caption and state, and cuts the clickable span of the link label out of marker tags in its text.
 * Clicking the link opens the caller's contents dialog modally over this one. The result comes
 * back as DialogResult Yes for Send, No for Don't Send and Cancel for Escape, and the two check
 * boxes are readable through AutoRestart and SpecifyAdditionalInfo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;

using Devart.Shell;
using Devart.Shell.ServiceManager;
using Devart.Shell.Controls;

namespace YX
{
	internal class ErrorReportForm : SizeableDialog
	{
		private ErrorReportContentsForm contentsForm;
		private AutoSizeSimpleButton btSend;
		private AutoSizeSimpleButton btDontSend;
		private DevExpress.XtraEditors.LabelControl lbHeader;
		private DevExpress.XtraEditors.LabelControl lbTell;
		private DevExpress.XtraEditors.LabelControl lbImprove;
		private System.Windows.Forms.PictureBox pctLogo;
		private DevExpress.XtraEditors.CheckEdit chkRestart;
		private DevExpress.XtraEditors.LabelControl lbLostInfo;
		private CustomLinkLabel lbSeeReport;
		private DevExpress.XtraEditors.LabelControl lbTopPart;
		private BorderControl lbTopPan;
		private DevExpress.XtraEditors.CheckEdit chkAddition;
		private System.ComponentModel.Container components;

		/// <summary>
		/// form is kept and shown when the report link is clicked, and image fills the 48 by 48
		/// logo box, centered. appName and assemblyName are formatted into captions, and
		/// assemblyName is also used as the window title.
		/// </summary>
		public ErrorReportForm(string appName, string assemblyName, ErrorReportContentsForm form, bool isFatal, bool autoRestartChecked, Image image)
		{
			InitializeSizeableComponent();
			// Runs after the controls exist and before the link parsing below, which works on the
			// see-report caption set here.
			InitializeText();
			// When the shell locale reports the two-letter code ru, compared case-insensitively,
			// the window height is set to 305 pixels, overriding the height that follows from the
			// designed 271-pixel client area; other languages keep the designed size.
			if (string.Compare(Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.OrdinalIgnoreCase) == 0)
				Height = 305;
			lbHeader.Font = Devart.Shell.Utils.WinUtils.FontTahomaBold;
			lbTell.Font = Devart.Shell.Utils.WinUtils.FontTahomaBold;
			contentsForm = form;
			// Fatal and non-fatal errors differ only in the header format and the second message:
			// an apology for fatal errors, a restart warning otherwise.
			if (isFatal)
			{
				lbHeader.Text = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_FatalErrorHeader, assemblyName);
				lbLostInfo.Text = StringsRes.ErrorReportForm_Apologize;
			}
			else
			{
				lbHeader.Text = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_ErrorHeader, assemblyName);
				lbLostInfo.Text = StringsRes.ErrorReportForm_RestartWarning;
			}
			chkRestart.Text = string.Format(StringsRes.ErrorReportForm_Restart, appName);
			chkRestart.Checked = autoRestartChecked;
			lbImprove.Text = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_Improve, assemblyName);
			// The see-report caption can mark its clickable words with <@> and </@>, as the
			// designer text does around "click here". With no opening tag the caption is left
			// unchanged and has no link. With an opening tag but no closing one, only the opening
			// tag is removed and no link is added.
			int lIndexStartLink = lbSeeReport.OriginalText.IndexOf("<@>", StringComparison.InvariantCultureIgnoreCase);
			if (lIndexStartLink >= 0)
			{
				lbSeeReport.Text = lbSeeReport.OriginalText.Remove(lIndexStartLink, "<@>".Length);
				int lIndexFinishLink = lbSeeReport.OriginalText.IndexOf("</@>", StringComparison.InvariantCultureIgnoreCase);
				if (lIndexFinishLink >= 0)
				{
					lbSeeReport.Text = lbSeeReport.OriginalText.Remove(lIndexFinishLink, "</@>".Length);
					// Links.Add takes a start and a length, so the link begins where the opening
					// tag stood and runs up to the position found for the closing tag. When that
					// search sees the text with the opening tag already removed, the length equals
					// the words between the tags, 10 characters for "click here".
					lbSeeReport.Links.Add(lIndexStartLink, lIndexFinishLink - lIndexStartLink);
				}
			}
			// The window title is the assembly name alone.
			Text = assemblyName;
			pctLogo.Image = image;
		}

		#region Windows Form Designer Implementation
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region InitializeComponent
		private void InitializeSizeableComponent()
		{
			this.pctLogo = new System.Windows.Forms.PictureBox();
			this.btSend = new Devart.Shell.Controls.AutoSizeSimpleButton();
			this.btDontSend = new Devart.Shell.Controls.AutoSizeSimpleButton();
			this.lbHeader = new DevExpress.XtraEditors.LabelControl();
			this.lbLostInfo = new DevExpress.XtraEditors.LabelControl();
			this.chkRestart = new DevExpress.XtraEditors.CheckEdit();
			this.lbTell = new DevExpress.XtraEditors.LabelControl();
			this.lbImprove = new DevExpress.XtraEditors.LabelControl();
			this.lbSeeReport = new Devart.Shell.Controls.CustomLinkLabel();
			this.lbTopPart = new DevExpress.XtraEditors.LabelControl();
			this.lbTopPan = new Devart.Shell.Controls.BorderControl();
			this.chkAddition = new DevExpress.XtraEditors.CheckEdit();
			this.SuspendLayout();
			// 
			// pctLogo
			// 
			this.pctLogo.Location = new System.Drawing.Point(352, 8);
			this.pctLogo.Name = "pctLogo";
			this.pctLogo.Size = new System.Drawing.Size(48, 48);
			this.pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pctLogo.TabIndex = 0;
			this.pctLogo.TabStop = false;
			// 
			// btSend
			// 
			this.btSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			// Send returns Yes and Don't Send returns No, so a caller can tell both apart from
			// Escape, which ProcessDialogKey turns into Cancel.
			this.btSend.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btSend.Location = new System.Drawing.Point(160, 240);
			this.btSend.Name = "btSend";
			this.btSend.Size = new System.Drawing.Size(115, 25);
			this.btSend.TabIndex = 3;
			this.btSend.Text = "&Send Error Report";
			this.btSend.AutoSizeType = Devart.Shell.Controls.AutoSizeType.Width;
			// 
			// btDontSend
			// 
			this.btDontSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btDontSend.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btDontSend.Location = new System.Drawing.Point(285, 240);
			this.btDontSend.Name = "btDontSend";
			this.btDontSend.Size = new System.Drawing.Size(115, 25);
			this.btDontSend.TabIndex = 4;
			this.btDontSend.Text = "&Don\'t Send";
			this.btDontSend.AutoSizeType = Devart.Shell.Controls.AutoSizeType.Width;
			// 
			// lbHeader
			// 
			this.lbHeader.Location = new System.Drawing.Point(15, 8);
			this.lbHeader.Name = "lbHeader";
			this.lbHeader.Size = new System.Drawing.Size(313, 48);
			this.lbHeader.TabIndex = 4;
			this.lbHeader.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbHeader.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.lbHeader.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			this.lbHeader.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
			// 
			// lbLostInfo
			// 
			this.lbLostInfo.Location = new System.Drawing.Point(22, 72);
			this.lbLostInfo.Name = "lbLostInfo";
			this.lbLostInfo.Size = new System.Drawing.Size(378, 30);
			this.lbLostInfo.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			this.lbLostInfo.AutoSizeMode = LabelAutoSizeMode.None;
			this.lbLostInfo.TabIndex = 5;
			// 
			// chkRestart
			// 
			this.chkRestart.Location = new System.Drawing.Point(22, 107);
			this.chkRestart.Name = "chkRestart";
			this.chkRestart.Size = new System.Drawing.Size(266, 23);
			this.chkRestart.TabIndex = 0;
			// 
			// lbTell
			// 
			this.lbTell.AutoSize = true;
			this.lbTell.Location = new System.Drawing.Point(22, 135);
			this.lbTell.Name = "lbTell";
			this.lbTell.Size = new System.Drawing.Size(270, 22);
			this.lbTell.TabIndex = 7;
			this.lbTell.Text = "Please tell Devart about this problem.";
			// 
			// lbImprove
			// 
			this.lbImprove.Location = new System.Drawing.Point(22, 152);
			this.lbImprove.Name = "lbImprove";
			this.lbImprove.Size = new System.Drawing.Size(362, 26);
			this.lbImprove.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			this.lbImprove.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbImprove.TabIndex = 8;
			// 
			// lbSeeReport
			// 
			this.lbSeeReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.lbSeeReport.AutoSize = true;
			this.lbSeeReport.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbSeeReport.Location = new System.Drawing.Point(22, 216);
			this.lbSeeReport.Name = "lbSeeReport";
			this.lbSeeReport.Size = new System.Drawing.Size(276, 14);
			this.lbSeeReport.TabIndex = 2;
			this.lbSeeReport.TabStop = true;
			this.lbSeeReport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnSeeReportLinkClicked);
			this.lbSeeReport.Text = "To see what data this error report contains, <@>click here</@>.";
			// 
			// lbTopPart
			// 
			this.lbTopPart.Name = "lbTopPart";
			this.lbTopPart.Size = new System.Drawing.Size(416, 60);
			this.lbTopPart.TabIndex = 11;
			// 
			// lbTopPan
			// 
			this.lbTopPan.Location = new System.Drawing.Point(0, 60);
			this.lbTopPan.Name = "lbTopPan";
			this.lbTopPan.Size = new System.Drawing.Size(416, 1);
			// 
			// chkAddition
			// 
			this.chkAddition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			// Checked by default, so SpecifyAdditionalInfo reports true unless the user clears it.
			this.chkAddition.Checked = true;
			this.chkAddition.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAddition.Location = new System.Drawing.Point(22, 184);
			this.chkAddition.Name = "chkAddition";
			this.chkAddition.Size = new System.Drawing.Size(266, 23);
			this.chkAddition.TabIndex = 1;
			this.chkAddition.Text = "S&pecify additional information";
			// 
			// ErrorReportForm
			// 
			this.AcceptButton = this.btDontSend;
			this.ClientSize = new System.Drawing.Size(410, 271);
			// With no control box and no CancelButton, Escape is handled in ProcessDialogKey
			// instead.
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.chkAddition,
																		  this.lbTopPan,
																		  this.lbSeeReport,
																		  this.lbImprove,
																		  this.lbTell,
																		  this.chkRestart,
																		  this.lbLostInfo,
																		  this.lbHeader,
																		  this.btDontSend,
																		  this.btSend,
																		  this.pctLogo,
																		  this.lbTopPart});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.TopMost = false;
			this.Name = "ErrorReportForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnFormClosing);
			this.Load += new System.EventHandler(this.OnFormLoad);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion

		private void InitializeText()
		{
			btSend.Text = ShellRes.ErrorReportForm_btSend_Text;
			btDontSend.Text = ShellRes.ErrorReportForm_btDontSend_Text;
			lbTell.Text = ShellRes.ErrorReportForm_lbTell_Text;
			lbSeeReport.Text = ShellRes.ErrorReportForm_lbSeeReport_Text;
			chkAddition.Text = ShellRes.ErrorReportForm_chkAddition_Text;
		}
		
		/// <summary>
		/// Returns the live state of the restart check box, which starts as the autoRestartChecked
		/// constructor argument.
		/// </summary>
		public bool AutoRestart
		{
			get { return chkRestart.Checked; }
		}

		public bool SpecifyAdditionalInfo
		{
			get { return chkAddition.Checked; }
		}

		/// <summary>
		/// Escape sets DialogResult to Cancel, which closes a modal dialog, and the key is reported
		/// as handled. All other keys, including Enter for the accept button, go to the base
		/// handling.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
				return true;
			}
			return base.ProcessDialogKey (keyData);
		}
		
		/// <summary>
		/// Starts focus on the restart check box, the first tab stop.
		/// </summary>
		private void OnFormLoad(object c, EventArgs e)
		{
			ActiveControl = chkRestart;
		}

		/// <summary>
		/// Drops the reference to the contents dialog when this form closes. The dialog object
		/// itself is not disposed here, so its owner keeps responsibility for it.
		/// </summary>
		private void OnFormClosing(object c, System.ComponentModel.CancelEventArgs e)
		{
			contentsForm = null;
		}

		/// <summary>
		/// Opens the contents dialog modally with this form as owner, so this form stays blocked
		/// until it closes; its dialog result is ignored.
		/// </summary>
		private void OnSeeReportLinkClicked(object c, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			contentsForm.ShowDialog(this);
		}
	}
}
