using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
  public partial class StudioWindowTests
  {
    // The connection list's module adds the Connection toolbar, shown by default: it stands in the row
    // under the main menu with its captions drawn, and File > Exit still ends the studio.
    [Fact]
    public void TheConnectionToolbarStandsUnderTheMainMenu()
    {
      using (Process studio = Start())
      {
        int dark = 0;
        using (Bitmap bitmap = new Bitmap(600, 20))
        {
          using (Graphics graphics = Graphics.FromImage(bitmap))
            graphics.CopyFromScreen(128, 117, 0, 0, bitmap.Size);
          for (int y = 0; y < bitmap.Height; y++)
            for (int x = 0; x < bitmap.Width; x++)
              if (bitmap.GetPixel(x, y).GetBrightness() < 0.3f)
                dark++;
        }
        Assert.True(dark > 100, "no captions drawn under the main menu");
        Exit(studio);
      }
    }

    // View's fourth item (054's ShowExplorer, joined by 000_Core's ObjectExplorerModule after the shell's Output, Error
    // List and Properties) opens the Database Explorer window, which the layout keeps shown.
    [Fact]
    public void ViewOpensTheDatabaseExplorer()
    {
      using (Process studio = Start())
      {
        Click(575, 101); // View
        Click(600, 191); // the explorer
        Exit(studio);
      }
      Assert.Contains("<property name=\"Visibility\">Visible</property>", Panel(File.ReadAllText(Settings("Layout.xml")), "Database Explorer"));
    }

    // New Connection, leading the Connection toolbar (054's NewConnection, joined by 000_Core's DataConnectionModule),
    // opens 035's editor form with the SQL Server editor (037) without going to a server; Cancel closes it, no error.
    [Fact]
    public void NewConnectionOpensTheConnectionEditor()
    {
      using (Process studio = Start())
      {
        Click(230, 127); // New Connection
        for (int i = 0; i < 20 && Xdotool("search --onlyvisible --name StudioConnectionEditorForm_this_Text") == ""; i++)
          Thread.Sleep(1000);
        Assert.NotEqual("", Xdotool("search --onlyvisible --name StudioConnectionEditorForm_this_Text"));
        Click(843, 236); // Cancel
        Assert.Equal("", Xdotool("search --onlyvisible --name ErrorReportForm"));
        Exit(studio);
      }
    }

    // A SQL document's job up to the connection: a stored connection chosen for the document in the
    // Connection toolbar's list enables SQL > Execute (greyed with no connection); the script then goes to the server,
    // which can't be reached here, with no error report; the Output window's General pane shows the studio's text.
    [Fact]
    public void AConnectionChosenForTheSqlDocumentEnablesExecute()
    {
      string key = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "devart", "sytator common settings", "connections", "sql server", "0");
      Directory.CreateDirectory(key);
      File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"Database\" type=\"string\">aa8afe9c-7d62-4564-b477-c12e62e0f440</value>" +
        "<value name=\"Name\" type=\"string\">Sales</value><value name=\"Id\" type=\"string\">{a77fa6fc-4924-478f-beb2-6d3779a20063}</value>" +
        "<value name=\"ConnectionString\" type=\"string\">Data Source=nosuchhost.invalid;User ID=sa;Connect Timeout=3</value></values>");
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(700, 400); // into the editor
        Click(465, 128); // the connection list, filled as it drops down: shown full the second time
        Click(700, 400);
        Click(465, 128);
        Click(390, 153); // Sales
        Click(710, 101); // SQL
        int dark = 0;
        using (Bitmap item = new Bitmap(200, 14))
        {
          using (Graphics graphics = Graphics.FromImage(item))
            graphics.CopyFromScreen(708, 118, 0, 0, item.Size); // Execute, the menu's first item
          for (int y = 0; y < item.Height; y++)
            for (int x = 0; x < item.Width; x++)
              dark += item.GetPixel(x, y).GetBrightness() < 0.3f ? 1 : 0;
        }
        Assert.True(dark > 50, "Execute is greyed: " + dark);
        Click(800, 125); // Execute
        Thread.Sleep(15000);
        // The unreachable server: the executor asks for the login again (the connect form), Cancel ends the run.
        Assert.NotEqual("", Xdotool("search --onlyvisible --name SqlConnectForm_this_Text"));
        Click(677, 742);
        Thread.Sleep(3000);
        Assert.Equal("", Xdotool("search --onlyvisible --name ErrorReportForm"));
        // The Output's General pane, where the executor and the shell write, shows its text (the start's line).
        Click(575, 101); // View
        ClickMenuItem("ViewOutputCmdText", 524); // Output, under the SQL document's views
        int text = 0;
        for (int tries = 0; tries < 10 && text <= 20; tries++, Thread.Sleep(1000)) // the pane may still be laid out
          using (Bitmap pane = new Bitmap(195, 11))
          {
            text = 0;
            using (Graphics graphics = Graphics.FromImage(pane))
              graphics.CopyFromScreen(130, 209, 0, 0, pane.Size);
            for (int y = 0; y < pane.Height; y++)
              for (int x = 0; x < pane.Width; x++)
                text += pane.GetPixel(x, y).GetBrightness() < 0.3f ? 1 : 0;
          }
        Assert.True(text > 20, "the Output's General pane shows no text: " + text);
        Exit(studio);
      }
    }
  }
}
