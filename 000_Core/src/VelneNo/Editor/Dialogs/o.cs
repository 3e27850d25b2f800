using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor.Dialogs
{
  /// <summary>
  /// The editor's find and replace dialog (PopupController shows it; its settings and history
  /// are shared by every editor). Text to find (hcf) and to replace with (hcm), each with its
  /// history; the option boxes stand for the search flags PopupController toggles: y h (match
  /// case), aa b (whole word), ae d (regular expression), x e (search up), ag j (wrap), z c,
  /// ay f (in the selection only; enabled when there is a selection). Find, Replace and Replace
  /// All work on the editor it is given (a(ISearchTextSource)), through the editor's own search with these flags.
  /// </summary>
  internal class o : Form
  {
    public ComboBox hcf;
    public ComboBox hcm;
    public CheckBox y;
    public CheckBox aa;
    public CheckBox ae;
    public CheckBox x;
    public CheckBox ag;
    public CheckBox z;
    public CheckBox ay;
    private CheckBox pin;
    private Label replaceLabel;
    private Button findButton;
    private Button replaceButton;
    private Button replaceAllButton;
    private Button closeButton;
    private ISearchTextSource editor;
    private bool replaceMode;

    public o()
    {
      Text = "Find";
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = false;
      KeyPreview = true;
      Label findLabel = new Label();
      findLabel.Text = "Find what:";
      findLabel.Location = new Point(8, 11);
      findLabel.AutoSize = true;
      hcf = new ComboBox();
      hcf.Location = new Point(100, 8);
      hcf.Width = 220;
      replaceLabel = new Label();
      replaceLabel.Text = "Replace with:";
      replaceLabel.Location = new Point(8, 39);
      replaceLabel.AutoSize = true;
      hcm = new ComboBox();
      hcm.Location = new Point(100, 36);
      hcm.Width = 220;
      y = Box("Match case", 8, 68);
      aa = Box("Match whole word", 8, 90);
      ae = Box("Use regular expressions", 8, 112);
      z = Box("Compact", 8, 134);
      x = Box("Search up", 170, 68);
      ag = Box("Wrap around", 170, 90);
      ay = Box("Selection only", 170, 112);
      pin = Box("Keep open", 170, 134);
      findButton = NewButton("Find Next", 0);
      replaceButton = NewButton("Replace", 1);
      replaceAllButton = NewButton("Replace All", 2);
      closeButton = NewButton("Close", 3);
      findButton.Click += delegate { FindNext(); };
      replaceButton.Click += delegate { Replace(); };
      replaceAllButton.Click += delegate { ReplaceAll(); };
      closeButton.Click += delegate { Close(); };
      closeButton.DialogResult = DialogResult.Cancel;
      AcceptButton = findButton;
      CancelButton = closeButton;
      Controls.AddRange(new Control[] { findLabel, hcf, replaceLabel, hcm });
      ClientSize = new Size(440, 162);
    }

    private CheckBox Box(string text, int left, int top)
    {
      CheckBox box = new CheckBox();
      box.Text = text;
      box.AutoSize = true;
      box.Location = new Point(left, top);
      Controls.Add(box);
      return box;
    }

    private Button NewButton(string text, int row)
    {
      Button button = new Button();
      button.Text = text;
      button.Location = new Point(332, 8 + row * 28);
      button.Width = 100;
      Controls.Add(button);
      return button;
    }

    private static readonly LineEndingKind[] flagOrder = new LineEndingKind[]
    {
      LineEndingKind.h, LineEndingKind.b, LineEndingKind.d, LineEndingKind.e, LineEndingKind.j, LineEndingKind.c, LineEndingKind.f
    };

    private CheckBox[] FlagBoxes()
    {
      return new CheckBox[] { y, aa, ae, x, ag, z, ay };
    }

    /// <summary>The search flags as the boxes show them (the other flags kept as they were given).</summary>
    public LineEndingKind j()
    {
      LineEndingKind flags = given;
      CheckBox[] boxes = FlagBoxes();
      for (int i = 0; i < flagOrder.Length; i++)
        flags = boxes[i].Checked ? flags | flagOrder[i] : flags & ~flagOrder[i];
      return flags;
    }

    private LineEndingKind given;

    /// <summary>Shows the search flags in the boxes.</summary>
    public void a(LineEndingKind flags)
    {
      given = flags;
      CheckBox[] boxes = FlagBoxes();
      for (int i = 0; i < flagOrder.Length; i++)
        boxes[i].Checked = (flags & flagOrder[i]) != 0;
    }

    /// <summary>Whether the dialog stays open after a find.</summary>
    public bool l()
    {
      return pin.Checked;
    }

    public void b(bool pinned)
    {
      pin.Checked = pinned;
    }

    /// <summary>The editor searched in.</summary>
    public ISearchTextSource i()
    {
      return editor;
    }

    public void a(ISearchTextSource editor)
    {
      this.editor = editor;
    }

    /// <summary>Selects the text to find, ready for typing.</summary>
    public void h()
    {
      hcf.SelectAll();
      ActiveControl = hcf;
    }

    /// <summary>Shows the replace part (<paramref name="replace"/>) or only the find part.</summary>
    public void a(bool replace)
    {
      replaceMode = replace;
      Text = replace ? "Replace" : "Find";
      replaceLabel.Visible = replace;
      hcm.Visible = replace;
      replaceButton.Visible = replace;
      replaceAllButton.Visible = replace;
    }

    private static void Remember(ComboBox box)
    {
      string text = box.Text;
      if (text.Length == 0)
        return;
      box.Items.Remove(text);
      box.Items.Insert(0, text);
      box.Text = text;
    }

    /// <summary>Hands the text and flags to the editor's shared search settings.</summary>
    private EditorHost2 Prepare()
    {
      EditorHost2 host = editor as EditorHost2;
      if (host == null || hcf.Text.Length == 0)
        return null;
      Remember(hcf);
      b search = host.aqa();
      if (search != null)
      {
        search.State.Flags = j();
        search.State.TextItems.Remove(hcf.Text);
        search.State.TextItems.Insert(0, hcf.Text);
      }
      return host;
    }

    private bool Search(EditorHost2 host)
    {
      bool found = x.Checked ? host.FindPrevious() : host.FindNext();
      if (!found && ag.Checked)
      {
        host.GetDocument().MoveCaretTo(0, x.Checked ? Math.Max(host.GetBuffer().Count - 1, 0) : 0);
        host.GetSelection().ClearSelection();
        found = x.Checked ? host.FindPrevious() : host.FindNext();
      }
      return found;
    }

    public bool FindNext()
    {
      EditorHost2 host = Prepare();
      if (host == null)
        return false;
      bool found = Search(host);
      if (!found)
        host.ShowSearchNotFound("The text was not found: " + hcf.Text);
      else if (!replaceMode && !l())
        Close();
      return found;
    }

    private bool SelectionMatches(EditorHost2 host)
    {
      string selected;
      if (!editor.arc(out selected))
        return false;
      return string.Compare(selected, hcf.Text, !y.Checked) == 0 || ae.Checked;
    }

    public void Replace()
    {
      EditorHost2 host = Prepare();
      if (host == null)
        return;
      Remember(hcm);
      if (SelectionMatches(host))
        host.GetSelection().ReplaceSelectionWith(hcm.Text);
      Search(host);
    }

    public int ReplaceAll()
    {
      EditorHost2 host = Prepare();
      if (host == null)
        return 0;
      Remember(hcm);
      host.GetDocument().MoveCaretTo(0, 0);
      host.GetSelection().ClearSelection();
      int count = 0;
      int limit = 100000;
      while (host.FindNext() && count < limit)
      {
        host.GetSelection().ReplaceSelectionWith(hcm.Text);
        count++;
      }
      return count;
    }
  }
}
