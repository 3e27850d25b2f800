using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
  public partial class StudioWindowTests
  {
    static readonly string[] Sql = { "select id, name", "from users", "where name = 'bob';", "-- users again", "select * from users;" };

    string OpenSql()
    {
      string file = Path.Combine(home, "a.sql");
      File.WriteAllLines(file, Sql);
      return file;
    }

    static void MakeUpperAtCaret()
    {
      Click(337, 101); // Edit
      Click(450, 350); // Advanced
      Click(760, 352); // Make Upper: the character at the caret
    }

    // Edit > Find and Replace > Replace opens the shell's Find and Replace window (docked at the
    // left); Replace All changes every match in the document, the Find Results window lists them,
    // and File > Save All writes the changed text.
    [Fact]
    public void ReplaceAllInTheFindAndReplaceWindowChangesTheDocument()
    {
      string file = OpenSql();
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(337, 101); // Edit
        Click(450, 322); // Find and Replace
        Click(760, 345); // Replace
        Click(210, 252); // Find what (under the SQL document's Text toolbar)
        Xdotool("key ctrl+a type users");
        Click(210, 302); // Replace with
        Xdotool("key ctrl+a type people");
        Click(225, 563); // Replace All
        Xdotool("key Return"); // the message that the replace is done
        Thread.Sleep(2000);
        Click(215, 101); // File
        Click(228, 241); // Save All
        Exit(studio);
      }
      Assert.Equal(new[] { "select id, name", "from people", "where name = 'bob';", "-- people again", "select * from people;" }, File.ReadAllLines(file));
    }

    // A second file opened while Edit > Find's window is shown gets its tab, and Find Next finds in it.
    [Fact]
    public void AFileOpenedAfterFindGetsItsTabAndFindNextFindsInIt()
    {
      OpenSql();
      string file = Path.Combine(home, "b.sql");
      File.WriteAllText(file, "select 2 from second_table;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(337, 101); // Edit
        Click(450, 322); // Find and Replace
        Click(760, 323); // Find
        Open(file);
        Click(210, 252); // Find what
        Xdotool("key ctrl+a type second");
        Xdotool("key Return"); // Find Next
        Thread.Sleep(2000);
        MakeUpperAtCaret();
        Click(215, 101); // File
        Click(228, 241); // Save All
        Exit(studio);
      }
      Assert.Equal("select 2 from SECOND_table;", File.ReadAllLines(file)[0]);
    }

    // Edit > Go To: the dialog takes a line number and the caret moves to the start of that line.
    [Fact]
    public void GoToLineMovesTheCaretToTheLine()
    {
      string file = OpenSql();
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(500, 400); // into the editor, below the text
        Click(337, 101); // Edit
        Click(407, 292); // Go To
        Xdotool("type 2");
        Xdotool("key Return");
        Thread.Sleep(2000);
        MakeUpperAtCaret();
        Click(215, 101); // File
        Click(230, 198); // Save
        Exit(studio);
      }
      Assert.Equal("From users", File.ReadAllLines(file)[1]);
    }

    // Edit > Bookmarks: a bookmark toggled on the second line is where Previous Bookmark takes the
    // caret back to from the last line.
    [Fact]
    public void ABookmarkIsToggledAndNavigatedTo()
    {
      string file = OpenSql();
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(177, 220); // the start of the second line (the SQL editor's text, under the Text toolbar)
        Click(337, 101); // Edit
        Click(450, 372); // Bookmarks
        Click(780, 374); // Toggle Bookmark
        Click(177, 268); // the start of the last line
        Click(337, 101);
        Click(450, 372);
        Click(780, 396); // Previous Bookmark
        MakeUpperAtCaret();
        Click(215, 101); // File
        Click(230, 198); // Save
        Exit(studio);
      }
      Assert.Equal(new[] { "select id, name", "From users", "where name = 'bob';", "-- users again", "select * from users;" }, File.ReadAllLines(file));
    }
  }
}
