/*
 * A resizable dialog shows a code editor below a wrapped description label, with OK, Cancel and
 * Help buttons, and exposes the editor through Editor. Once the window handle exists, the label is
 * measured and the editor is fitted between it and the buttons.
 */
using System;
using System.Windows.Forms;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  class CodeEditorForm : SizeableDialog, ICodeEditorForm
  {
    Label lbCaption;
    Button btHelp;
    Button btCancel;
    Button btOK;
    Control edCode;

    public CodeEditorForm()
    {
      InitializeComponent();

      btOK.Text = GlossaryRes.OkButton;
      btCancel.Text = GlossaryRes.CancelButton;
      btHelp.Text = GlossaryRes.HelpButton;

      // The service's editor is cast to Control here and to ICodeEditor in Editor, so the returned
      // object must be both.
      edCode = (Control)ServiceManager.TextEditors.CreateEditor(TextEditorType.Code);
      edCode.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      edCode.Left = 8;
      edCode.Width = 584;
      Controls.Add(edCode);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);

      ResizeEditor();
    }

    private void ResizeEditor()
    {
      // Measuring needs a window handle; until it exists the label keeps its designer height.
      if (IsHandleCreated)
      {
        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(Handle))
        {
          lbCaption.Height = (int)g.MeasureString(lbCaption.Text, lbCaption.Font, lbCaption.Width).Height;
        }
      }

      // With the designer sizes, label top 8 and height 14 give editor top 30, and a 400 client
      // height gives 400 - 30 - 25 - 16 = 329.
      edCode.Top = lbCaption.Top + lbCaption.Height + 8;
      edCode.Height = ClientSize.Height - edCode.Top - btOK.Height - 16;
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.lbCaption = new System.Windows.Forms.Label();
      this.btCancel = new System.Windows.Forms.Button();
      this.btOK = new System.Windows.Forms.Button();
      this.btHelp = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lbCaption
      // 
      this.lbCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
      this.lbCaption.AutoSize = false;
      this.lbCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbCaption.Location = new System.Drawing.Point(8, 8);
      this.lbCaption.Name = "lbCaption";
      this.lbCaption.Size = new System.Drawing.Size(584, 14);
      this.lbCaption.TabIndex = 0;
      // 
      // btOK
      // 
      this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btOK.Location = new System.Drawing.Point(357, 367);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(75, 25);
      this.btOK.TabIndex = 2;
      // 
      // btCancel
      // 
      this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btCancel.Location = new System.Drawing.Point(437, 367);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 25);
      this.btCancel.TabIndex = 3;
      // 
      // btHelp
      // 
      this.btHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.btHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btHelp.Location = new System.Drawing.Point(517, 367);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new System.Drawing.Size(75, 25);
      this.btHelp.TabIndex = 4;
      this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
      // 
      // CodeEditorForm
      // 
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(600, 400);
      this.Controls.Add(this.lbCaption);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btHelp);
      this.MinimumSize = new System.Drawing.Size(320, 200);
      this.Name = "CodeEditorForm";
      this.ResumeLayout(false);
    }
    #endregion

    #region Properties
    public string Caption
    {
      get { return Text; }
      set 
      { 
        Text = value;
        ResizeEditor();
      }
    }

    public string CodeDescription
    {
      get { return lbCaption.Text; }
      set { lbCaption.Text = value; }
    }

    public ICodeEditor Editor
    {
      get { return (ICodeEditor)edCode; }
    }

    string ICodeEditorForm.HelpKeyword
    {
      get { return HelpKeyword; }
      set { HelpKeyword = value; }
    }
    #endregion

    private void btHelp_Click(object sender, EventArgs e)
    {
      ShowHelp();
    }

    DialogResult ICodeEditorForm.ShowDialog()
    {
      return ShowDialog();
    }
  }
}
