using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The print options dialog used when the print manager has no other: one check box an
  /// option, those outside the allowed options disabled, the document's name in the caption.
  /// OK takes the checked boxes as the options.
  /// </summary>
  internal class DefaultPageDialog : PrintDialogBase
  {
    private static readonly PrintOptions[] choices = new PrintOptions[]
    {
      PrintOptions.Selection, PrintOptions.UseColors, PrintOptions.UseSyntax, PrintOptions.LineNumbers,
      PrintOptions.WordWrap, PrintOptions.Header, PrintOptions.Footer, PrintOptions.PageNumbers,
      PrintOptions.DisplayProgress
    };

    private readonly CheckBox[] boxes = new CheckBox[choices.Length];

    public DefaultPageDialog()
    {
      Text = "Print Options";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      int y = 12;
      for (int i = 0; i < choices.Length; i++)
      {
        CheckBox box = new CheckBox();
        box.Text = choices[i].ToString();
        box.AutoSize = true;
        box.Location = new Point(12, y);
        Controls.Add(box);
        boxes[i] = box;
        y += 24;
      }
      Button ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      ok.Location = new Point(12, y + 8);
      Button cancel = new Button();
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      cancel.Location = new Point(ok.Right + 8, y + 8);
      Controls.Add(ok);
      Controls.Add(cancel);
      AcceptButton = ok;
      CancelButton = cancel;
      ClientSize = new Size(Math.Max(cancel.Right + 12, 200), cancel.Bottom + 12);
    }

    public override void SetOptions(PrintOptions value)
    {
      base.SetOptions(value);
      for (int i = 0; i < choices.Length; i++)
        boxes[i].Checked = (value & choices[i]) != 0;
    }

    public override void SetAllowedOptions(PrintOptions value)
    {
      base.SetAllowedOptions(value);
      for (int i = 0; i < choices.Length; i++)
        boxes[i].Enabled = (value & choices[i]) != 0;
    }

    public override void SetDocumentName(string value)
    {
      base.SetDocumentName(value);
      Text = GetDocumentName().Length > 0 ? "Print Options - " + Path.GetFileName(GetDocumentName()) : "Print Options";
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      if (DialogResult == DialogResult.OK)
      {
        PrintOptions options = GetOptions();
        for (int i = 0; i < choices.Length; i++)
          options = boxes[i].Checked ? options | choices[i] : options & ~choices[i];
        base.SetOptions(options);
      }
      base.OnFormClosing(e);
    }
  }
}
