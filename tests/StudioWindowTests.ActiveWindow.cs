using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
  public partial class StudioWindowTests
  {
    // View > Output makes the Output the active window; a click into the SQL document's editor gives the window back
    // to the document (the view's focus clears the active dock panel), so Edit > Select All selects the editor's
    // text, which the Delete key then takes out (File > Save writes what is typed after it).
    [Fact]
    public void AClickIntoTheEditorAfterTheOutputMakesSelectAllSelectTheEditorsText()
    {
      string file = Path.Combine(home, "a.sql");
      File.WriteAllText(file, "select 1;\n");
      using (Process studio = Start("a.sql /nosplash"))
      {
        Click(575, 101); // View
        ClickMenuItem("ViewOutputCmdText", 523); // Output: docked at the left, the active window
        Click(700, 400); // into the editor, below the text
        Click(392, 101); // Edit
        ClickMenuItem("SelectAllCmdText", 344);
        Xdotool("key Delete type x");
        Click(215, 101); // File
        Click(230, 198); // Save
        Exit(studio);
      }
      Assert.Equal("x", File.ReadAllText(file).Trim());
    }

    // The close button at the right of a tool window's caption closes it (the layout keeps it closed), and View opens it
    // again.
    [Fact]
    public void AToolWindowClosesOnItsCaptionsCloseButtonAndViewOpensItAgain()
    {
      using (Process studio = Start())
      {
        Click(575, 101); // View
        ClickMenuItem("ViewOutputCmdText", 523); // Output, docked at the left
        Click(318, 151); // its caption's close button
        Exit(studio);
      }
      Assert.Contains("<property name=\"Visibility\">Hidden</property>", Panel(File.ReadAllText(Settings("Layout.xml")), "Output"));
      using (Process studio = Start())
      {
        Click(575, 101);
        ClickMenuItem("ViewOutputCmdText", 523);
        Exit(studio);
      }
      Assert.Contains("<property name=\"Visibility\">Visible</property>", Panel(File.ReadAllText(Settings("Layout.xml")), "Output"));
    }
  }
}
