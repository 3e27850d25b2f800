using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
  // Tools > Manage settings: the settings wizard (its form at the centre of the main window; Back 655,
  // Next 734, Execute/Finish 821, Cancel 908 on y 631) exports the settings the installer registers
  // (usersettings key) to a file and imports them back.
  public partial class StudioWindowTests
  {
    static void Type(string text)
    {
      using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", "type \"" + text + "\"") { UseShellExecute = false }))
        xdotool.WaitForExit();
      Thread.Sleep(1000);
    }

    static void Key(string key)
    {
      using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", "key " + key) { UseShellExecute = false }))
        xdotool.WaitForExit();
      Thread.Sleep(2000);
    }

    [Fact]
    public void TheSettingsWizardExportsTheSettingsToAFileAndImportsThemBack()
    {
      string file = Path.Combine(home, "mine.settings");
      string options = UserRegistry(Path.Combine("options", "restoredocuments"));
      using (Process studio = Start())
      {
        Click(760, 101); // Tools
        Click(760, 147); // Manage settings: Export is chosen
        Click(734, 631); // Next: every setting checked
        Click(734, 631); // Next: the file to write, in the home folder
        Click(589, 362);
        Key("ctrl+a");
        Type("mine.settings");
        Click(821, 631); // Execute
        Click(821, 631); // Finish
        Assert.Contains("<RestorableFileTypes>xml|txt</RestorableFileTypes>", File.ReadAllText(file));

        Click(760, 101); // Tools > Options > Environment > Restore Documents: XML off, OK
        Click(787, 212, 6000);
        Click(400, 301);
        Click(522, 379); // XML, under the SQL and SQL plan filters
        Click(852, 617);
        Assert.Contains("type=\"string\">txt</value>", File.ReadAllText(options));

        Click(760, 101);
        Click(760, 147);
        Click(382, 417); // Import
        Click(734, 631); // Next: the current settings are saved first
        Click(734, 631); // Next: the file to read
        Click(408, 561); // Browse
        Click(675, 580);
        Type(file);
        Key("Return");
        Click(821, 631); // Execute
        Click(821, 631); // Finish
        Exit(studio);
      }
      Assert.Contains("type=\"string\">xml|txt</value>", File.ReadAllText(options));
      string backup = Assert.Single(Directory.GetFiles(home, "CurrentSettings-*.settings"));
      Assert.Contains("<RestorableFileTypes>txt</RestorableFileTypes>", File.ReadAllText(backup));
    }
  }
}
