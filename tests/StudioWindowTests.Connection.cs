using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
  public partial class StudioWindowTests
  {
    // The connection list's module (issue 12) adds the Connection toolbar, shown by default: it stands in the row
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
  }
}
