/*
 * Turns the command line into a set of flags and values. Option names are matched
 * case-insensitively with leading slashes ignored, and each matching option overwrites the earlier
 * setting, so the last occurrence wins. /idetype resolves straight away into IdeInfo objects, and
 * that step can throw for an unknown type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace PkgDefFileUpdater
{
  class Settings
  {
    public string FilePath { get; private set; }

    public string InstallDir { get; private set; }

    public string ProductName { get; private set; }

    public bool Remove { get; private set; }

    public bool RunSetup { get; private set; }

    public IEnumerable<IdeInfo> Ides { get; private set; }

    public bool ExperimentalHive { get; private set; }

    public bool ShowHelp { get; private set; }

    public bool CheckIdeInstalled { get; private set; }

    public bool ResetVsix { get; private set; }

    public static Settings Initialize(string commandLineString)
    {
      CommandLine commandLine = new CommandLine('/') { IsTreatFirstArgumentAsMain = false };
      commandLine.Parse(commandLineString);

      Settings settings = new Settings();
      foreach (CommandLineOption option in commandLine.Options)
      {
        // Only the first matching switch in this chain applies. /add and /remove share one flag,
        // so "/remove /add" leaves Remove false.
        if (IsSwitch(option.Name, "file"))
          settings.FilePath = option.Value;
        else
        if (IsSwitch(option.Name, "installdir"))
          settings.InstallDir = option.Value;
        else
        if (IsSwitch(option.Name, "product"))
          settings.ProductName = option.Value;
        else
        if (IsSwitch(option.Name, "idetype"))
          settings.Ides = GetIdeInfo(option.Value);
        else
        if (IsSwitch(option.Name, "add"))
          settings.Remove = false;
        else
        if (IsSwitch(option.Name, "remove"))
          settings.Remove = true;
        else
        if (IsSwitch(option.Name, "exp"))
          settings.ExperimentalHive = true;
        else
        if (IsSwitch(option.Name, "setup"))
          settings.RunSetup = true;
        else
        if (IsSwitch(option.Name, "resetvsix"))
          settings.ResetVsix = true;
        else
        if (IsSwitch(option.Name, "help"))
          settings.ShowHelp = true;

        // Sits outside the chain above but shares no name with it, so it is set independently of
        // the other switches.
        if (IsSwitch(option.Name, "ideinstalled"))
          settings.CheckIdeInstalled = true;
      }

      return settings;
    }

    public static string GetInfoString()
    {
      return
@"
Options:
  /file <path>        - pkgdef or vsixmanifest file path
  /installdir <path>  - product installation directory
  /product <name>     - product name
  /idetype <type>     - type can be one of the following: SSMS2011, SSMS2014, VS2010, VS2012, VS2013, VS2015
  /add                - add path to pkgdef file (this argument can be skipped)
  /remove             - remove path from pkgdef file
  /exp                - register for experimental hive
  /setup              - run visual studio with /setup key
  /help               - show this help message
";
    }

    /// <summary>
    /// Strips every leading slash before comparing. For example, "//HELP" matches "help".
    /// </summary>
    private static bool IsSwitch(string candidate, string switchName)
    {
      candidate = candidate.TrimStart(new char[] { '/' });
      return string.Compare(candidate, switchName, StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// Each call resolves one type name. VS2017 adds one entry per setup instance, which may be
    /// none. An empty result, which includes a null or unknown name, throws ArgumentException.
    /// </summary>
    private static IEnumerable<IdeInfo> GetIdeInfo(string typeString)
    {
      List<IdeInfo> result = new List<IdeInfo>();
      if (string.Equals("SSMS2011", typeString, StringComparison.OrdinalIgnoreCase))
        result.Add(new SSMS2011Info());

      if (string.Equals("SSMS2014", typeString, StringComparison.OrdinalIgnoreCase))
        result.Add(new SSMS2014Info());

      if (string.Equals("SSMS2016", typeString, StringComparison.OrdinalIgnoreCase))
        result.Add(new SSMS2016Info());

      if (string.Equals("SSMS2017", typeString, StringComparison.OrdinalIgnoreCase))
        result.Add(new SSMS2017Info());

      if (string.Equals("VS2010", typeString, StringComparison.OrdinalIgnoreCase))
        result.Add(new VS2010Info());

      if (string.Equals("VS2012", typeString, StringComparison.OrdinalIgnoreCase))
        result.Add(new VS2012Info());

      if (string.Equals("VS2013", typeString, StringComparison.OrdinalIgnoreCase))
        result.Add(new VS2013Info());

      if (string.Equals("VS2015", typeString, StringComparison.OrdinalIgnoreCase))
        result.Add(new VS2015Info());

      if (string.Equals("VS2017", typeString, StringComparison.OrdinalIgnoreCase))
      {
        foreach (var inst in Utils.GetVs2017Instances())
          result.Add(new VS2017Info(inst));
      }

      if (result.Count > 0)
        return result;
      throw new ArgumentException();
    }
  }
}
