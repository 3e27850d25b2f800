/*
 * Modal prompt that asks whether to send a report for an exception that has occurred. The
 * constructor picks the header and warning wording from the fatal flag. It also fills the restart
 * option and turns the marked part of the "see report" text into a link that opens the details
 * form. Send closes the form with DialogResult.Yes and Don't Send with No, while Escape gives
 * Cancel. After it closes, callers read RestartApplication and SpecifyAdditionalInfo. The close
 * itself passes the exception, whether Yes was chosen and the report id to analytics.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio
{
  internal class ErrorReportForm : SizeableDialog
  {
    public bool RestartApplication
    {
      get
      {
        return this.chkRestart.Checked;
      }
    }

    public bool SpecifyAdditionalInfo
    {
      get
      {
        return this.chkAddition.Checked;
      }
    }

    /// <summary>
    /// reportId and exception are stored before InitializeComponent so that OnFormClosed can hand
    /// them to analytics.
    /// </summary>
    public ErrorReportForm(string applicationName, string title, ErrorReportDetailsForm reportDetailsForm, bool isFatal, bool restart, System.Drawing.Image logo, System.Exception exception, Guid reportId) {
      this.reportId = reportId;
      this.exception = exception;
      this.InitializeComponent();

      this.LocalizeComponent();

      // A case-insensitive match on the shell's two-letter language code "ru" sets the form's
      // Height to 305.
      if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.OrdinalIgnoreCase) == 0) {
        Height = 305;
      }

      this.lbHeader.Font = Devart.Shell.VisualStyleConstants.FontUIBold;
      lbTell.Font = Devart.Shell.VisualStyleConstants.FontUIBold;
      this.reportDetailsForm = reportDetailsForm;

      // A fatal error gets the fatal header and an apology. Otherwise the form shows the ordinary
      // header and a restart warning. Both headers are formatted with the title in the current
      // culture.
      if (isFatal) {
        this.lbHeader.Text = System.String.Format(System.Globalization.CultureInfo.CurrentCulture,
          StringsRes.ErrorReportForm_FatalErrorHeader, title);
        this.lbLostInfo.Text = StringsRes.ErrorReportForm_Apologize;
      } else {
        this.lbHeader.Text = System.String.Format(System.Globalization.CultureInfo.CurrentCulture,
          StringsRes.ErrorReportForm_ErrorHeader, title);
        this.lbLostInfo.Text = StringsRes.ErrorReportForm_RestartWarning;
      }

      this.chkRestart.Text = System.String.Format(StringsRes.ErrorReportForm_Restart, applicationName);
      this.chkRestart.Checked = restart;

      this.lbImprove.Text = System.String.Format(System.Globalization.CultureInfo.CurrentCulture,
        StringsRes.ErrorReportForm_Improve, title);

      // The localized text marks its link span with these tags. Both tag positions are looked up
      // in the label's OriginalText.
      const string startTag = "<@>";
      const string endTag = "</@>";

      int start = this.lbSeeReport.OriginalText.IndexOf(startTag, StringComparison.InvariantCultureIgnoreCase);
      // Without a start tag, the text stays as LocalizeComponent set it and no link is added.
      if (start >= 0) {
        this.lbSeeReport.Text = this.lbSeeReport.OriginalText.Remove(start, startTag.Length);
        int end = this.lbSeeReport.OriginalText.IndexOf(endTag, StringComparison.InvariantCultureIgnoreCase);
        if (end >= 0) {
          this.lbSeeReport.Text = this.lbSeeReport.OriginalText.Remove(end, endTag.Length);
          // The link starts at the start tag's index and runs for end - start characters.
          this.lbSeeReport.Links.Add(start, end - start);
        }
      }

      Text = title;
      pctLogo.Image = logo;
    }
    protected override void OnFormClosed(FormClosedEventArgs e) {
      base.OnFormClosed(e);

      // Nothing is tracked when the shell reports a broken UI cache file.
      if (ServiceManager.Shell.IsUICacheFileBroken) {
        return;
      }

      try
      {
        if (!ServiceManager.IsUnloading)
        {
          // The pair records whether the user chose Send (DialogResult.Yes) together with the
          // report id. Any exception from tracking is written to the tracer and not rethrown, so
          // closing the form cannot fail here.
          ServiceManager.Analytics?.Track(exception, new Pair<bool, Guid>(this.DialogResult == DialogResult.Yes, reportId));
        }
      }
      catch (Exception ex)
      {
        Devart.Shell.Common.Tracer.WriteException(ex);
      }
    }

    private Devart.Shell.UI.XtraEditors.DSimpleButton btSend;
    private Devart.Shell.UI.XtraEditors.DSimpleButton btDontSend;
    private System.Windows.Forms.TableLayoutPanel tlpButtons;
    private System.Exception exception;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }
    #region Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.lbHeader = new DevExpress.XtraEditors.LabelControl();
      this.pctLogo = new System.Windows.Forms.PictureBox();
      this.lbTopPart = new DevExpress.XtraEditors.LabelControl();
      this.lbTopPan = new Devart.Shell.Controls.BorderControl();
      this.lbLostInfo = new DevExpress.XtraEditors.LabelControl();
      this.chkRestart = new DevExpress.XtraEditors.CheckEdit();
      this.lbTell = new DevExpress.XtraEditors.LabelControl();
      this.lbImprove = new DevExpress.XtraEditors.LabelControl();
      this.chkAddition = new DevExpress.XtraEditors.CheckEdit();
      this.lbSeeReport = new Devart.Shell.Controls.LinkLabel();
      this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
      this.btSend = new Devart.Shell.UI.XtraEditors.DSimpleButton();
      this.btDontSend = new Devart.Shell.UI.XtraEditors.DSimpleButton();
      this.tlpButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // pctLogo
      // 
      this.pctLogo.Location = new System.Drawing.Point(352, 8);
      this.pctLogo.Name = "pctLogo";
      this.pctLogo.Size = new System.Drawing.Size(48, 48);
      this.pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pctLogo.TabIndex = 1;
      this.pctLogo.TabStop = false;
      // 
      // btSend
      // 
      this.btSend.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.btSend.DialogResult = System.Windows.Forms.DialogResult.Yes;
      this.btSend.Name = "btSend";
      this.btSend.TabIndex = 0;
      this.btSend.Text = "&Send Error Report";
      // 
      // btDontSend
      // 
      this.btDontSend.DialogResult = System.Windows.Forms.DialogResult.No;
      this.btDontSend.Name = "btDontSend";
      this.btDontSend.TabIndex = 1;
      this.btDontSend.Text = "&Don\'t Send";
      // 
      // lbHeader
      // 
      this.lbHeader.Location = new System.Drawing.Point(15, 8);
      this.lbHeader.Name = "lbHeader";
      this.lbHeader.Size = new System.Drawing.Size(313, 48);
      this.lbHeader.TabIndex = 0;
      this.lbHeader.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lbHeader.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.lbHeader.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.lbHeader.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
      // 
      // lbLostInfo
      // 
      this.lbLostInfo.Location = new System.Drawing.Point(22, 72);
      this.lbLostInfo.Name = "lbLostInfo";
      this.lbLostInfo.Size = new System.Drawing.Size(378, 30);
      this.lbLostInfo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.lbLostInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbLostInfo.TabIndex = 3;
      // 
      // chkRestart
      // 
      this.chkRestart.Location = new System.Drawing.Point(22, 107);
      this.chkRestart.Name = "chkRestart";
      this.chkRestart.Size = new System.Drawing.Size(266, 23);
      this.chkRestart.TabIndex = 4;
      // 
      // lbTell
      // 
      this.lbTell.AutoSize = true;
      this.lbTell.Location = new System.Drawing.Point(22, 135);
      this.lbTell.Name = "lbTell";
      this.lbTell.Size = new System.Drawing.Size(270, 22);
      this.lbTell.TabIndex = 5;
      this.lbTell.Text = "Please tell Devart about this problem.";
      // 
      // lbImprove
      // 
      this.lbImprove.Location = new System.Drawing.Point(22, 152);
      this.lbImprove.Name = "lbImprove";
      this.lbImprove.Size = new System.Drawing.Size(362, 26);
      this.lbImprove.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.lbImprove.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lbImprove.TabIndex = 6;
      // 
      // lbSeeReport
      // 
      this.lbSeeReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.lbSeeReport.AutoSize = true;
      this.lbSeeReport.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbSeeReport.Location = new System.Drawing.Point(22, 216);
      this.lbSeeReport.Name = "lbSeeReport";
      this.lbSeeReport.Size = new System.Drawing.Size(276, 14);
      this.lbSeeReport.TabIndex = 8;
      this.lbSeeReport.TabStop = true;
      this.lbSeeReport.LinkClicked += this.lbSeeReport_LinkClicked;
      this.lbSeeReport.Text = "To see what data this error report contains, <@>click here</@>.";
      // 
      // lbTopPart
      // 
      this.lbTopPart.Name = "lbTopPart";
      this.lbTopPart.Size = new System.Drawing.Size(416, 60);
      this.lbTopPart.TabIndex = 2;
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
      this.chkAddition.Checked = true;
      this.chkAddition.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkAddition.Location = new System.Drawing.Point(22, 184);
      this.chkAddition.Name = "chkAddition";
      this.chkAddition.Size = new System.Drawing.Size(266, 23);
      this.chkAddition.TabIndex = 7;
      this.chkAddition.Text = "S&pecify additional information";
      // 
      // tlpButtons
      // 
      this.tlpButtons.AutoSize = true;
      this.tlpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpButtons.ColumnCount = 2;
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpButtons.Controls.Add(this.btSend, 0, 0);
      this.tlpButtons.Controls.Add(this.btDontSend, 1, 0);
      this.tlpButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.tlpButtons.Padding = new System.Windows.Forms.Padding(4);
      this.tlpButtons.Name = "tlpButtons";
      this.tlpButtons.RowCount = 1;
      this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpButtons.TabIndex = 9;
      // 
      // ErrorReportForm
      // 
      this.AcceptButton = this.btDontSend;
      this.ClientSize = new System.Drawing.Size(410, 271);
      this.ControlBox = false;
      this.Controls.Add(this.lbHeader);
      this.Controls.Add(this.pctLogo);
      this.Controls.Add(this.lbTopPart);
      this.Controls.Add(this.lbTopPan);
      this.Controls.Add(this.lbLostInfo);
      this.Controls.Add(this.chkRestart);
      this.Controls.Add(this.lbTell);
      this.Controls.Add(this.lbImprove);
      this.Controls.Add(this.chkAddition);
      this.Controls.Add(this.lbSeeReport);
      this.Controls.Add(this.tlpButtons);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.TopMost = false;
      this.Name = "ErrorReportForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Load += new System.EventHandler(this.ErrorReportForm_Load);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.ErrorReportForm_Closing);
      this.tlpButtons.ResumeLayout(false);
      this.tlpButtons.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    private void LocalizeComponent() {
      this.btSend.Text = Devart.Shell.ShellRes.ErrorReportForm_btSend_Text;
      this.btDontSend.Text = Devart.Shell.ShellRes.ErrorReportForm_btDontSend_Text;
      this.lbTell.Text = Devart.Shell.ShellRes.ErrorReportForm_lbTell_Text;
      this.lbSeeReport.Text = Devart.Shell.ShellRes.ErrorReportForm_lbSeeReport_Text;
      this.chkAddition.Text = Devart.Shell.ShellRes.ErrorReportForm_chkAddition_Text;
    }

    private Devart.Shell.Controls.BorderControl lbTopPan;

    /// <summary>
    /// Escape sets DialogResult to Cancel, which on a modal form closes it. That counts as not
    /// sending in OnFormClosed.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData) {
      if (keyData == Keys.Escape) {
        this.DialogResult = DialogResult.Cancel;
        return true;
      }

      return base.ProcessDialogKey(keyData);
    }

    private void ErrorReportForm_Load(object sender, System.EventArgs e) {
      // Initial focus goes to the restart checkbox rather than to either button.
      this.ActiveControl = this.chkRestart;
    }
    private System.Windows.Forms.PictureBox pctLogo;
    private DevExpress.XtraEditors.CheckEdit chkRestart;
    private DevExpress.XtraEditors.LabelControl lbLostInfo;
    private Devart.Shell.Controls.LinkLabel lbSeeReport;
    private DevExpress.XtraEditors.LabelControl lbTopPart;
    private void ErrorReportForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
      // After closing, the details form is no longer referenced, so the link handler below relies
      // on the form still being open.
      this.reportDetailsForm = null;
    }

    private ErrorReportDetailsForm reportDetailsForm;
    private void lbSeeReport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
      this.reportDetailsForm.ShowDialog(this);
    }
    private DevExpress.XtraEditors.LabelControl lbHeader;
    private DevExpress.XtraEditors.LabelControl lbTell;
    private DevExpress.XtraEditors.LabelControl lbImprove;
    private DevExpress.XtraEditors.CheckEdit chkAddition;
    private System.ComponentModel.Container components;
    private Guid reportId;
  }
}
