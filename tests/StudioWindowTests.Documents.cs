using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
  public partial class StudioWindowTests
  {
    // A file from the command line opens in a tab; what is typed into it is written by File > Save;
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
        Xdotool("type hello");
        Click(215, 101); // File
        Click(230, 198); // Save
        Assert.Equal(new[] { "select 1;", "hello" }, File.ReadAllLines(file));

        Xdotool("type world");
        Click(215, 101); // File
        Click(230, 169); // Close: the prompt (Yes, No, Cancel)
        Click(697, 563); // No
        Exit(studio);
      }
      Assert.Equal(new[] { "select 1;", "hello" }, File.ReadAllLines(file));
    }
  }
}
