using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using System;
using Devart.Shell.Studio;
namespace Devart.Shell.ErrorReport {
  internal partial class ErrorReportContentsForm : Devart.Shell.Controls.SizeableDialog {
    private TableLayoutPanel tlpMainLayout;
    private Panel buttonsPanel;
    private Controls.AutoSizeSimpleButton btClose;
    private Controls.AutoSizeSimpleButton btSendReport;

    private ReportContentControl contentControl;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public ErrorReportContentsForm(ReportContentControl contentControl) {
      this.contentControl = contentControl;
      InitializeComponent();
      InitializeStrings();
    }


    public bool ShowInfoOnly {
      set {
        this.Text = value ? ShellRes.ErrorReportContentsForm_this_Text_ShowSystemInfo : ShellRes.ErrorReportContentsForm_this_Text;
        btSendReport.Visible = contentControl.ShowInfoOnly = value;
      }
    }
    #region Windows Form Designer generated code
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

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      ResourceManager resources = new ResourceManager(typeof(ErrorReportContentsForm));
      this.tlpMainLayout = new System.Windows.Forms.TableLayoutPanel();

      this.buttonsPanel = new System.Windows.Forms.Panel();
      this.btClose = new Devart.Shell.Controls.AutoSizeSimpleButton();
      this.btSendReport = new Devart.Shell.Controls.AutoSizeSimpleButton();

      this.SuspendLayout();
      this.tlpMainLayout.Name = "tlpMainLayout";
      this.tlpMainLayout.ColumnCount = 1;
      this.tlpMainLayout.Dock = DockStyle.Fill;
      this.tlpMainLayout.Location = new Point(8, 8);
      this.tlpMainLayout.RowCount = 4;
      this.tlpMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));

      this.tlpMainLayout.Controls.Add(contentControl, 0, 0);
      this.tlpMainLayout.Controls.Add(this.buttonsPanel, 0, 1);
      this.tlpMainLayout.Controls.Add(this.btSendReport, 0, 1);
      this.tlpMainLayout.Controls.Add(this.btClose, 1, 1);

      contentControl.Location = new Point(0, 0);
      contentControl.Name = "contentControl";
      contentControl.Size = new Size(480, 310);
      contentControl.TabIndex = 1;

      this.buttonsPanel.Name = "buttonsPanel";
      this.buttonsPanel.Dock = DockStyle.Fill;
      this.buttonsPanel.Controls.Add(this.btClose);
      this.buttonsPanel.Controls.Add(this.btSendReport);

      this.btSendReport.DialogResult = DialogResult.OK;
      this.btSendReport.Dock = DockStyle.None;
      this.btSendReport.Location = new System.Drawing.Point(4, 0);
      this.btSendReport.Name = "btSendReport";
      this.btSendReport.Size = new System.Drawing.Size(70, 25);
      this.btSendReport.TabIndex = 0;
      this.btSendReport.Text = "&Send Info";
      this.btSendReport.Visible = false;
      this.btSendReport.AutoSizeType = Devart.Shell.Controls.AutoSizeType.Width;

      this.btClose.DialogResult = DialogResult.Cancel;
      this.btClose.Dock = DockStyle.None;
      this.btClose.Location = new System.Drawing.Point(400, 0);
      this.btClose.Name = "btClose";
      this.btClose.Size = new System.Drawing.Size(70, 25);
      this.btClose.TabIndex = 0;
      this.btClose.Text = "&Close";
      this.btClose.AutoSizeType = Devart.Shell.Controls.AutoSizeType.Width;

      this.AcceptButton = this.btSendReport;
      this.CancelButton = this.btClose;
      this.ClientSize = new System.Drawing.Size(480, 355);
      this.ControlBox = false;
      this.Controls.Add(this.tlpMainLayout);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ErrorReportContentsForm";
      this.Text = "Error Report Contents";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Load += new System.EventHandler(this.ReportContentsForm_Load);
      this.ResumeLayout(false);

    }
    #endregion
    #region Event Handlers
    private void BrGenerateER_Click(object sender, System.EventArgs e) {
      throw new NullReferenceException();
    }
    #endregion
    private void InitializeStrings() {
      this.btClose.Text = ShellRes.ErrorReportContentsForm_btClose_Text;
      this.Text = ShellRes.ErrorReportContentsForm_this_Text;
      this.btSendReport.Text = ShellRes.ErrorReportContentsForm_btSendReport_Text;
    }

    private void ReportContentsForm_Load(object sender, EventArgs e) {
      ActiveControl = btClose;
    }
  }
}
