using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests
{
  // Drives PkgDefFileUpdater.exe as the installer does: a process with switches, on temp files.
  public class PkgDefFileUpdaterTests : IDisposable
  {
    static readonly string Exe = Path.Combine(Path.GetDirectoryName(typeof(PkgDefFileUpdaterTests).Assembly.Location), "PkgDefFileUpdater.exe");
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pkgdef-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
      Directory.Delete(dir, true);
    }

    int Run(string args, out string output)
    {
      var psi = new ProcessStartInfo("mono", "\"" + Exe + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true };
      // /exp copies go under this folder (LocalApplicationData), and the registry is an empty one.
      psi.EnvironmentVariables["XDG_DATA_HOME"] = dir;
      psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
      using (Process p = Process.Start(psi))
      {
        output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return p.ExitCode;
      }
    }

    string Write(string name, params string[] lines)
    {
      string path = Path.Combine(dir, name);
      File.WriteAllLines(path, lines);
      return path;
    }

    static object Settings(string commandLine)
    {
      return Type.GetType("PkgDefFileUpdater.Settings, PkgDefFileUpdater").GetMethod("Initialize").Invoke(null, new object[] { commandLine });
    }

    static object Get(object o, string property)
    {
      return o.GetType().GetProperty(property).GetValue(o);
    }

    [Fact]
    public void HelpPrintsTheOptions()
    {
      string output;
      Assert.Equal(0, Run("/help", out output));
      Assert.Contains("/idetype <type>", output);
    }

    [Fact]
    public void IdeInstalledAnswers100WhenTheRequestedIdeIsKnown()
    {
      string output;
      Assert.Equal(0, Run("/idetype:VS2017 /ideinstalled", out output));   // no VS2017 instance here
      Assert.Equal(100, Run("/idetype:VS2015 /ideinstalled", out output));
    }

    [Fact]
    public void PkgDefIsCopiedWithItsCodeBaseUnderTheInstallDirAndRemoved()
    {
      string file = Write("dbForge.pkgdef", "[$RootKey$\\Packages\\{1}]", "\"CodeBase\"=\"Devart.DbForge.dll\"");
      string copy = Path.Combine(dir, "Microsoft", "VisualStudio", "14.0Exp", "Extensions", "Devart", "dbForge", "dbForge.pkgdef");
      string args = "/file:" + file + " /installdir:/opt/dbforge /product:dbForge /idetype:VS2015 /exp", output;

      Assert.Equal(0, Run(args + " /add", out output));
      Assert.Equal("\"CodeBase\"=\"" + Path.Combine("/opt/dbforge", "Devart.DbForge.dll") + "\"", File.ReadAllLines(copy)[1]);
      Assert.Equal(0, Run(args + " /remove", out output));
      Assert.False(Directory.Exists(Path.GetDirectoryName(copy)));
    }

    [Fact]
    public void VsixManifestIsCopiedWithItsAssetsUnderTheInstallDirAndRemoved()
    {
      string file = Write("extension.vsixmanifest", "<Icon>dbForge.ico</Icon>", "<Asset Type=\"Microsoft.VisualStudio.MefComponent\" Path=\"Mef.dll\" />");
      string copy = Path.Combine(dir, "Microsoft", "VisualStudio", "12.0Exp", "Extensions", "Devart", "dbForge", "extension.vsixmanifest");
      string args = "/file:" + file + " /installdir:/opt/dbforge /product:dbForge /idetype:VS2013 /exp", output;

      Assert.Equal(0, Run(args, out output));
      Assert.Equal(new[] { "<Icon>/opt/dbforge/dbForge.ico</Icon>", "<Asset Type=\"Microsoft.VisualStudio.MefComponent\" Path=\"/opt/dbforge/Mef.dll\" />" }, File.ReadAllLines(copy));
      Assert.Equal(0, Run(args + " /remove", out output));
      Assert.False(File.Exists(copy));
    }

    [Fact]
    public void DevenvPkgDefIsEditedInPlaceOnceAndTheInstallDirRemovedAgain()
    {
      string file = Write("devenv.pkgdef", "[$Initialization$]", "\"PkgDefSearchPath\"=\"$ApplicationExtensionsFolder$\"");
      string args = "/file:" + file + " /installdir:/opt/dbforge /product:dbForge /idetype:VS2015", output;

      Run(args, out output);
      Run(args, out output);
      Assert.Equal("\"PkgDefSearchPath\"=\"$ApplicationExtensionsFolder$;/opt/dbforge;\"", File.ReadAllLines(file)[1]);
      Run(args + " /remove", out output);
      Assert.Equal("\"PkgDefSearchPath\"=\"$ApplicationExtensionsFolder$;\"", File.ReadAllLines(file)[1]);
    }

    [Fact]
    public void AnInstallDirThatStartsAnotherEntryIsAddedAndRemovedWhole()
    {
      string list = "\"PkgDefSearchPath\"=\"$ApplicationExtensionsFolder$;/opt/dbforge2;\"";
      string file = Write("devenv.pkgdef", "[$Initialization$]", list);
      string args = "/file:" + file + " /installdir:/opt/dbforge /product:dbForge /idetype:VS2015", output;

      Run(args, out output);
      Assert.Equal(list.Insert(list.Length - 1, "/opt/dbforge;"), File.ReadAllLines(file)[1]);
      Run(args + " /remove", out output);
      Assert.Equal(list, File.ReadAllLines(file)[1]);
    }

    [Fact]
    public void SettingsReadAWindowsInstallerCommandLine()
    {
      object s = Settings("\"C:\\Setup\\PkgDefFileUpdater.exe\" /file \"C:\\Program Files\\Devart\\x.pkgdef\" /installdir:\"C:\\Program Files\\Devart\" /product dbForge /remove /exp /idetype vs2013");

      Assert.Equal(@"C:\Program Files\Devart\x.pkgdef", Get(s, "FilePath"));
      Assert.Equal(@"C:\Program Files\Devart", Get(s, "InstallDir"));
      Assert.Equal("dbForge", Get(s, "ProductName"));
      Assert.True((bool)Get(s, "Remove") && (bool)Get(s, "ExperimentalHive"));
      Assert.Equal("VS2013", Get(((IEnumerable)Get(s, "Ides")).Cast<object>().Single(), "TypeString"));
    }

    [Fact]
    public void AnUnknownIdeTypeIsAUsageError()
    {
      var e = Assert.Throws<TargetInvocationException>(() => Settings("x.exe /idetype:VS2099"));
      Assert.IsType<ArgumentException>(e.InnerException);
    }
  }
}
