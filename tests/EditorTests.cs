using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The code editor control (VelneNo.Editor.SyntaxEdit, what 077's CustomSyntaxEdit derives from) driven through its
  // own key and paint handlers.
  public partial class EditorTests
  {
    static object Call(Control control, string method, params object[] args)
    {
      return control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
        Array.ConvertAll(args, a => a.GetType()), null).Invoke(control, args);
    }

    [Fact]
    public void TypedKeysChangeTheTextUndoRestoresItAndThePaintShowsIt()
    {
      var edit = (Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      using (var form = new Form { Size = new Size(400, 200) })
      {
        edit.Dock = DockStyle.Fill;
        form.Controls.Add(edit);
        form.Show();
        edit.Text = "select 1";
        var changes = new System.Collections.Generic.List<EventArgs>();
        edit.TextChanged += (sender, e) => changes.Add(e);
        Call(edit, "OnKeyDown", new KeyEventArgs(Keys.End));
        Call(edit, "OnKeyPress", new KeyPressEventArgs('z'));
        Assert.Equal("select 1z", edit.Text);
        // The code editor (077) reads a typed character's reason and deltas from the change it is told of.
        EventArgs insert = changes.Find(e => e.GetType().Name == "PositionChangedEventArgs");
        Assert.Equal("Insert 1", insert.GetType().GetProperty("Reason").GetValue(insert) + " " + insert.GetType().GetProperty("DeltaX").GetValue(insert));

        Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Shift | Keys.Left));
        Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Shift | Keys.Left));
        object selection = edit.GetType().GetProperty("Selection").GetValue(edit);
        Assert.Equal("1z", selection.GetType().GetProperty("SelectedText").GetValue(selection));

        Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Z));
        Assert.Equal("select 1", edit.Text);

        using (var bitmap = new Bitmap(edit.Width, edit.Height))
        {
          using (Graphics graphics = Graphics.FromImage(bitmap))
            Call(edit, "OnPaint", new PaintEventArgs(graphics, edit.ClientRectangle));
          int dark = 0;
          for (int x = 0; x < bitmap.Width; x++)
            for (int y = 0; y < 20; y++)
              if (bitmap.GetPixel(x, y).GetBrightness() < 0.3f)
                dark++;
          Assert.True(dark > 20, "the first line's text is painted");
        }
      }
    }

    [Fact]
    public void ThePrintDocumentTakesTheEditorsLines()
    {
      // File > Print and Page Setup set the editor's print document up first: its print control takes the editor's lines.
      var edit = (Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      edit.Text = "select 1;\nselect 2;";
      object printing = edit.GetType().GetProperty("Printing").GetValue(edit);
      object document = printing.GetType().GetProperty("PrintDocument").GetValue(printing);
      document.GetType().GetMethod("Initialize").Invoke(document, new object[] { edit, false });
      Assert.Equal(edit.Text, ((Control)document.GetType().GetProperty("PrintEdit").GetValue(document)).Text);
    }

    [Fact]
    public void APrintCountsAPageForTheLastLine()
    {
      // One line more than a page holds takes a second page, so the last line is printed.
      var edit = (Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      object printing = edit.GetType().GetProperty("Printing").GetValue(edit);
      object document = printing.GetType().GetProperty("PrintDocument").GetValue(printing);
      MethodInfo count = Array.Find(document.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic),
        m => m.Name == "CalculatePageCount" && m.GetParameters().Length == 3);
      var page = new Rectangle(0, 0, 600, 200);
      document.GetType().GetMethod("Initialize").Invoke(document, new object[] { edit, false });
      object[] args = { document.GetType().GetProperty("PrintEdit").GetValue(document), page, 0 };
      count.Invoke(document, args);
      int linesPerPage = (int)args[2];
      edit.Text = string.Join("\n", Array.ConvertAll(new int[linesPerPage + 1], i => "select 1;"));
      document.GetType().GetMethod("Initialize").Invoke(document, new object[] { edit, false });
      args = new object[] { document.GetType().GetProperty("PrintEdit").GetValue(document), page, 0 };
      Assert.Equal(2, count.Invoke(document, args));
    }

    [Fact]
    public void TheDisplayLinesEnumerateFromTheFirstLineEachTime()
    {
      var edit = (Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      edit.Text = "select 1;\nselect 2;";
      var lines = (System.Collections.IEnumerable)edit.GetType().GetProperty("DisplayLines").GetValue(edit);
      for (int pass = 0; pass < 2; pass++)
        Assert.Equal(new[] { "select 1;", "select 2;" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<string>(lines)));
    }

    [Fact]
    public void ASelectionThatEndsOnALockedLineCannotBeCutOrPastedOver()
    {
      var edit = (Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      using (var form = new Form { Size = new Size(400, 200) })
      {
        edit.Dock = DockStyle.Fill;
        form.Controls.Add(edit);
        form.Show();
        edit.Text = "select 1;\nselect 2;\nselect 3;";
        object document = Call(edit, "GetDocument");
        document.GetType().GetMethod("SetLineLocked").Invoke(document, new object[] { 1, true });
        Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Home));
        Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Shift | Keys.Down));
        Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Shift | Keys.Right));
        object selection = Call(edit, "GetSelection");
        Assert.False((bool)selection.GetType().GetMethod("CanPasteSelection").Invoke(selection, null));
      }
    }

    [Fact]
    public void ABackwardWholeWordRegexSearchFindsTheWordBeforeTheCaret()
    {
      var edit = (Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      edit.Text = "ab xxab";
      PropertyInfo position = edit.GetType().GetProperty("Position");
      position.SetValue(edit, new Point(5, 0));
      Type options = edit.GetType().Assembly.GetType("VelneNo.Editor.SearchOptions", true);
      MethodInfo find = edit.GetType().GetMethod("Find", new[] { typeof(string), options, typeof(System.Text.RegularExpressions.Regex) });
      // Whole word (2), backward (8): the "ab" inside "xxab" at the caret is no whole word, the one before it is.
      var search = System.Threading.Tasks.Task.Run(() => find.Invoke(edit, new object[] { "ab", Enum.ToObject(options, 2 | 8), new System.Text.RegularExpressions.Regex("ab") }));
      Assert.True(search.Wait(10000), "the search ends");
      Assert.True((bool)search.Result);
      Assert.Equal(new Point(0, 0), position.GetValue(edit));
    }

    [Fact]
    public void APlainMailAddressIsALink()
    {
      var edit = (Control)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("VelneNo.Editor.SyntaxEdit", true), true);
      object document = Call(edit, "GetDocument");
      Assert.True((bool)document.GetType().GetMethod("IsKnownWord").Invoke(document, new object[] { "user@example.com" }));
    }
  }
}
