/*
 * Shows the contents of an error report in a dialog. ErrorReportContentsForm places whatever
 * control is passed to its constructor above a single Close button. ErrorContentControl is one
 * such control: it has two read-only memo boxes, which Initialize fills with the report text and
 * the list of attached files. Both classes build their layout first and then replace the designer
 * captions with localized ShellRes strings.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;

using EnvDTE;
using Microsoft.Win32;

using Devart.Shell.Collections;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using DevExpress.Data.Filtering.Helpers;
using System.ComponentModel;

#endregion

namespace Devart.Shell.ErrorReport
{
  internal class ErrorReportContentsForm : SizeableDialog
  {
    private DevExpress.XtraEditors.SimpleButton btClose;
    private Control contentControl;
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// The content control must be stored before InitializeComponent runs, because that method
    /// sizes and positions it and adds it to the form.
    /// </summary>
    public ErrorReportContentsForm(Control contentControl)
    {
      this.contentControl = contentControl;
      InitializeComponent();
      InitializeStrings();
    }

    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        if(components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ErrorReportContentsForm));
      this.btClose = new DevExpress.XtraEditors.SimpleButton();
      this.SuspendLayout();
      // 
      // btClose
      // 
      this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btClose.Location = new System.Drawing.Point(400, 320);
      this.btClose.Name = "btClose";
      this.btClose.Size = new System.Drawing.Size(70, 25);
      this.btClose.TabIndex = 0;
      this.btClose.Text = "&Close";
      // 
      // contentControl
      // 
      this.contentControl.Location = new System.Drawing.Point(0, 0);
      this.contentControl.Name = "contentControl";
      this.contentControl.Size = new System.Drawing.Size(480, 320);
      this.contentControl.TabIndex = 1;
      // 
      // ReportContentsForm
      // 
      this.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right;
      this.AcceptButton = this.btClose;
      this.CancelButton = this.btClose;
      this.ClientSize = new System.Drawing.Size(480, 355);
      this.ControlBox = false;
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
      this.contentControl,
      this.btClose});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ErrorReportContentsForm";
      this.Text = "Error Report Contents";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Load += new EventHandler(ReportContentsForm_Load);
      this.ResumeLayout(false);
    }

    private void InitializeStrings()
    {
      this.btClose.Text = ShellRes.ErrorReportContentsForm_btClose_Text;
      this.Text = ShellRes.ErrorReportContentsForm_this_Text;
    }

    private void ReportContentsForm_Load(object sender, EventArgs e)
    {
       // Focusing Close on load means a single Enter dismisses the dialog.
       this.ActiveControl = btClose;
    }
  }

  internal class ErrorContentControl : ScalableControl
  {
    private System.Windows.Forms.Label lReportInfo;
    private System.Windows.Forms.Label lFileReport;
    private DevExpress.XtraEditors.MemoEdit edReportText;
    private DevExpress.XtraEditors.MemoEdit edIncludeFiles;
    public ErrorContentControl()
    {
      InitializeComponent();
      InitializeStrings();
    }

    public void Initialize(string content, string fileList)
    {
      edReportText.Text = content;
      edIncludeFiles.Text = fileList;
    }
    
    private void InitializeComponent()
    {
      this.lReportInfo = new System.Windows.Forms.Label();
      this.lFileReport = new System.Windows.Forms.Label();
      this.edReportText = new DevExpress.XtraEditors.MemoEdit();
      this.edIncludeFiles = new DevExpress.XtraEditors.MemoEdit();
      this.SuspendLayout();
      // 
      // lReportInfo
      // 
      this.lReportInfo.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
      this.lReportInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lReportInfo.Location = new System.Drawing.Point(10, 8);
      this.lReportInfo.Name = "lReportInfo";
      this.lReportInfo.Size = new System.Drawing.Size(395, 15);
      this.lReportInfo.TabIndex = 1;
      this.lReportInfo.Text = "The following information about your process will be reported.";
      // 
      // lFileReport
      // 
      this.lFileReport.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
      this.lFileReport.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lFileReport.Location = new System.Drawing.Point(10, 232);
      this.lFileReport.Name = "lFileReport";
      this.lFileReport.Size = new System.Drawing.Size(464, 16);
      this.lFileReport.TabIndex = 3;
      this.lFileReport.Text = "The following files will be included in this report:";
      // 
      // edReportText
      // 
      this.edReportText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right;
      this.edReportText.Location = new System.Drawing.Point(8, 24);
      this.edReportText.Name = "edReportText";
      this.edReportText.Properties.ReadOnly = true;
      this.edReportText.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.edReportText.Size = new System.Drawing.Size(464, 200);
      this.edReportText.TabIndex = 1;
      this.edReportText.Text = "";
      this.edReportText.Properties.WordWrap = false;
      this.edReportText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edReportText_KeyDown);
      // 
      // edIncludeFiles
      // 
      this.edIncludeFiles.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
      this.edIncludeFiles.Location = new System.Drawing.Point(8, 248);
      this.edIncludeFiles.Name = "edIncludeFiles";
      this.edIncludeFiles.Properties.ReadOnly = true;
      this.edIncludeFiles.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.edIncludeFiles.Size = new System.Drawing.Size(464, 64);
      this.edIncludeFiles.TabIndex = 2;
      this.edIncludeFiles.Text = "";
      this.edIncludeFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edReportText_KeyDown);
      // 
      // ErrorContentControl
      // 
      this.ClientSize = new System.Drawing.Size(480, 320);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.edIncludeFiles,
                                                                                 this.edReportText,
                                                                                 this.lFileReport,
                                                                                 this.lReportInfo});
      this.Name = "ErrorContentControl";
      this.ResumeLayout(false);

    }

    private void InitializeStrings()
    {
      this.lReportInfo.Text = ShellRes.ErrorContentControl_lReportInfo_Text;
      this.lFileReport.Text = ShellRes.ErrorContentControl_lFileReport_Text;
    }

    private void edReportText_KeyDown(object sender, KeyEventArgs e)
    {
      // Ctrl+A selects all the text in whichever memo raised the event, because both memos share
      // this handler.
      if (e.KeyCode == Keys.A && e.Control)
        (sender as MemoEdit).SelectAll();
    }
  }
}
