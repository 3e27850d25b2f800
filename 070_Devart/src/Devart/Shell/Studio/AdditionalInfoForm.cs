/*
 * Dialog that collects steps to reproduce a problem, free-form comments and, when no default
 * e-mail client is set, the user's e-mail address. The constructor builds and localizes the
 * controls. It then decides whether the e-mail row is shown. Callers show the form and afterwards
 * read Steps, Comments and UserEmail, which return the edited text. OK closes with
 * DialogResult.Yes and Cancel with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;


namespace Devart.Shell.Studio
{
  internal class AdditionalInfoForm : SizeableDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private DevExpress.XtraEditors.LabelControl lbSteps;
    private DevExpress.XtraEditors.LabelControl lbComments;
    private DevExpress.XtraEditors.SimpleButton btOk;
    private DevExpress.XtraEditors.SimpleButton btCancel;
    private DevExpress.XtraEditors.MemoEdit edSteps;
    private DevExpress.XtraEditors.MemoEdit edComments;
    private DevExpress.XtraEditors.TextEdit edUserMail;
    private DevExpress.XtraEditors.LabelControl lbUserEmail;
    private TableLayoutPanel tableLayoutPanel;

    public string Steps
    {
      get
      {
        // Bare "\n" breaks become Environment.NewLine, so on Windows "a\nb" comes back as
        // "a\r\nb".
        return edSteps.Text.Replace("\n", Environment.NewLine);
      }
    }

    public string Comments
    {
      get
      {
        return edComments.Text.Replace("\n", Environment.NewLine);
      }
    }

    /// <summary>
    /// When the box is empty, this returns the userEmail field; nothing shown assigns it, so the
    /// result is String.Empty.
    /// </summary>
    public string UserEmail
    {
      get
      {
        if((!string.IsNullOrEmpty(edUserMail.Text)))
        {
          return edUserMail.Text.Replace("\n", Environment.NewLine);
        }
        else
        {
          return userEmail;
        }
      }
    }

    private string userEmail = String.Empty;

    public AdditionalInfoForm()
    {
      // LocalizeComponent has to run after this, because the controls it sets text on are created
      // here.
      InitializeComponent();

      LocalizeComponent();
      // The e-mail label and box share one visibility flag. They appear only when MiscUtils
      // reports no default e-mail client.
      lbUserEmail.Visible = edUserMail.Visible = !Devart.Shell.Common.Utils.MiscUtils.IsDefaultEmailClientSet();
      // The designer leaves this label without text, so its wording comes only from ShellSR.
      lbUserEmail.Text = Devart.Shell.ShellSR.EmailSuggestion_Text;
    }


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if((disposing && (this.components != null)))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.lbSteps = new DevExpress.XtraEditors.LabelControl();
      this.lbComments = new DevExpress.XtraEditors.LabelControl();
      this.btOk = new DevExpress.XtraEditors.SimpleButton();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.edSteps = new DevExpress.XtraEditors.MemoEdit();
      this.edComments = new DevExpress.XtraEditors.MemoEdit();
      this.lbUserEmail = new DevExpress.XtraEditors.LabelControl();
      this.edUserMail = new DevExpress.XtraEditors.TextEdit();
      this.tableLayoutPanel = new TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.edSteps)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edSteps.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edComments)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edComments.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edUserMail)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edUserMail.Properties)).BeginInit();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      //
      // lbSteps
      //
      this.lbSteps.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.tableLayoutPanel.SetColumnSpan(this.lbSteps, 2);
      this.lbSteps.Dock = DockStyle.Fill;
      this.lbSteps.Location = new System.Drawing.Point(3, 49);
      this.lbSteps.Name = "lbSteps";
      this.lbSteps.Size = new System.Drawing.Size(328, 13);
      this.lbSteps.TabIndex = 5;
      this.lbSteps.Text = "Steps to reproduce the problem:";
      //
      // lbComments
      //
      this.lbComments.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.tableLayoutPanel.SetColumnSpan(this.lbComments, 2);
      this.lbComments.Dock = DockStyle.Fill;
      this.lbComments.Location = new System.Drawing.Point(3, 249);
      this.lbComments.Name = "lbComments";
      this.lbComments.Size = new System.Drawing.Size(328, 13);
      this.lbComments.TabIndex = 7;
      this.lbComments.Text = "Comments:";
      //
      // btOk
      //
      this.btOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.btOk.DialogResult = DialogResult.Yes;
      this.btOk.Location = new System.Drawing.Point(174, 450);
      this.btOk.Margin = new Padding(3, 4, 3, 3);
      this.btOk.Name = "btOk";
      this.btOk.Size = new System.Drawing.Size(75, 23);
      this.btOk.TabIndex = 4;
      this.btOk.Text = "OK";
      //
      // btCancel
      //
      this.btCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(256, 450);
      this.btCancel.Margin = new Padding(4, 4, 3, 3);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 5;
      this.btCancel.Text = "Cancel";
      //
      // edSteps
      //
      this.tableLayoutPanel.SetColumnSpan(this.edSteps, 2);
      this.edSteps.Dock = DockStyle.Fill;
      this.edSteps.Location = new System.Drawing.Point(3, 69);
      this.edSteps.Margin = new Padding(3, 4, 3, 3);
      this.edSteps.Name = "edSteps";
      this.edSteps.Size = new System.Drawing.Size(328, 174);
      this.edSteps.TabIndex = 2;
      //
      // edComments
      //
      this.tableLayoutPanel.SetColumnSpan(this.edComments, 2);
      this.edComments.Dock = DockStyle.Fill;
      this.edComments.Location = new System.Drawing.Point(3, 269);
      this.edComments.Margin = new Padding(3, 4, 3, 3);
      this.edComments.Name = "edComments";
      this.edComments.Size = new System.Drawing.Size(328, 174);
      this.edComments.TabIndex = 3;
      //
      // lbUserEmail
      //
      this.lbUserEmail.Appearance.Options.UseTextOptions = true;
      this.lbUserEmail.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.lbUserEmail.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.tableLayoutPanel.SetColumnSpan(this.lbUserEmail, 2);
      this.lbUserEmail.Dock = DockStyle.Fill;
      this.lbUserEmail.Location = new System.Drawing.Point(3, 3);
      this.lbUserEmail.Name = "lbUserEmail";
      this.lbUserEmail.Size = new System.Drawing.Size(328, 13);
      this.lbUserEmail.TabIndex = 8;
      this.lbUserEmail.Visible = false;
      //
      // edUserMail
      //
      this.edUserMail.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
      this.tableLayoutPanel.SetColumnSpan(this.edUserMail, 2);
      this.edUserMail.Location = new System.Drawing.Point(3, 23);
      this.edUserMail.Margin = new Padding(3, 4, 3, 3);
      this.edUserMail.Name = "edUserMail";
      this.edUserMail.Size = new System.Drawing.Size(328, 20);
      this.edUserMail.TabIndex = 1;
      this.edUserMail.Visible = false;
      //
      // tableLayoutPanel1
      //
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
      this.tableLayoutPanel.Controls.Add(this.lbUserEmail, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.btCancel, 1, 6);
      this.tableLayoutPanel.Controls.Add(this.edComments, 0, 5);
      this.tableLayoutPanel.Controls.Add(this.btOk, 0, 6);
      this.tableLayoutPanel.Controls.Add(this.lbComments, 0, 4);
      this.tableLayoutPanel.Controls.Add(this.edSteps, 0, 3);
      this.tableLayoutPanel.Controls.Add(this.lbSteps, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.edUserMail, 0, 1);
      this.tableLayoutPanel.Dock = DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(5, 0);
      this.tableLayoutPanel.Margin = new Padding(0);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 7;
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.Size = new System.Drawing.Size(334, 476);
      this.tableLayoutPanel.TabIndex = 10;
      //
      // AdditionalInfoForm
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(344, 479);
      this.Controls.Add(this.tableLayoutPanel);
      this.MinimumSize = new System.Drawing.Size(360, 416);
      this.Name = "AdditionalInfoForm";
      this.Padding = new Padding(5, 0, 5, 3);
      this.Text = "Additional Information";
      ((System.ComponentModel.ISupportInitialize)(this.edSteps.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edSteps)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edComments.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edComments)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edUserMail.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edUserMail)).EndInit();
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion

    private void LocalizeComponent()
    {
      this.lbSteps.Text = global::Devart.Shell.ShellRes.AdditionalInfoForm_lbSteps_Text;
      this.lbComments.Text = global::Devart.Shell.ShellRes.AdditionalInfoForm_lbComments_Text;
      this.btOk.Text = global::Devart.Shell.ShellRes.AdditionalInfoForm_btOk_Text;
      this.btCancel.Text = global::Devart.Shell.ShellRes.AdditionalInfoForm_btCancel_Text;
      this.Text = global::Devart.Shell.ShellRes.AdditionalInfoForm_this_Text;
    }
  }
}
