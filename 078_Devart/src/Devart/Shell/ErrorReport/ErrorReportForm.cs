/*
 * Modal dialog that tells the user an error occurred and asks whether to send a report. The caller
 * passes application and product names, a contents form, a terminating flag, a restart hint and an
 * icon. The constructor fills texts from resource strings and turns a tagged span of the
 * see-report label into a link that opens the contents form. The Send and Don't Send buttons close
 * the dialog with Yes or No, and Escape closes it with Cancel. NeedRestart and ShowAdditional then
 * report the two check boxes.
 */
using Devart.Shell.Controls;
using Devart.Shell.Utils;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace Devart.Shell.ErrorReport
{
	internal class ErrorReportForm : SizeableDialog
	{
		/// <summary>
		/// Markers in the see-report text that delimit the link span; they are removed before the
		/// text is displayed.
		/// </summary>
		private const string LinkOpenTag = "<@>";
		private const string LinkCloseTag = "</@>";
		private ErrorReportContentsForm reportContents;

		private SimpleButton btSend;
		private SimpleButton btDontSend;
		private LabelControl lbHeader;
		private LabelControl lbTell;
		private LabelControl lbImprove;
		private PictureBox pctLogo;
		private CheckEdit chkRestart;
		private LabelControl lbLostInfo;
		private LinkLabel lbSeeReport;
		private LabelControl lbTopPart;
		private LineControl lbTopPan;
		private CheckEdit chkAddition;
		private Container components = null;

		public ErrorReportForm(string appName, string prodName,
			ErrorReportContentsForm repContents, bool isTerminating, bool adviseRestart, Image icon)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent, which creates the controls, and precede the link
			// parsing below, because it replaces the see-report text that the parsing scans.
			InitializeStrings();

			lbHeader.Font = WinUtils.FontTahomaBold;
			lbTell.Font = WinUtils.FontTahomaBold;

			reportContents = repContents;
			if (isTerminating)
			{
				lbHeader.Text = string.Format(CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_FatalErrorHeader, prodName);
				lbLostInfo.Text = StringsRes.ErrorReportForm_Apologize;
			}
			else
			{
				lbHeader.Text = string.Format(CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_ErrorHeader, prodName);
				lbLostInfo.Text = StringsRes.ErrorReportForm_RestartWarning;
			}
			chkRestart.Text = string.Format(StringsRes.ErrorReportForm_Restart, appName);
			chkRestart.Checked = adviseRestart;

			lbImprove.Text = string.Format(CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_Improve, prodName);

			// For a text like 'To see what data this error report contains, <@>click here</@>.',
			// startI is 45. After the open tag is removed, the close tag is found at 55, so the
			// link covers the 10 characters of 'click here'. Without a close tag, the open tag is
			// still removed but no link is added.
			int startI = lbSeeReport.Text.IndexOf(LinkOpenTag, StringComparison.InvariantCultureIgnoreCase);
			if (startI >= 0) {
				lbSeeReport.Text = lbSeeReport.Text.Remove(startI, LinkOpenTag.Length);
				int endI = lbSeeReport.Text.IndexOf(LinkCloseTag, StringComparison.InvariantCultureIgnoreCase);
				if (endI >= 0) {
					lbSeeReport.Text = lbSeeReport.Text.Remove(endI, LinkCloseTag.Length);
					lbSeeReport.Links.Add(startI, endI - startI);
				}
			}

			Text = prodName;
			pctLogo.Image = icon;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Properties
		/// <summary>
		/// Read this after ShowDialog returns; it starts from adviseRestart and reflects what the
		/// user left checked.
		/// </summary>
		public bool NeedRestart {
			get { return chkRestart.Checked; }
		}

		public bool ShowAdditional {
			get { return chkAddition.Checked; }
		}
		#endregion //Properties

		protected override bool ProcessDialogKey(Keys keyData) {
			if (keyData == Keys.Escape) {
				// The form has no control box, so Escape is handled here; setting DialogResult
				// closes the modal form with Cancel.
				DialogResult = DialogResult.Cancel;
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.pctLogo = new System.Windows.Forms.PictureBox();
			this.btSend = new DevExpress.XtraEditors.SimpleButton();
			this.btDontSend = new DevExpress.XtraEditors.SimpleButton();
			this.lbHeader = new DevExpress.XtraEditors.LabelControl();
			this.lbLostInfo = new DevExpress.XtraEditors.LabelControl();
			this.chkRestart = new DevExpress.XtraEditors.CheckEdit();
			this.lbTell = new DevExpress.XtraEditors.LabelControl();
			this.lbImprove = new DevExpress.XtraEditors.LabelControl();
			this.lbSeeReport = new System.Windows.Forms.LinkLabel();
			this.lbTopPart = new DevExpress.XtraEditors.LabelControl();
			this.lbTopPan = new LineControl();
			this.chkAddition = new DevExpress.XtraEditors.CheckEdit();
			this.SuspendLayout();
			// 
			// pctLogo
			// 
			this.pctLogo.BackColor = System.Drawing.SystemColors.Window;
			this.pctLogo.Location = new System.Drawing.Point(352, 8);
			this.pctLogo.Name = "pctLogo";
			this.pctLogo.Size = new System.Drawing.Size(48, 48);
			this.pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pctLogo.TabIndex = 0;
			this.pctLogo.TabStop = false;
			// 
			// btSend
			// 
			this.btSend.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btSend.Location = new System.Drawing.Point(160, 240);
			this.btSend.Name = "btSend";
			this.btSend.Size = new System.Drawing.Size(115, 25);
			this.btSend.TabIndex = 3;
			this.btSend.Text = "&Send Error Report";
			// 
			// btDontSend
			// 
			this.btDontSend.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btDontSend.Location = new System.Drawing.Point(285, 240);
			this.btDontSend.Name = "btDontSend";
			this.btDontSend.Size = new System.Drawing.Size(115, 25);
			this.btDontSend.TabIndex = 4;
			this.btDontSend.Text = "&Don't Send";
			// 
			// lbHeader
			// 
			this.lbHeader.Location = new System.Drawing.Point(15, 8);
			this.lbHeader.Name = "lbHeader";
			this.lbHeader.Size = new System.Drawing.Size(313, 48);
			this.lbHeader.TabIndex = 4;
			this.lbHeader.Appearance.Options.UseTextOptions = true;
			this.lbHeader.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lbHeader.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.lbHeader.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lbHeader.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			// 
			// lbLostInfo
			// 
			this.lbLostInfo.Location = new System.Drawing.Point(22, 72);
			this.lbLostInfo.Name = "lbLostInfo";
			this.lbLostInfo.Size = new System.Drawing.Size(378, 30);
			this.lbLostInfo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.lbLostInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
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
			this.lbImprove.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.lbImprove.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lbImprove.TabIndex = 8;
			// 
			// lbSeeReport
			// 
			this.lbSeeReport.AutoSize = true;
			this.lbSeeReport.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbSeeReport.Location = new System.Drawing.Point(22, 216);
			this.lbSeeReport.Name = "lbSeeReport";
			this.lbSeeReport.Size = new System.Drawing.Size(276, 14);
			this.lbSeeReport.TabIndex = 2;
			this.lbSeeReport.TabStop = true;
			this.lbSeeReport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblInfo_LinkClicked);
			this.lbSeeReport.Text = "To see what data this error report contains, <@>click here</@>.";
			// 
			// lbTopPart
			// 
			this.lbTopPart.BackColor = System.Drawing.SystemColors.Window;
			this.lbTopPart.Name = "lbTopPart";
			this.lbTopPart.Size = new System.Drawing.Size(416, 60);
			this.lbTopPart.TabIndex = 11;
			// 
			// lbTopPan
			// 
			this.lbTopPan.BackColor = System.Drawing.SystemColors.Window;
			this.lbTopPan.Location = new System.Drawing.Point(0, 60);
			this.lbTopPan.Name = "lbTopPan";
			this.lbTopPan.Size = new System.Drawing.Size(416, 2);
			// 
			// chkAddition
			// 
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
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ReportForm_Closing);
			this.Load += new System.EventHandler(this.ReportForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Methods
		private void InitializeStrings() {
			btSend.Text = ShellRes.ErrorReportForm_btSend_Text;
			btDontSend.Text = ShellRes.ErrorReportForm_btDontSend_Text;
			lbTell.Text = ShellRes.ErrorReportForm_lbTell_Text;
			lbSeeReport.Text = ShellRes.ErrorReportForm_lbSeeReport_Text;
			chkAddition.Text = ShellRes.ErrorReportForm_chkAddition_Text;
		}
		#endregion //Methods

		#region Event Handlers

		private void ReportForm_Load(object sender, EventArgs e) {
			ActiveControl = chkRestart;
		}

		private void ReportForm_Closing(object sender, CancelEventArgs e) {
			reportContents = null;
		}

		private void lblInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			reportContents.ShowDialog(this);
		}
		#endregion //Event Handlers
	}
}
