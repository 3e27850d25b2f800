using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
  public partial class StudioWindowTests
  {
    // View > Document Outline with a SQL document open: the tree shows the script's statements (its
    // batches), Refresh shows one typed in, and a double click on it moves the caret there.
    [Fact]
    public void TheDocumentOutlineFollowsTheScriptAndMovesTheCaret()
    {
      string file = Path.Combine(home, "a.sql");
      File.WriteAllText(file, "select 1\nGO\nselect 2\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(575, 101); // View
        ClickMenuItem("ViewDocOutlineCmdText", 524); // Document Outline (docked left: a.sql, then a row a statement)
        Click(700, 400); // into the editor, below the text
        Xdotool("key End Return type GO");
        Xdotool("key Return type \"select 3\"");
        Click(140, 197); // the outline's Refresh
        Xdotool("mousemove 240 306 click --repeat 2 --delay 80 1"); // the third statement
        Xdotool("type x");
        Click(215, 101); // File
        Click(230, 198); // Save
        Assert.Equal(new[] { "select 1", "GO", "select 2", "GO", "xselect 3" }, File.ReadAllLines(file));
        Exit(studio);
      }
    }

    // The outline closed with its × stays closed when the script is saved, and View shows it again with the statements.
    [Fact]
    public void AClosedDocumentOutlineStaysClosedOnSaveAndListsTheScriptWhenViewShowsIt()
    {
      string file = Path.Combine(home, "a.sql");
      File.WriteAllText(file, "select 1\nGO\nselect 2\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(575, 101); // View
        ClickMenuItem("ViewDocOutlineCmdText", 524);
        Click(320, 176); // the outline's ×
        Click(700, 400);
        Xdotool("key End Return type GO");
        Xdotool("key Return type \"select 3\"");
        Click(215, 101); // File
        Click(230, 198); // Save
        Thread.Sleep(2000);
        Assert.False(Dark(new Size(1, 1), graphics => graphics.CopyFromScreen(300, 176, 0, 0, new Size(1, 1)))[0, 0], "the outline's caption is shown");
        Click(575, 101); // View
        ClickMenuItem("ViewDocOutlineCmdText", 524);
        Xdotool("mousemove 240 284 click --repeat 2 --delay 80 1"); // the second statement
        Xdotool("type x");
        Click(215, 101); // File
        Click(230, 198); // Save
        Assert.Equal(new[] { "select 1", "GO", "xselect 2", "GO", "select 3" }, File.ReadAllLines(file));
        Exit(studio);
      }
    }
  }
}
