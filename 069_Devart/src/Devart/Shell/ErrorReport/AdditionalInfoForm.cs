/*
 * Collects reproduction steps, comments and an optional contact email for an error report in a
 * resizable dialog. Callers read Steps, Comments and UserMail after it closes; OK closes with
 * DialogResult.Yes. The email row is shown only when MiscUtils.IsDefaultEmailClientSet returns
 * false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common.Constants;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Devart.Shell.ErrorReport {
  internal class AdditionalInfoForm : SizeableDialog {
    private Container components;
    private LabelControl lbSteps;
    private LabelControl lbComments;
    private SimpleButton btOk;
    private SimpleButton btCancel;
    private MemoEdit edSteps;
    private MemoEdit edComments;
    private TextEdit edUserMail;
    private LabelControl lbUserEmail;
    private TableLayoutPanel tableLayoutPanel;

    public string Steps {
      // Collapsing "\r\n" to "\n" first keeps the second Replace from producing "\r\r\n"; e.g.
      // "a\r\nb\nc" becomes a, b and c joined by Environment.NewLine.
      get { return edSteps.Text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine); }
    }

    public string Comments {
      get { return edComments.Text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine); }
    }

    public string UserMail {
      get {
        if (!string.IsNullOrEmpty(edUserMail.Text))
        {
          return edUserMail.Text.Replace("\n", Environment.NewLine);
        }
        // An empty email box falls back to userMail, which starts as an empty string.
        return userMail;
      }
    }

    private string userMail = string.Empty;

    public AdditionalInfoForm() {
      InitializeComponent();
      // Runs after InitializeComponent so resource strings overwrite the designer's default texts.
      InitializeStrings();
      lbUserEmail.Visible = edUserMail.Visible = !MiscUtils.IsDefaultEmailClientSet();
      lbUserEmail.Text = ShellSR.EmailSuggestion_Text;
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      lbSteps = new LabelControl();
      lbComments = new LabelControl();
      btOk = new SimpleButton();
      btCancel = new SimpleButton();
      edSteps = new MemoEdit();
      edComments = new MemoEdit();
      lbUserEmail = new LabelControl();
      edUserMail = new TextEdit();
      tableLayoutPanel = new TableLayoutPanel();
      ((ISupportInitialize)edSteps).BeginInit();
      ((ISupportInitialize)edSteps.Properties).BeginInit();
      ((ISupportInitialize)edComments).BeginInit();
      ((ISupportInitialize)edComments.Properties).BeginInit();
      ((ISupportInitialize)edUserMail).BeginInit();
      ((ISupportInitialize)edUserMail.Properties).BeginInit();
      tableLayoutPanel.SuspendLayout();
      SuspendLayout();
      //
      // lbSteps
      //
      lbSteps.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      tableLayoutPanel.SetColumnSpan(lbSteps, 2);
      lbSteps.Dock = DockStyle.Fill;
      lbSteps.Location = new Point(3, 49);
      lbSteps.Name = "lbSteps";
      lbSteps.Size = new Size(328, 13);
      lbSteps.TabIndex = 5;
      lbSteps.Text = "Steps to reproduce the problem:";
      //
      // lbComments
      //
      lbComments.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      tableLayoutPanel.SetColumnSpan(lbComments, 2);
      lbComments.Dock = DockStyle.Fill;
      lbComments.Location = new Point(3, 249);
      lbComments.Name = "lbComments";
      lbComments.Size = new Size(328, 13);
      lbComments.TabIndex = 7;
      lbComments.Text = "Comments:";
      //
      // btOk
      //
      btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btOk.DialogResult = DialogResult.Yes;
      btOk.Location = new Point(174, 450);
      btOk.Margin = new Padding(3, 4, 3, 3);
      btOk.Name = "btOk";
      btOk.Size = new Size(75, 23);
      btOk.TabIndex = 4;
      btOk.Text = "OK";
      //
      // btCancel
      //
      btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btCancel.DialogResult = DialogResult.Cancel;
      btCancel.Location = new Point(256, 450);
      btCancel.Margin = new Padding(4, 4, 3, 3);
      btCancel.Name = "btCancel";
      btCancel.Size = new Size(75, 23);
      btCancel.TabIndex = 5;
      btCancel.Text = "Cancel";
      //
      // edSteps
      //
      tableLayoutPanel.SetColumnSpan(edSteps, 2);
      edSteps.Dock = DockStyle.Fill;
      edSteps.Location = new Point(3, 69);
      edSteps.Margin = new Padding(3, 4, 3, 3);
      edSteps.Name = "edSteps";
      edSteps.Size = new Size(328, 174);
      edSteps.TabIndex = 2;
      //
      // edComments
      //
      tableLayoutPanel.SetColumnSpan(edComments, 2);
      edComments.Dock = DockStyle.Fill;
      edComments.Location = new Point(3, 269);
      edComments.Margin = new Padding(3, 4, 3, 3);
      edComments.Name = "edComments";
      edComments.Size = new Size(328, 174);
      edComments.TabIndex = 3;
      //
      // lbUserEmail
      //
      lbUserEmail.Appearance.Options.UseTextOptions = true;
      lbUserEmail.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
      lbUserEmail.AutoSizeMode = LabelAutoSizeMode.Vertical;
      tableLayoutPanel.SetColumnSpan(lbUserEmail, 2);
      lbUserEmail.Dock = DockStyle.Fill;
      lbUserEmail.Location = new Point(3, 3);
      lbUserEmail.Name = "lbUserEmail";
      lbUserEmail.Size = new Size(328, 13);
      lbUserEmail.TabIndex = 8;
      lbUserEmail.Visible = false;
      //
      // edUserMail
      //
      edUserMail.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      tableLayoutPanel.SetColumnSpan(edUserMail, 2);
      edUserMail.Location = new Point(3, 23);
      edUserMail.Margin = new Padding(3, 4, 3, 3);
      edUserMail.Name = "edUserMail";
      edUserMail.Size = new Size(328, 20);
      edUserMail.TabIndex = 1;
      edUserMail.Visible = false;
      //
      // tableLayoutPanel
      //
      tableLayoutPanel.ColumnCount = 2;
      tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel.Controls.Add(lbUserEmail, 0, 0);
      tableLayoutPanel.Controls.Add(btCancel, 1, 6);
      tableLayoutPanel.Controls.Add(edComments, 0, 5);
      tableLayoutPanel.Controls.Add(btOk, 0, 6);
      tableLayoutPanel.Controls.Add(lbComments, 0, 4);
      tableLayoutPanel.Controls.Add(edSteps, 0, 3);
      tableLayoutPanel.Controls.Add(lbSteps, 0, 2);
      tableLayoutPanel.Controls.Add(edUserMail, 0, 1);
      tableLayoutPanel.Dock = DockStyle.Fill;
      tableLayoutPanel.Location = new Point(5, 0);
      tableLayoutPanel.Margin = new Padding(0);
      tableLayoutPanel.Name = "tableLayoutPanel";
      tableLayoutPanel.RowCount = 7;
      tableLayoutPanel.RowStyles.Add(new RowStyle());
      tableLayoutPanel.RowStyles.Add(new RowStyle());
      tableLayoutPanel.RowStyles.Add(new RowStyle());
      tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
      tableLayoutPanel.RowStyles.Add(new RowStyle());
      tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
      tableLayoutPanel.RowStyles.Add(new RowStyle());
      tableLayoutPanel.Size = new Size(334, 476);
      tableLayoutPanel.TabIndex = 10;
      //
      // AdditionalInfoForm
      //
      AutoScaleDimensions = new SizeF(96f, 96f);
      AutoScaleMode = AutoScaleMode.Dpi;
      CancelButton = btCancel;
      ClientSize = new Size(344, 479);
      Controls.Add(tableLayoutPanel);
      MinimumSize = new Size(360, 416);
      Name = "AdditionalInfoForm";
      Padding = new Padding(5, 0, 5, 3);
      Text = "Additional Information";
      ((ISupportInitialize)edSteps.Properties).EndInit();
      ((ISupportInitialize)edSteps).EndInit();
      ((ISupportInitialize)edComments.Properties).EndInit();
      ((ISupportInitialize)edComments).EndInit();
      ((ISupportInitialize)edUserMail.Properties).EndInit();
      ((ISupportInitialize)edUserMail).EndInit();
      tableLayoutPanel.ResumeLayout(false);
      tableLayoutPanel.PerformLayout();
      ResumeLayout(false);
    }

    private void InitializeStrings() {
      lbSteps.Text = ShellRes.AdditionalInfoForm_lbSteps_Text;
      lbComments.Text = ShellRes.AdditionalInfoForm_lbComments_Text;
      btOk.Text = ShellRes.AdditionalInfoForm_btOk_Text;
      btCancel.Text = ShellRes.AdditionalInfoForm_btCancel_Text;
      Text = ShellRes.AdditionalInfoForm_this_Text;
    }
  }
}
