/*
 * A resizable dialog shows a SQL text editor from ServiceManager.TextEditors under a wrapping
 * description label, with OK, Cancel and Help buttons at the bottom right. The editor is added in
 * code after InitializeComponent, so its vertical bounds are not set by the designer.
 * UpdateEditorBounds sets them from the measured label height and the button height when the
 * handle is created and whenever Caption changes.
 */
namespace Devart.Shell.Vs {
using Devart.Shell;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;

internal class CodeEditorForm : SizeableDialog, ICodeEditorForm {
  private Label lbCaption;
  private Button btOK;
  private Control editor;
  private Button btCancel;
  private Button btHelp;

  public CodeEditorForm() {
    InitializeComponent();
    btOK.Text = GlossaryRes.OkButton;
    btCancel.Text = GlossaryRes.CancelButton;
    btHelp.Text = GlossaryRes.HelpButton;
    // The created editor must be both a Control and an ICodeEditor, because Editor casts it back.
    // Its span from 8 to 592 matches the label inside the 600-wide client area.
    editor = (Control)ServiceManager.TextEditors.CreateEditor(TextEditorType.Sql);
    editor.Anchor = System.Windows.Forms.AnchorStyles.Top |
      System.Windows.Forms.AnchorStyles.Bottom |
      System.Windows.Forms.AnchorStyles.Left |
      System.Windows.Forms.AnchorStyles.Right;
    editor.Left = 8;
    editor.Width = 584;
    this.Controls.Add(editor);
  }

  protected override void OnHandleCreated(EventArgs e) {
    base.OnHandleCreated(e);
    UpdateEditorBounds();
  }

  private void UpdateEditorBounds() {
    if (IsHandleCreated) {
      using (Graphics g = Graphics.FromHwnd(this.Handle)) {
        lbCaption.Height = (int)g.MeasureString(lbCaption.Text, lbCaption.Font, lbCaption.Width).Height;
      }
    }
    // With the label 14 high at top 8 and a 400-high client area, the editor gets Top 30 and
    // Height 400 - 30 - 25 - 16 = 329. Before the handle exists, the label keeps its current
    // height.
    editor.Top = lbCaption.Top + lbCaption.Height + 8;
    editor.Height = ClientSize.Height - editor.Top - btOK.Height - 16;
  }

  private void InitializeComponent() {
    lbCaption = new System.Windows.Forms.Label();
    btCancel = new System.Windows.Forms.Button();
    btOK = new System.Windows.Forms.Button();
    btHelp = new System.Windows.Forms.Button();
    SuspendLayout();

    lbCaption.Anchor = System.Windows.Forms.AnchorStyles.Top
      | System.Windows.Forms.AnchorStyles.Left;
    lbCaption.AutoSize = false;
    lbCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
    lbCaption.Location = new System.Drawing.Point(8, 8);
    lbCaption.Name = "lbCaption";
    lbCaption.Size = new System.Drawing.Size(584, 14);
    lbCaption.TabIndex = 0;

    btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom
      | System.Windows.Forms.AnchorStyles.Right;
    btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
    btOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
    btOK.Location = new System.Drawing.Point(357, 367);
    btOK.Name = "btOK";
    btOK.Size = new System.Drawing.Size(75, 25);
    btOK.TabIndex = 2;

    btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom
      | System.Windows.Forms.AnchorStyles.Right;
    btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
    btCancel.Location = new System.Drawing.Point(437, 367);
    btCancel.Name = "btCancel";
    btCancel.Size = new System.Drawing.Size(75, 25);
    btCancel.TabIndex = 3;

    btHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom
      | System.Windows.Forms.AnchorStyles.Right;
    btHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
    btHelp.Location = new System.Drawing.Point(517, 367);
    btHelp.Name = "btHelp";
    btHelp.Size = new System.Drawing.Size(75, 25);
    btHelp.TabIndex = 4;
    btHelp.Click += new System.EventHandler(this.btHelp_Click);

    this.AcceptButton = btOK;
    this.CancelButton = btCancel;
    this.ClientSize = new System.Drawing.Size(600, 400);
    this.Controls.Add(lbCaption);
    this.Controls.Add(btOK);
    this.Controls.Add(btCancel);
    this.Controls.Add(btHelp);
    this.MinimumSize = new System.Drawing.Size(256 + 64, 200);
    this.Name = "CodeEditorForm";
    ResumeLayout(false);
  }

  public string Caption {
    get {
      return this.Text;
    }
    set {
      this.Text = value;
      UpdateEditorBounds();
    }
  }

  public string CodeDescription {
    get {
      return lbCaption.Text;
    }
    set {
      lbCaption.Text = value;
    }
  }

  public ICodeEditor Editor {
    get {
      return (ICodeEditor)editor;
    }
  }

  string ICodeEditorForm.HelpKeyword {
    get {
      return this.HelpKeyword;
    }
    set {
      this.HelpKeyword = value;
    }
  }

  private void btHelp_Click(object sender, EventArgs e) {
    this.ShowHelp();
  }

  DialogResult ICodeEditorForm.ShowDialog() {
    return this.ShowDialog();
  }
}
}
