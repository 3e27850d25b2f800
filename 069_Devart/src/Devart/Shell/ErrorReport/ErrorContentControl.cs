/*
 * Shows an error report's text and the list of files to attach in two read-only memo boxes. The
 * labels' designer text is replaced from ShellRes resources right after layout. Initialize fills
 * both boxes, and Ctrl+A in either box selects all of its text.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using System.Xml.Schema;

namespace Devart.Shell.ErrorReport {
    internal class ErrorContentControl : ScalableControl {
        private System.Windows.Forms.Label lReportInfo;
        private System.Windows.Forms.Label lFileReport;
        private DevExpress.XtraEditors.MemoEdit edReportText;
        private DevExpress.XtraEditors.MemoEdit edIncludeFiles;

        public ErrorContentControl() {
            InitializeComponent();
            // Must run after InitializeComponent, because the labels it sets are created there.
            InitializeStrings();
        }

        public void Initialize(string content, string fileList) {
            edReportText.Text = content;
            edIncludeFiles.Text = fileList;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lReportInfo = new System.Windows.Forms.Label();
            this.lFileReport = new System.Windows.Forms.Label();
            this.edReportText = new DevExpress.XtraEditors.MemoEdit();
            this.edIncludeFiles = new DevExpress.XtraEditors.MemoEdit();
            this.SuspendLayout();
            // lReportInfo
            this.lReportInfo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lReportInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lReportInfo.Location = new System.Drawing.Point(10, 8);
            this.lReportInfo.Name = "lReportInfo";
            this.lReportInfo.Size = new System.Drawing.Size(395, 15);
            this.lReportInfo.TabIndex = 1;
            this.lReportInfo.Text = "The following information about your process will be reported.";
            // lFileReport
            this.lFileReport.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lFileReport.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lFileReport.Location = new System.Drawing.Point(10, 232);
            this.lFileReport.Name = "lFileReport";
            this.lFileReport.Size = new System.Drawing.Size(464, 16);
            this.lFileReport.TabIndex = 3;
            this.lFileReport.Text = "The following files will be included in this report:";
            // edReportText
            this.edReportText.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.edReportText.Location = new System.Drawing.Point(8, 24);
            this.edReportText.Name = "edReportText";
            this.edReportText.Properties.ReadOnly = true;
            this.edReportText.Properties.ScrollBars = ScrollBars.Both;
            this.edReportText.Size = new System.Drawing.Size(464, 200);
            this.edReportText.TabIndex = 1;
            this.edReportText.Text = "";
            this.edReportText.Properties.WordWrap = false;
            this.edReportText.KeyDown += new KeyEventHandler(this.edReportText_KeyDown);
            // edIncludeFiles
            this.edIncludeFiles.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            this.edIncludeFiles.Location = new System.Drawing.Point(8, 248);
            this.edIncludeFiles.Name = "edIncludeFiles";
            this.edIncludeFiles.Properties.ReadOnly = true;
            this.edIncludeFiles.Properties.ScrollBars = ScrollBars.Vertical;
            this.edIncludeFiles.Size = new System.Drawing.Size(464, 64);
            this.edIncludeFiles.TabIndex = 2;
            this.edIncludeFiles.Text = "";
            this.edIncludeFiles.KeyDown += new KeyEventHandler(this.edReportText_KeyDown);
            // ErrorContentControl
            this.ClientSize = new System.Drawing.Size(480, 320);
            this.Controls.AddRange(new Control[] {
                                                     this.edIncludeFiles,
                                                     this.edReportText,
                                                     this.lFileReport,
                                                     this.lReportInfo});
            this.Name = "ErrorContentControl";
            this.ResumeLayout(false);
        }
        #endregion

        private void InitializeStrings() {
            this.lReportInfo.Text = ShellRes.ErrorContentControl_lReportInfo_Text;
            this.lFileReport.Text = ShellRes.ErrorContentControl_lFileReport_Text;
        }

        /// <summary>
        /// Both memo boxes share this handler, so it casts sender to act on whichever box raised
        /// the key event.
        /// </summary>
        private void edReportText_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (e.KeyCode == Keys.A && e.Control) {
                ((DevExpress.XtraEditors.MemoEdit)sender).SelectAll();
            }
        }

    }
}
