/*
 * Shows the report text and the list of files to include in two read-only memo boxes, both wired
 * to one Ctrl+A select-all handler. ShowInfoOnly hides the file label and list, giving their rows
 * to the report box.
 */
using System.Windows.Forms;

namespace Devart.Shell.ErrorReport {
  internal partial class ReportContentControl : Devart.Shell.Controls.ScalableControl {

    /// <summary>
    /// Initializes a new instance of the ReportContentControl class.
    /// </summary>
    public ReportContentControl(string content, string fileList) {
      InitializeComponent();
      InitializeStrings();
      edReportText.Text = content;
      edIncludeFiles.Text = fileList;
    }
    internal bool ShowInfoOnly {
      set {
        lFileReport.Visible 
        =  edIncludeFiles.Visible = !value;
        if (value) {
          // Span 3 covers rows 1 to 3, including the rows left empty by the hidden label and file
          // list.
          tlpMainLayout.SetRowSpan(edReportText, 3);
          edReportText.Size = new System.Drawing.Size(464, 290);
        }
        else {
          // Span 1 and 468x200 restore the layout set in InitializeComponent.
          tlpMainLayout.SetRowSpan(edReportText, 1);
          edReportText.Size = new System.Drawing.Size(468, 200);
        }
      }
    }
    
    private void edReportText_KeyDown(object sender, KeyEventArgs e) {
      if ((e.KeyCode == Keys.A) && e.Control)
        ((DevExpress.XtraEditors.MemoEdit)sender).SelectAll();
    }
  }
}
