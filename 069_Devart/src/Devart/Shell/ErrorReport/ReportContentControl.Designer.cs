using System.Windows.Forms;
using Devart.Shell.Studio;
namespace Devart.Shell.ErrorReport {
  partial class ReportContentControl {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private TableLayoutPanel tlpMainLayout;
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    private DevExpress.XtraEditors.LabelControl lReportInfo;
    private DevExpress.XtraEditors.LabelControl lFileReport;
    private DevExpress.XtraEditors.MemoEdit edReportText;
    private DevExpress.XtraEditors.MemoEdit edIncludeFiles;

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.SuspendLayout();
      this.lReportInfo = new DevExpress.XtraEditors.LabelControl();
      this.lFileReport = new DevExpress.XtraEditors.LabelControl();
      this.edReportText = new DevExpress.XtraEditors.MemoEdit();
      this.edIncludeFiles = new DevExpress.XtraEditors.MemoEdit();
      this.tlpMainLayout = new TableLayoutPanel();

      this.tlpMainLayout.Name = "tlpMainLayout";
      this.tlpMainLayout.ColumnCount = 1;
      this.tlpMainLayout.Dock = DockStyle.Fill;
      this.tlpMainLayout.Location = new System.Drawing.Point(8, 8);
      this.tlpMainLayout.RowCount = 4;
      this.tlpMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
      this.tlpMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
      this.tlpMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
      this.tlpMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));

      this.tlpMainLayout.Controls.Add(this.lReportInfo, 0, 0);
      this.tlpMainLayout.Controls.Add(this.edReportText, 0, 1);
      this.tlpMainLayout.Controls.Add(this.lFileReport, 0, 2);
      this.tlpMainLayout.Controls.Add(this.edIncludeFiles, 0, 3);
      //
      // lReportInfo
      //
      this.lReportInfo.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.lReportInfo.Location = new System.Drawing.Point(10, 8);
      this.lReportInfo.Name = "lReportInfo";
      this.lReportInfo.Size = new System.Drawing.Size(395, 15);
      this.lReportInfo.TabIndex = 1;
      this.lReportInfo.Text = "The following information about your process will be reported:";
      //
      // lFileReport
      //
      this.lFileReport.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
      this.lFileReport.Location = new System.Drawing.Point(10, 232);
      this.lFileReport.Name = "lFileReport";
      this.lFileReport.Size = new System.Drawing.Size(464, 16);
      this.lFileReport.TabIndex = 3;
      this.lFileReport.Text = "The following files will be included in this report:";
      // 
      // edReportText
      // 
      this.edReportText.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)
                                                  | AnchorStyles.Right)));
      this.edReportText.Location = new System.Drawing.Point(8, 24);
      this.edReportText.Dock = DockStyle.Fill;
      this.edReportText.Name = "edReportText";
      this.edReportText.Properties.ReadOnly = true;
      this.edReportText.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.edReportText.Size = new System.Drawing.Size(468, 200);
      this.edReportText.TabIndex = 1;
      this.edReportText.Text = "";
      this.edReportText.Properties.WordWrap = false;
      this.edReportText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edReportText_KeyDown);
      // 
      // edIncludeFiles
      // 
      this.edIncludeFiles.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
      this.edIncludeFiles.Location = new System.Drawing.Point(8, 248);
      this.edIncludeFiles.Name = "edIncludeFiles";
      this.edIncludeFiles.Properties.ReadOnly = true;
      this.edIncludeFiles.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.edIncludeFiles.Size = new System.Drawing.Size(464, 68);
      this.edIncludeFiles.TabIndex = 2;
      this.edIncludeFiles.Text = "";
      this.edIncludeFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edReportText_KeyDown);
      // 
      // ReportContentControl
      // 
      this.ClientSize = new System.Drawing.Size(480, 320);
      this.Controls.Add(this.tlpMainLayout);
      this.Name = "ReportContentControl";
      this.ResumeLayout(false);

    }
    #endregion
    private void InitializeStrings() {
      this.lReportInfo.Text = ShellRes.ReportContentControl_lReportInfo_Text;
      this.lFileReport.Text = ShellRes.ReportContentControl_lFileReport_Text;
    }
  }
}
