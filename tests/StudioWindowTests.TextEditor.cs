using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
  // The text editor's option pages and menu commands, from the studio's start (positions as in StudioWindowTests).
  public partial class StudioWindowTests
  {
    [Fact]
    public void TheEditorFontSizeSetOnTheFontsAndColorsPageIsKeptAcrossARestart()
    {
      string text = UserRegistry(Path.Combine("options", "text"));
      using (Process studio = Start())
      {
        Click(760, 101); // Tools
        Click(787, 212, 6000); // Options
        Click(308, 323); // Text Editor: open
        Click(400, 367); // Fonts and Colors
        Click(790, 291); // Size
        Key("ctrl+a");
        Type("14");
        Key("Tab");
        Click(852, 617); // OK
        Exit(studio);
      }
      // The plain text item ("Code") holds the font; its colours are the known colours, by name.
      Assert.Contains("<string>Code\tControlText\tTransparent\t0\tCourier New\t14</string>", File.ReadAllText(text));

      // After a restart the dialog opens on the same page, which shows the stored size and stores it again on OK.
      using (Process studio = Start())
      {
        Click(760, 101);
        Click(787, 212, 6000);
        Click(852, 617);
        Exit(studio);
      }
      Assert.Contains("<string>Code\tControlText\tTransparent\t0\tCourier New\t14</string>", File.ReadAllText(text));
    }

    [Fact]
    public void TheEditorsUpperCaseAndIndentCommandsChangeTheText()
    {
      string file = Path.Combine(home, "a.sql");
      File.WriteAllText(file, "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(162, 204); // the editor, at its first line (under the SQL document's Text toolbar)
        Key("shift+End");
        Click(380, 101); // Edit
        Click(460, 351); // Advanced
        Click(760, 352); // Make Upper
        Click(380, 101);
        Click(460, 351);
        Click(760, 484); // Increase Indent
        Click(215, 101); // File
        Click(233, 197); // Save
        Exit(studio);
      }
      Assert.StartsWith("  SELECT 1;", File.ReadAllText(file));
    }

    [Fact]
    public void PrintAndPageSetupSayThatNoPrinterIsInstalledAndPrintSetupOpensThePrintDialog()
    {
      // This machine has no printer: Mono answers so for Print (the page count) and in its page setup dialog.
      File.WriteAllText(Path.Combine(home, "a.sql"), "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(215, 101); // File
        ClickMenuItem("FilePrintCmdText", 172);
        Assert.NotEqual("", Xdotool("search --onlyvisible --name ^Studio$"));
        Click(640, 461); // its OK, at the screen's centre: the first click activates the box
        Click(640, 461);
        Click(215, 101);
        ClickMenuItem("FilePageSetupCmdText", 172);
        Assert.NotEqual("", Xdotool("search --onlyvisible --name ^Error$"));
        Click(640, 461);
        Click(640, 461);
        Click(215, 101);
        ClickMenuItem("PrintSetupCmdText", 172);
        Assert.NotEqual("", Xdotool("search --onlyvisible --name ^Print$"));
        studio.Kill();
        studio.WaitForExit();
      }
      Assert.False(File.Exists(Path.Combine(home, ".config", "Devart Error Report.txt")), "an error report was written");
    }

    // Escape in the editor, with no rename running, and in the Open dialog shows no error: the dialog closes, and the
    // editor takes what is typed next.
    [Fact]
    public void EscapeInTheEditorAndInADialogShowsNoErrorAndClosesTheDialog()
    {
      string file = Path.Combine(home, "a.sql");
      File.WriteAllText(file, "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(500, 400); // into the editor, below the text
        Key("Escape");
        Xdotool("key Return type hello"); // an error box would take these keys
        Click(215, 101); // File
        Click(230, 147); // Open
        Key("Escape");
        Assert.Equal("", Xdotool("search --onlyvisible --name OpenFileDialogCaption"));
        Click(500, 400);
        Xdotool("type \" world\"");
        Click(215, 101); // File
        Click(230, 198); // Save
        Exit(studio);
      }
      Assert.Equal(new[] { "select 1;", "hello world" }, File.ReadAllLines(file));
    }

    // A member list item chosen with Down and Return is inserted, and the editor takes the keys typed after it.
    [Fact]
    public void TheTextTypedAfterACompletionItemChosenWithDownFollowsIt()
    {
      string file = Path.Combine(home, "a.sql");
      File.WriteAllText(file, "DECLARE @tv TABLE(id int, name nvarchar(10))\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(500, 400);
        int windows = Xdotool("search --onlyvisible --name \"\"").Length;
        Xdotool("key ctrl+End Return type \"SELECT * FROM @tv t WHERE t.\""); // the dot opens the member list: id, name
        for (Stopwatch wait = Stopwatch.StartNew(); Xdotool("search --onlyvisible --name \"\"").Length <= windows && wait.Elapsed.TotalSeconds < 20;)
          Thread.Sleep(500); // the member list's window shows
        Thread.Sleep(1000);
        Key("Down");
        Key("Return");
        Type(" = N'x'");
        Click(215, 101); // File
        Click(230, 198); // Save
        // Mono at times aborts or hangs while this studio exits after a completion: the saved text is read, not the exit.
        for (Stopwatch wait = Stopwatch.StartNew(); File.ReadAllLines(file).Length < 2 && wait.Elapsed.TotalSeconds < 10;)
          Thread.Sleep(500);
        studio.Kill();
        studio.WaitForExit();
      }
      Assert.Equal("SELECT * FROM @tv t WHERE t.name = N'x'", File.ReadAllLines(file)[1]);
    }
  }
}
