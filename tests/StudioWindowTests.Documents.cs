using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
  public partial class StudioWindowTests
  {
    // A file from the command line opens in a tab; what is typed into it is written by File > Save (a
    // typed alias dot asks the member list, which has no items here: the editor keeps the keys);
    // a later change, closed with File > Close, brings the prompt for unsaved changes, whose No
    // closes the document and leaves the file as it was saved.
    [Fact]
    public void ATypedDocumentIsSavedAndItsCloseAsksAboutUnsavedChanges()
    {
      string file = Path.Combine(home, "a.sql");
      File.WriteAllText(file, "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(500, 400); // into the editor, below the text
        Xdotool("key Return type \"SELECT t.name FROM dbo.T t\""); // the SQL editor loads no empty last line: a new line first
        Click(215, 101); // File
        Click(230, 198); // Save
        Assert.Equal(new[] { "select 1;", "SELECT t.name FROM dbo.T t" }, File.ReadAllLines(file));

        Xdotool("type world");
        Click(215, 101); // File
        Click(230, 169); // Close: the prompt (Yes, No, Cancel)
        Click(697, 563); // No
        Exit(studio);
      }
      Assert.Equal(new[] { "select 1;", "SELECT t.name FROM dbo.T t" }, File.ReadAllLines(file));
    }

    // Two files in tabs: the second (the last tab), typed into and closed with File > Close and No while its
    // editor has the focus, leaves the first shown; the studio keeps running and the first file takes what is typed.
    [Fact]
    public void TheLastTabClosedWhileItsEditorHasTheFocusLeavesTheFirstDocumentShown()
    {
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      File.WriteAllText(Path.Combine(home, "b.sql"), "select 2;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Open(Path.Combine(home, "b.sql"));
        Click(500, 400);
        Xdotool("type world");
        Click(215, 101); // File
        Click(230, 169); // Close: the prompt (Yes, No, Cancel)
        Click(697, 563); // No
        Click(500, 400); // into a.sql's editor
        Assert.False(studio.HasExited, "the studio ended after the close");
        Xdotool("key Return type hello");
        Click(215, 101); // File
        Click(230, 198); // Save
        Exit(studio);
      }
      Assert.Equal(new[] { "select 1;", "hello" }, File.ReadAllLines(Path.Combine(home, "a.sql")));
    }
  

    // A .sql from the command line opens as the SQL document (037's factory, by its editor entry): under
    // its editor stands the document's view bar (Text, the split layout), which the text document lacks.
    [Fact]
    public void ASqlFileFromTheStartOpensAsTheSqlDocument()
    {
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      using (Bitmap bar = new Bitmap(800, 14))
      {
        using (Graphics graphics = Graphics.FromImage(bar))
          graphics.CopyFromScreen(160, 737, 0, 0, bar.Size);
        int dark = 0;
        for (int y = 0; y < bar.Height; y++)
          for (int x = 0; x < bar.Width; x++)
            dark += bar.GetPixel(x, y).GetBrightness() < 0.4f ? 1 : 0;
        Assert.True(dark > 50, "no view bar under the editor: " + dark);
        Exit(studio);
      }
    }

    // The SQL document from the start offers its Design view (the query builder, with the product's QueryBuilder
    // feature) in the View menu; chosen, the view bar shows its button where the greyed Show Additional Views stood,
    // and the text stays shown in the split's other pane.
    [Fact]
    public void TheSqlDocumentFromTheStartSwitchesToItsDesignView()
    {
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Assert.True(DarkPixels(448, 737, 200, 14) < 20, "a view button before the switch");
        Click(575, 101); // View
        ClickMenuItem("DocumentViewQueryBuilder", 524); // the Design view
        Thread.Sleep(3000);
        Assert.True(DarkPixels(448, 737, 200, 14) > 50, "no Design view button after the switch");
        Assert.True(DarkPixels(680, 198, 100, 14) > 20, "no text in the split's text pane"); // select 1;
        studio.Kill();
        studio.WaitForExit();
      }
    }

    // The SQL Server document from the start (no connection) opens its Profiler view from the View menu: the
    // profiler's panels take their skin colours, so no error is reported, and the view bar shows its button.
    [Fact]
    public void TheSqlServerDocumentOpensItsProfilerView()
    {
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(575, 101); // View
        ClickMenuItem("Profiler", 524);
        Thread.Sleep(3000);
        Assert.False(File.Exists(Path.Combine(home, ".config", "Devart Error Report.txt")), "an error was reported");
        Assert.True(DarkPixels(448, 737, 200, 14) > 50, "no Profiler view button");
        studio.Kill();
        studio.WaitForExit();
      }
    }

    static int DarkPixels(int left, int top, int width, int height)
    {
      using (Bitmap bar = new Bitmap(width, height))
      {
        using (Graphics graphics = Graphics.FromImage(bar))
          graphics.CopyFromScreen(left, top, 0, 0, bar.Size);
        int dark = 0;
        for (int y = 0; y < bar.Height; y++)
          for (int x = 0; x < bar.Width; x++)
            dark += bar.GetPixel(x, y).GetBrightness() < 0.4f ? 1 : 0;
        return dark;
      }
    }

    // The document tabs' strip as it is drawn (Mono reads the screen of the tests' X display).
    static string Tabs()
    {
      using (Bitmap bitmap = new Bitmap(300, 20))
      {
        using (Graphics graphics = Graphics.FromImage(bitmap))
          graphics.CopyFromScreen(128, 166, 0, 0, bitmap.Size); // under the SQL document's Text toolbar
        StringBuilder pixels = new StringBuilder();
        for (int y = 0; y < bitmap.Height; y++)
          for (int x = 0; x < bitmap.Width; x++)
            pixels.Append(bitmap.GetPixel(x, y).ToArgb()).Append(' ');
        return pixels.ToString();
      }
    }

    // An edit marks the document's tab as modified; File > Save takes the mark off again.
    [Fact]
    public void TheTabShowsTheModifiedMarkUntilTheDocumentIsSaved()
    {
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(500, 400); // into the editor
        string saved = Tabs();
        Xdotool("type x");
        string tabs = Tabs();
        for (int i = 0; i < 20 && tabs == saved; i++) // the caption is redrawn a little later
        {
          Thread.Sleep(500);
          tabs = Tabs();
        }
        Assert.NotEqual(saved, tabs);
        Click(215, 101); // File
        Click(230, 198); // Save
        for (int i = 0; i < 20 && tabs != saved; i++)
        {
          Thread.Sleep(500);
          tabs = Tabs();
        }
        Assert.Equal(saved, tabs);
        Exit(studio);
      }
    }

    // A text file typed into and left unsaved when the studio is killed after the autosave of its
    // open documents (a minute) comes back on the next start still modified: File > Exit asks
    // about its changes, and Yes writes what was typed before the kill.
    [Fact]
    public void AnEditedFileRestoredAfterTheStudioWasKilledStillAsksAboutItsChanges()
    {
      string file = Path.Combine(home, "a.txt"); // txt is a restorable type by default
      File.WriteAllText(file, "text\n");
      using (Process studio = Start("a.txt /nosplash"))
      {
        Click(500, 400); // into the editor, below the text
        Xdotool("key Return type hello");
        for (int i = 0; i < 150 && Directory.GetFiles(home, "doccache*.xml", SearchOption.AllDirectories).Length == 0; i++)
          Thread.Sleep(1000);
        Thread.Sleep(3000); // the document's own cache file is written beside the list
        studio.Kill();
        studio.WaitForExit();
      }
      using (Process studio = Start("/nosplash"))
      {
        Click(215, 101); // File
        Click(215, 372); // Exit: the prompt (Yes, No)
        Assert.False(studio.WaitForExit(5000), "the restored document was not asked about");
        Click(697, 563); // Yes
        Assert.True(studio.WaitForExit(60000), "the studio did not end after Yes");
      }
      Assert.Equal(new[] { "text", "", "hello" }, File.ReadAllLines(file));
    }

    // File > Open of a second file: a second tab; the first tab, clicked, takes what is typed, and
    // File > Save writes it to the first file.
    [Fact]
    public void TwoFilesOpenInTabsAndAClickedTabIsTheActiveDocument()
    {
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      File.WriteAllText(Path.Combine(home, "b.sql"), "select 2;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Open(Path.Combine(home, "b.sql"));
        Click(153, 177); // the tab of a.sql
        Click(500, 400);
        Xdotool("key Return type hello");
        Click(215, 101); // File
        Click(230, 198); // Save
        Exit(studio);
      }
      Assert.Equal(new[] { "select 1;", "hello" }, File.ReadAllLines(Path.Combine(home, "a.sql")));
      Assert.Equal(new[] { "select 2;" }, File.ReadAllLines(Path.Combine(home, "b.sql")));
    }

    // A saved MySQL .sql whose design lists the document's views (the Pivot Grid's among them) reopens from the
    // start as the SQL document, with its view bar under the editor.
    [Fact]
    public void ASavedSqlFileWhoseDesignListsItsViewsReopensAsTheSqlDocument()
    {
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      File.WriteAllText(Path.Combine(home, "a.sql.design"), "<Document><Properties><Type>SQL Document Design</Type>" +
        "<DatabaseProvider>c5a0b136-cded-4a8b-a374-957139fdace2</DatabaseProvider></Properties><Views><View Name=\"Design\" Visible=\"false\"/>" +
        "<View Name=\"Code\" Visible=\"true\"/><View Name=\"Profiler\" Visible=\"false\"/><View Name=\"PivotGrid\" Visible=\"false\"/></Views></Document>");
      using (Process studio = Start("a.sql /nosplash"))
      using (Bitmap bar = new Bitmap(800, 14))
      {
        using (Graphics graphics = Graphics.FromImage(bar))
          graphics.CopyFromScreen(160, 737, 0, 0, bar.Size);
        int dark = 0;
        for (int y = 0; y < bar.Height; y++)
          for (int x = 0; x < bar.Width; x++)
            dark += bar.GetPixel(x, y).GetBrightness() < 0.4f ? 1 : 0;
        Assert.True(dark > 50, "no view bar under the editor: " + dark);
        Exit(studio);
      }
    }

    // The Window menu lists the open documents as its own entries; the first, chosen, becomes the
    // active document: what is typed is saved by File > Save to the first file.
    [Fact]
    public void ADocumentChosenFromTheWindowMenuIsTheActiveDocument()
    {
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      File.WriteAllText(Path.Combine(home, "b.sql"), "select 2;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Open(Path.Combine(home, "b.sql"));
        Click(1000, 101); // Window (right of the SQL menu)
        Click(960, 125); // 1 a.sql (left of the menu's tool tip)
        Click(500, 400);
        Xdotool("key Return type hello");
        Click(215, 101); // File
        Click(230, 198); // Save
        Exit(studio);
      }
      Assert.Equal(new[] { "select 1;", "hello" }, File.ReadAllLines(Path.Combine(home, "a.sql")));
      Assert.Equal(new[] { "select 2;" }, File.ReadAllLines(Path.Combine(home, "b.sql")));
    }

    // A file opened with File > Open is listed under File > Recent Files after a restart and
    // opens from there.
    [Fact]
    public void AFileOpenedBeforeARestartReopensFromTheRecentFiles()
    {
      string file = Path.Combine(home, "b.sql");
      File.WriteAllText(file, "select 2;\n");
      using (Process studio = Start("/nosplash"))
      {
        Open(file);
        Exit(studio);
      }
      using (Process studio = Start("/nosplash"))
      {
        Click(215, 101); // File
        Click(280, 344); // Recent Files
        Click(580, 345); // 1 .../b.sql
        Click(500, 400);
        Xdotool("key Return type hello");
        Click(215, 101); // File
        Click(230, 198); // Save
        Exit(studio);
      }
      Assert.Equal(new[] { "select 2;", "hello" }, File.ReadAllLines(file));
    }

    // File > Open: the file's name typed into the dialog, the encoding dialog's OK.
    static void Open(string file)
    {
      Click(215, 101); // File
      Click(230, 147); // Open
      Click(670, 581); // File name
      Xdotool("type " + file);
      Xdotool("key Return");
      Thread.Sleep(2000);
      Click(693, 495); // OK
    }

    // View > Output shown, floated and docked again by double clicks on its caption, is shown
    // docked again after a restart.
    [Fact]
    public void TheOutputWindowFloatsDocksAndIsShownAgainAfterARestart()
    {
      using (Process studio = Start())
      {
        Click(575, 101); // View
        Click(560, 125); // Output: docked at the left
        Xdotool("mousemove 200 150 click --repeat 2 --delay 80 1"); // floated
        Thread.Sleep(2000);
        Xdotool("mousemove 300 180 click --repeat 2 --delay 80 1"); // its caption on the float form: docked
        Thread.Sleep(2000);
        Exit(studio);
      }
      string output = Panel(File.ReadAllText(Settings("Layout.xml")), "Output");
      Assert.Contains("<property name=\"Dock\">Left</property>", output);
      Assert.DoesNotContain("<property name=\"FloatLocation\">0, 0</property>", output);
      using (Process studio = Start())
        Exit(studio);
      Assert.Contains("<property name=\"Visibility\">Visible</property>", Panel(File.ReadAllText(Settings("Layout.xml")), "Output"));
    }
  }
}
