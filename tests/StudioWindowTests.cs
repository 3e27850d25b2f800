using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  // The studio's window jobs as a user does them: Studio.exe under the tests' X display (tests/run.sh:
  // 1280x900, no window manager, so the main form stands centred at 128,90 and 1024x720), its menus
  // clicked with xdotool where they stand. Menu captions are the resource names (README "Start").
  public partial class StudioWindowTests : IDisposable
  {
    static readonly string Bin = Path.GetDirectoryName(typeof(StudioWindowTests).Assembly.Location);
    readonly string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "studio-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
      Directory.Delete(home, true);
    }

    string Settings(string file)
    {
      return Path.Combine(home, ".config", "Devart", "sytaTor Studio", file);
    }

    string UserRegistry(string key)
    {
      return Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "devart", "sytator studio", key, "values.xml");
    }

    Process Start(string args = "")
    {
      var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "Studio.exe") + "\" " + args) { UseShellExecute = false, WorkingDirectory = home };
      psi.EnvironmentVariables["HOME"] = home;
      psi.EnvironmentVariables["LANG"] = "en_US.UTF-8";
      psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Bin, "registry");
      Process studio = Process.Start(psi);
      // The shell writes its UI cache before it makes the main form; the form is up a little later.
      for (int i = 0; i < 120 && !File.Exists(Settings("uicache.dat")); i++)
        Thread.Sleep(500);
      // The bare screen is black until the form has drawn its status bar there.
      for (int i = 0; i < 60 && !studio.HasExited && DarkPixels(900, 768, 100, 8) > 0; i++)
        Thread.Sleep(500);
      Thread.Sleep(6000);
      Assert.False(studio.HasExited, "the studio ended before its main window");
      return studio;
    }

    // The wait after the click is longer where it opens a window that takes a while to build (the Options dialog).
    static void Click(int x, int y, int wait = 2000)
    {
      using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", "mousemove " + x + " " + y + " click 1") { UseShellExecute = false }))
        xdotool.WaitForExit();
      Thread.Sleep(wait);
    }

    // Clicks the item of the open drop-down menu whose caption is the given text (its captions start at left): the
    // caption, drawn as a menu item draws it, is looked for in the menu below the menu bar, so that items that other
    // features add above it do not move the click.
    static void ClickMenuItem(string caption, int left)
    {
      const int top = 112, height = 320, slack = 6;
      Size size;
      bool[,] text;
      using (Font font = new ToolStripMenuItem().Font)
      {
        size = TextRenderer.MeasureText(caption, font);
        text = Dark(size, graphics => TextRenderer.DrawText(graphics, caption, font, Point.Empty, Color.Black, Color.White));
      }
      Xdotool("mousemove 1200 850"); // off the menu bar, whose tool tip would stand over the first item
      Thread.Sleep(1000);
      Size area = new Size(size.Width + 2 * slack, height + size.Height);
      bool[,] menu = Dark(area, graphics => graphics.CopyFromScreen(left - slack, top, 0, 0, area));
      int bestX = 0, bestY = 0, bestMiss = int.MaxValue;
      for (int dx = 0; dx <= 2 * slack; dx++)
        for (int dy = 0; dy < height; dy++)
        {
          int miss = 0;
          for (int x = 0; x < size.Width && miss < bestMiss; x++)
            for (int y = 0; y < size.Height; y++)
              miss += menu[dx + x, dy + y] != text[x, y] ? 1 : 0;
          if (miss < bestMiss)
          {
            bestMiss = miss;
            bestX = dx;
            bestY = dy;
          }
        }
      Assert.True(bestMiss < size.Width * size.Height / 14, "no menu item " + caption + ": " + bestMiss);
      Click(left - slack + bestX + size.Width / 2, top + bestY + size.Height / 2);
    }

    static bool[,] Dark(Size size, Action<Graphics> draw)
    {
      using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
      {
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
          graphics.Clear(Color.White);
          draw(graphics);
        }
        bool[,] dark = new bool[size.Width, size.Height];
        for (int y = 0; y < size.Height; y++)
          for (int x = 0; x < size.Width; x++)
            dark[x, y] = bitmap.GetPixel(x, y).GetBrightness() < 0.5f;
        return dark;
      }
    }

    static string Xdotool(string args)
    {
      using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
        return xdotool.StandardOutput.ReadToEnd();
    }

    static void Exit(Process studio)
    {
      Click(215, 101); // File
      Click(215, 372); // Exit
      Assert.True(studio.WaitForExit(60000), "the studio did not end on File > Exit");
      Assert.Equal(0, studio.ExitCode);
    }

    [Fact]
    public void TheStudioShowsItsMainWindowAndKeepsItsLayoutOnExit()
    {
      using (Process studio = Start())
      {
        Click(575, 101); // View
        Click(560, 147); // Error List (under Output)
        Exit(studio);
      }
      string layout = File.ReadAllText(Settings("Layout.xml"));
      Assert.Contains("<Toolbar Name=\"CRMainMenu\"", layout);
      Assert.Contains("<property name=\"Text\">Error List</property>", layout);
      Assert.Contains("name=\"Width\"", File.ReadAllText(UserRegistry(Path.Combine("windows", "mainform"))));

      Assert.Contains("<property name=\"Visibility\">Visible</property>", Panel(layout, "Error List"));

      // The next start reads that layout and keeps it: the Error List shown before the exit is shown again.
      using (Process studio = Start())
        Exit(studio);
      Assert.Contains("<property name=\"Visibility\">Visible</property>", Panel(File.ReadAllText(Settings("Layout.xml")), "Error List"));
    }

    // A toolbar's item indent kept in the layout file is read back on the next start, so the exit saves it again.
    [Fact]
    public void AToolbarsSavedItemIndentIsRestoredOnTheNextStart()
    {
      using (Process studio = Start())
        Exit(studio);
      string file = Settings("Layout.xml");
      string layout = File.ReadAllText(file);
      int indent = layout.IndexOf("HorzIndent=\"", layout.IndexOf("<Toolbar Name=\"CRMainMenu\"", StringComparison.Ordinal), StringComparison.Ordinal) + 12;
      File.WriteAllText(file, layout.Substring(0, indent) + "9" + layout.Substring(layout.IndexOf('"', indent)));
      using (Process studio = Start())
        Exit(studio);
      layout = File.ReadAllText(file);
      int start = layout.IndexOf("<Toolbar Name=\"CRMainMenu\"", StringComparison.Ordinal);
      Assert.Contains("HorzIndent=\"9\"", layout.Substring(start, layout.IndexOf("</Toolbar>", start, StringComparison.Ordinal) - start));
    }

    [Fact]
    public void WithTheSplashTheStartupWorkOfTheFirstIdleTickRunsOnTheMainForm()
    {
      // A file first and /time, the splash shown: /time's box stands on the main form, which it holds (the File
      // menu does not open), rather than on the splash's thread while the main form goes on.
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;");
      using (Process studio = Start("a.sql /time"))
      {
        Assert.NotEqual("", Xdotool("search --name Profiling"));
        string windows = Xdotool("search --onlyvisible --name .");
        Click(215, 101); // File
        Assert.Equal(windows, Xdotool("search --onlyvisible --name ."));
        studio.Kill();
        studio.WaitForExit();
      }
    }

    // The saved properties of the dock panel with the given caption, from its Text to its last property.
    static string Panel(string layout, string caption)
    {
      int start = layout.IndexOf("<property name=\"Text\">" + caption + "</property>", StringComparison.Ordinal);
      Assert.True(start >= 0, "no panel " + caption + " in the layout");
      return layout.Substring(start, layout.IndexOf("DockedAsTabbedDocument", start, StringComparison.Ordinal) - start);
    }

    [Fact]
    public void AValueChangedInTheOptionsDialogIsKeptAcrossARestart()
    {
      string options = UserRegistry(Path.Combine("options", "restoredocuments"));
      using (Process studio = Start())
      {
        Click(760, 101); // Tools
        Click(787, 212, 6000); // Options
        Click(400, 301); // Environment > Restore Documents
        Click(522, 379); // XML (under the SQL and SQL plan filters), checked by default: off
        Click(852, 617); // OK
        Click(760, 101);
        Click(787, 212, 6000);
        Click(309, 344); // Database Explorer > General (a page that edits through its option group)
        Click(400, 367);
        Click(537, 395); // a table opens with its data
        Click(852, 617); // OK
        Exit(studio);
      }
      Assert.Contains("<value name=\"RestorableFileTypes\"\ntype=\"string\">txt</value>", File.ReadAllText(options));
      Assert.Contains(">RetrieveData<", File.ReadAllText(UserRegistry(Path.Combine("options", "dbexplorer"))));

      // Opened again after a restart, the page shows the stored types and stores them again on OK.
      using (Process studio = Start())
      {
        Click(760, 101);
        Click(787, 212, 6000);
        Click(400, 301);
        Click(852, 617);
        Exit(studio);
      }
      Assert.Contains("<value name=\"RestorableFileTypes\"\ntype=\"string\">txt</value>", File.ReadAllText(options));
    }
  }
}
