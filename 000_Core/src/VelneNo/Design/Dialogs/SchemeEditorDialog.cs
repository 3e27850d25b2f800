using System.Drawing;
using System.Windows.Forms;
using VelneNo.Syntax;

namespace VelneNo.Design.Dialogs
{
  /// <summary>
  /// The modal editor of a syntax scheme (Language) that SchemeTypeEditor shows: the scheme's name,
  /// file extension, comment and string delimiters and keyword prefix in text boxes. SchemeValue
  /// loads them from the scheme without changing it; Scheme (read after OK) writes them back.
  /// </summary>
  internal class SchemeEditorDialog : Form
  {
    private Language scheme;
    private readonly TextBox[] boxes;
    private static readonly string[] captions = { "Name", "File extension", "Line comment", "Block comment start", "Block comment end", "String delimiter", "Keyword prefix" };

    public SchemeEditorDialog(SchemeTypeEditor owner)
    {
      // The opening type editor (owner) keeps the editor service; the dialog needs nothing of it.
      Text = "Scheme";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      ClientSize = new Size(360, captions.Length * 28 + 52);
      boxes = new TextBox[captions.Length];
      for (int i = 0; i < captions.Length; i++)
      {
        Label label = new Label();
        label.Text = captions[i];
        label.SetBounds(12, 15 + i * 28, 130, 20);
        boxes[i] = new TextBox();
        boxes[i].SetBounds(148, 12 + i * 28, 200, 20);
        Controls.Add(label);
        Controls.Add(boxes[i]);
      }
      Button ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      ok.SetBounds(192, ClientSize.Height - 36, 75, 24);
      Button cancel = new Button();
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      cancel.SetBounds(273, ClientSize.Height - 36, 75, 24);
      Controls.Add(ok);
      Controls.Add(cancel);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    public Language SchemeValue
    {
      set
      {
        scheme = value;
        string[] values = { value.Name(), value.FileExtension(), value.LineComment(), value.BlockCommentStart(), value.BlockCommentEnd(), value.StringDelimiter(), value.KeywordPrefix() };
        for (int i = 0; i < boxes.Length; i++)
          boxes[i].Text = values[i] ?? string.Empty;
      }
    }

    public Language Scheme
    {
      get
      {
        if (scheme == null)
          return null;
        scheme.SetName(boxes[0].Text);
        scheme.SetFileExtension(boxes[1].Text);
        scheme.SetLineComment(boxes[2].Text);
        scheme.SetBlockCommentStart(boxes[3].Text);
        scheme.SetBlockCommentEnd(boxes[4].Text);
        scheme.SetStringDelimiter(boxes[5].Text);
        scheme.SetKeywordPrefix(boxes[6].Text);
        return scheme;
      }
    }
  }
}
