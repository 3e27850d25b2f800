/*
 * Dialog for choosing the text encoding of a file whose path is shown at the top. A null
 * EncodingInfo stands for the automatic-detection entry, and a null SelectedEncoding means the
 * same choice. The caller sets SelectedEncoding and FilePathText before showing the dialog.
 * OnShown fills the combo and preselects the current encoding, and OnClosed writes the choice back
 * only when OK was pressed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;

internal sealed class EncodingPickerDialog : SizeableDialog
{
  /// <summary>
  /// Combo entry: ToString supplies the shown text, and a null info marks the auto-detect entry.
  /// </summary>
  private sealed class EncodingItem
  {
    public EncodingInfo info;

    public EncodingItem(EncodingInfo encodingInfo)
    {
      this.info = encodingInfo;
    }
    public override string ToString()
    {
      if (info == null)
        return VsShellSR.EncodingAutoDetect;
      return info.DisplayName;
    }
  }

  /// <summary>
  /// One shared instance, so IndexOf finds it by reference because Equals is not overridden.
  /// </summary>
  private static EncodingItem encodingAutoDetect = new EncodingItem(null);

  private Encoding encoding;
  private IContainer components;
  private TextLabel txtFilePath;
  private LabelControl lbEncoding;
  private DevExpress.XtraEditors.ComboBox cbEncodings;
  private SimpleButton btOK;
  private SimpleButton btCancel;

  public Encoding SelectedEncoding
  {
    get { return encoding; }
    set { encoding = value; }
  }
  public String FilePathText
  {
    get { return txtFilePath.Text; }
    set { txtFilePath.Text = value; }
  }

  protected override void OnShown(EventArgs e)
  {
    base.OnShown(e);

    InitEncodings(this.cbEncodings.Properties.Items);

    if(encoding == null)
      this.cbEncodings.SelectedIndex = this.cbEncodings.Properties.Items.IndexOf(encodingAutoDetect);
    else
    {
      // Matches on display name; if no entry matches, the index stays -1 and nothing is selected.
      int selectedItemIndex = -1;
      for(int i = 0; i < this.cbEncodings.Properties.Items.Count; i++)
      {
        EncodingItem item = (EncodingItem)this.cbEncodings.Properties.Items[i];
        if (item.info != null && item.info.DisplayName == encoding.EncodingName)
        {
          selectedItemIndex = i;
          break;
        }
      }
      this.cbEncodings.SelectedIndex = selectedItemIndex;
    }
  }

  protected override void OnClosed(EventArgs e)
  {
    base.OnClosed(e);

    // On Cancel or with no selection, SelectedEncoding keeps the value it had before the dialog
    // was shown.
    if(this.DialogResult == DialogResult.OK && this.cbEncodings.SelectedItem != null)
    {
      var selectedEncodingInfo = ((EncodingItem)this.cbEncodings.SelectedItem).info;
      if(selectedEncodingInfo == null)
        SelectedEncoding = null;
      else
        SelectedEncoding = Encoding.GetEncoding(selectedEncodingInfo.Name);
    }
  }

  private void InitEncodings(IList items)
  {
    // Added first, so auto-detect is always item 0.
    items.Add(encodingAutoDetect);

    foreach(var encodingInfo in FileUtils.GetSystemEncodings(true))
    {
      items.Add(new EncodingItem(encodingInfo));
    }
  }

#region Component Designer generated code
  private void InitializeComponent()
  {
    txtFilePath = new TextLabel();
    lbEncoding = new LabelControl();
    cbEncodings = new DevExpress.XtraEditors.ComboBox();
    btOK = new SimpleButton();
    btCancel = new SimpleButton();
    SuspendLayout();
    txtFilePath.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
    txtFilePath.BorderStyle = BorderStyle.None;
    txtFilePath.Cursor = Cursors.Arrow;
    txtFilePath.Location = new Point(13, 13);
    txtFilePath.Multiline = true;
    txtFilePath.Name = "lbFilePath";
    txtFilePath.ReadOnly = true;
    txtFilePath.Size = new Size(381, 55);
    txtFilePath.TabIndex = 0;
    txtFilePath.TabStop = false;
    lbEncoding.AutoSize = true;
    lbEncoding.Location = new Point(13, 70);
    lbEncoding.Name = "lbEncoding";
    lbEncoding.Size = new Size(55, 13);
    lbEncoding.TabIndex = 1;
    lbEncoding.Text = "&Encoding:";
    cbEncodings.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
    cbEncodings.Location = new Point(16, 89);
    cbEncodings.Name = "cbEncodings";
    cbEncodings.Size = new Size(378, 21);
    cbEncodings.TabIndex = 2;
    btOK.Anchor = AnchorStyles.Bottom;
    btOK.DialogResult = DialogResult.OK;
    btOK.Location = new Point(208, 118);
    btOK.Name = "btOK";
    btOK.Size = new Size(90, 23);
    btOK.TabIndex = 3;
    btOK.Text = "&OK";
    btCancel.Anchor = AnchorStyles.Bottom;
    btCancel.DialogResult = DialogResult.Cancel;
    btCancel.Location = new Point(304, 118);
    btCancel.Name = "btCancel";
    btCancel.Size = new Size(90, 23);
    btCancel.TabIndex = 4;
    btCancel.Text = "&Cancel";
    this.AcceptButton = btOK;
    this.AutoScaleDimensions = new SizeF(6F, 13F);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.CancelButton = btCancel;
    this.ClientSize = new Size(406, 152);
    this.Controls.Add(btCancel);
    this.Controls.Add(btOK);
    this.Controls.Add(cbEncodings);
    this.Controls.Add(lbEncoding);
    this.Controls.Add(txtFilePath);
    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = "ChooseFileEncodingDialog";
    this.Text = "Encoding";
    ResumeLayout(false);
    PerformLayout();
  }
#endregion

  /// <summary>
  /// Replaces the literal designer texts with resource strings, so it must run after
  /// InitializeComponent has created the controls.
  /// </summary>
  private void UpdateResources()
  {
    lbEncoding.Text = VsControlsRes.ChooseFileEncodingDialog_lbEncoding_Text;
    btOK.Text = VsControlsRes.ChooseFileEncodingDialog_btOK_Text;
    btCancel.Text = VsControlsRes.ChooseFileEncodingDialog_btCancel_Text;
    this.Text = VsControlsRes.ChooseFileEncodingDialog_this_Text;
  }

  protected override void Dispose(bool disposing)
  {
    if(disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  public EncodingPickerDialog()
  {
    InitializeComponent();
    UpdateResources();

    // Fonts are changed while layout is suspended so layout is recalculated once when it resumes.
    this.SuspendLayout();

    txtFilePath.Font = WinUtils.FontTahoma;
    this.lbEncoding.Font = WinUtils.FontTahoma;
    cbEncodings.Font = WinUtils.FontTahoma;
    this.btOK.Font = WinUtils.FontTahoma;
    this.btCancel.Font = WinUtils.FontTahoma;

    this.ResumeLayout(true);
  }
}
