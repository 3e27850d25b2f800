using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
  // Runs Studio.exe with the shell's switches as a user does (README "Start"): a process with the
  // installer's registry data beside it and a home of its own; the output and the exit code.
  public class StudioCommandLineTests : IDisposable
  {
    static readonly string Bin = Path.GetDirectoryName(typeof(StudioCommandLineTests).Assembly.Location);
    readonly string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "studio-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
      Directory.Delete(home, true);
    }

    int Run(string args, out string output, string devartCmd = null, string lang = "en_US.UTF-8")
    {
      var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "Studio.exe") + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true };
      psi.EnvironmentVariables["HOME"] = home;
      psi.EnvironmentVariables["LANG"] = lang;
      psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Bin, "registry");
      if (devartCmd != null)
        psi.EnvironmentVariables["DevartCmd"] = devartCmd;
      using (Process p = Process.Start(psi))
      {
        output = p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(120000), "Studio.exe " + args + " did not end");
        return p.ExitCode;
      }
    }

    string Write(string name, string text)
    {
      string path = Path.Combine(home, name);
      File.WriteAllText(path, text);
      return path;
    }

    [Fact]
    public void HelpInConsoleModePrintsTheHeaderAndTheSwitches()
    {
      string output;
      foreach (string args in new[] { "/console /help", "/console /?", "/console" })
      {
        Assert.Equal(0, Run(args, out output));
        Assert.StartsWith("sytaTor Studio version ", output);
        Assert.Contains("/setup", output);
        Assert.Contains("/argfile", output);
      }
    }

    [Fact]
    public void TheStudioStartsUnderTheCLocale()
    {
      string output;
      Assert.Equal(0, Run("/console /help", out output, lang: "C.UTF-8"));
      Assert.StartsWith("sytaTor Studio version ", output);
    }

    [Fact]
    public void AnUnknownSwitchOrAWindowsSwitchInConsoleModeIsAUsageError()
    {
      string output;
      Assert.Equal(10, Run("/nosuchcommand", out output));
      Assert.Contains("CmdLineInvalid", output);
      Assert.Equal(10, Run("/console /nosplash", out output));
      Assert.Contains("CmdLineInvalid", output);
    }

    [Fact]
    public void DevartCmdReplacesTheCommandLineInConsoleModeAndItsOutputGoesToTheRedirectFile()
    {
      string output, file = Path.Combine(home, "out.txt");
      Assert.Equal(0, Run("/nosplash", out output, "studio /help >" + file));
      Assert.StartsWith("sytaTor Studio version ", File.ReadAllText(file));
      Assert.Contains("/reset", File.ReadAllText(file));
    }

    [Fact]
    public void ArgfileReadsTheSwitchesFromAFile()
    {
      string output;
      Assert.Equal(0, Run("/console /argfile:" + Write("args.txt", "/help\n"), out output));
      Assert.Contains("/setup", output);
      Assert.Equal(10, Run("/console /argfile:" + Path.Combine(home, "none.txt"), out output));
      Assert.Contains("CmdLineInvalid", output);
    }

    [Fact]
    public void SetupWritesTheUICacheAndEnds()
    {
      string output, cache = Path.Combine(home, ".config", "Devart", "sytaTor Studio", "uicache.dat");
      Assert.Equal(0, Run("/setup", out output));
      Assert.True(File.Exists(cache));
      File.Delete(cache);
      Assert.Equal(0, Run("/console /setup", out output));
      Assert.True(File.Exists(cache));
    }

    [Fact]
    public void SetupCachesTheTextDocumentFactoryThatTheInstallerRegisters()
    {
      // The document service reads the Editors key (the default text document factory: any file, txt, xml) into the
      // UI cache, where the open path looks a file's factory up by its extension.
      string output, cache = Path.Combine(home, ".config", "Devart", "sytaTor Studio", "uicache.dat");
      Assert.Equal(0, Run("/setup", out output));
      string text = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(cache));
      Assert.Contains("Text Document", text);
      Assert.Contains("TextFileFilter|*.txt", text);
      Assert.Contains("XmlFileFilter|*.xml", text);
    }

    [Fact]
    public void ExecuteRunsTheScriptTaskUpToTheServerAndEndsWithTheConnectionFailureCode()
    {
      // 038's SQL Server provider, listed after /setup; nothing listens at 127.0.0.1,1, so the task ends with 40 (ServerConnectionFail).
      string output;
      Assert.Equal(0, Run("/console /setup", out output));
      Assert.Equal(40, Run("/console /execute /connection:Server=127.0.0.1,1;UID=sa;PWD=x;Timeout=3 /inputfile:" + Write("a.sql", "SELECT 1"), out output));
      Assert.Contains("SqlDocument_ExecutionStarted", output);
    }
  }
}
