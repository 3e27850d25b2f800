/*
 * Describes each supported IDE and where it is installed. Every subclass fixes a type tag, a
 * display string and a version string, and finds its install directory from the registry or, for
 * VS2017, from a setup instance. The extensions folder is built from that directory, or, for
 * Visual Studio in experimental mode, from the user's local application data folder. Each subclass
 * derives from the previous version and inherits its lookup logic, which picks up the new
 * VersionString through the virtual property. Program uses these results to choose save and delete
 * paths, the executable to run with /setup, and the marker file touched by ResetVsixLoading.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace PkgDefFileUpdater
{
  abstract class IdeInfo
  {
    public abstract IdeType Type { get; }

    public abstract string TypeString { get; }

    public abstract string VersionString { get; }

    public abstract string IdeFileName { get; }

    public abstract string GetIdeFilePath();

    public abstract string GetExtensionsFolder(Settings settings);

    protected abstract string GetInstallDir();

    internal abstract void ResetVsixLoading(Settings settings);

    /// <summary>
    /// Registry.GetValue gives null when the key or the value is missing. The cast throws if the
    /// stored value is not a string.
    /// </summary>
    protected string GetRegistryValue(string registryPath, string valueName)
    {
      return (string)Registry.GetValue(registryPath, valueName, null);
    }

    public override string ToString()
    {
      return string.Format("IdeType: {0}; Version: {1}; FileName: {2}",
        TypeString, VersionString, IdeFileName);
    }
  }

  class SSMS2011Info : IdeInfo
  {
    public override IdeType Type
    {
      get { return IdeType.SSMS2011; }
    }

    public override string TypeString
    {
      get { return "SSMS2011"; }
    }

    public override string VersionString
    {
      get { return "11.0"; }
    }

    public override string IdeFileName
    {
      get { return "ssms"; }
    }

    /// <summary>
    /// VersionString is virtual, so SSMS2014 and SSMS2016 reuse this lookup with their own key. For
    /// example, SSMS2014 reads AppEnv\10.0\Apps\ssms_12.0.
    /// </summary>
    public override string GetIdeFilePath()
    {
      string registryPath = string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\AppEnv\10.0\Apps\ssms_{0}\",
        VersionString);
      return GetRegistryValue(registryPath, "StubExePath");
    }

    public override string GetExtensionsFolder(Settings settings)
    {
      string path = GetInstallDir();
      if (string.IsNullOrEmpty(path))
        return null;

      return Path.Combine(path, "Extensions");
    }

    internal override void ResetVsixLoading(Settings settings)
    {
      // do nothing
    }

    /// <summary>
    /// Takes the folder of the stub executable. Path.GetDirectoryName passes a missing (null) path
    /// through as null, so GetExtensionsFolder then returns null.
    /// </summary>
    protected override string GetInstallDir()
    {
      string registryPath = string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\AppEnv\10.0\Apps\ssms_{0}\",
        VersionString);
      return Path.GetDirectoryName(GetRegistryValue(registryPath, "StubExePath"));
    }
  }

  class SSMS2014Info : SSMS2011Info
  {
    public override IdeType Type
    {
      get { return IdeType.SSMS2014; }
    }

    public override string TypeString
    {
      get { return "SSMS2014"; }
    }

    public override string VersionString
    {
      get { return "12.0"; }
    }
  }

  class SSMS2016Info : SSMS2014Info
  {
    public override IdeType Type
    {
      get { return IdeType.SSMS2016; }
    }

    public override string TypeString
    {
      get { return "SSMS2016"; }
    }

    public override string VersionString
    {
      get { return "13.0"; }
    }

    /// <summary>
    /// Tries the AppEnv 10.0 key first and falls back to AppEnv 14.0 only when the first gives
    /// nothing.
    /// </summary>
    protected override string GetInstallDir()
    {
      string registryPath = string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\AppEnv\10.0\Apps\ssms_{0}\",
        VersionString);
      string path = GetRegistryValue(registryPath, "StubExePath");
      if (string.IsNullOrEmpty(path))
      {
        registryPath = string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\AppEnv\14.0\Apps\ssms_{0}\",
          VersionString);
        path = GetRegistryValue(registryPath, "StubExePath");
      }
      return Path.GetDirectoryName(path);
    }
  }

  class SSMS2017Info : SSMS2016Info
  {
    public override IdeType Type
    {
      get { return IdeType.SSMS2017; }
    }

    public override string TypeString
    {
      get { return "SSMS2017"; }
    }

    public override string VersionString
    {
      get { return "14.0"; }
    }

    /// <summary>
    /// SSMS2017 is looked up only under AppEnv 14.0, as ssms_14.0.
    /// </summary>
    public override string GetIdeFilePath()
    {
      string registryPath = string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\AppEnv\14.0\Apps\ssms_{0}\",
        VersionString);
      return GetRegistryValue(registryPath, "StubExePath");
    }

    /// <summary>
    /// Reuses the executable path, so a missing registry value yields null here too.
    /// </summary>
    protected override string GetInstallDir()
    {
      return Path.GetDirectoryName(GetIdeFilePath());
    }
  }

  class VS2010Info : IdeInfo
  {
    public override IdeType Type
    {
      get { return IdeType.VS2010; }
    }

    public override string TypeString
    {
      get { return "VS2010"; }
    }

    public override string VersionString
    {
      get { return "10.0"; }
    }

    public override string IdeFileName
    {
      get { return "devenv"; }
    }

    /// <summary>
    /// Used only for the experimental hive. For example, VS2013 gives "12.0Exp".
    /// </summary>
    public virtual string GetVersionFolder(Settings settings)
    {
      return VersionString + "Exp";
    }

    /// <summary>
    /// Reads InstallDir under VisualStudio\&lt;version&gt;. When the value is missing this returns
    /// null, and GetIdeFilePath's Path.Combine then throws ArgumentNullException.
    /// </summary>
    protected override string GetInstallDir()
    {
      string registryPath = string.Format(@"HKEY_LOCAL_MACHINE\Software\Microsoft\VisualStudio\{0}\",
        VersionString);
      return GetRegistryValue(registryPath, "InstallDir");
    }

    public override string GetIdeFilePath()
    {
      return Path.Combine(GetInstallDir(), "devenv.exe");
    }

    /// <summary>
    /// Touches extensions.configurationchanged in the extensions folder. If the file exists, only
    /// its write time is updated; otherwise an empty file is created.
    /// </summary>
    internal override void ResetVsixLoading(Settings settings)
    {
      string path = Path.Combine(GetExtensionsFolder(settings), "extensions.configurationchanged");
      if (File.Exists(path))
      {
        File.SetLastWriteTime(path, DateTime.Now);
        return;
      }

      // The stream returned by File.Create is closed at once.
      File.Create(path).Dispose();
    }

    /// <summary>
    /// With /exp, VS2013 resolves to %LocalAppData%\Microsoft\VisualStudio\12.0Exp\Extensions
    /// whether or not the IDE is installed. Otherwise the folder is &lt;InstallDir&gt;\Extensions,
    /// or null when no install directory is found.
    /// </summary>
    public override string GetExtensionsFolder(Settings settings)
    {
      if (settings.ExperimentalHive)
      {
        string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        return Path.Combine(localAppData, "Microsoft", "VisualStudio", GetVersionFolder(settings), "Extensions");
      }

      string path = GetInstallDir();
      if (string.IsNullOrEmpty(path))
        return null;

      return Path.Combine(path, "Extensions");
    }
  }

  class VS2012Info : VS2010Info
  {
    public override IdeType Type
    {
      get { return IdeType.VS2012; }
    }

    public override string TypeString
    {
      get { return "VS2012"; }
    }

    public override string VersionString
    {
      get { return "11.0"; }
    }
  }

  class VS2013Info : VS2010Info
  {
    public override IdeType Type
    {
      get { return IdeType.VS2013; }
    }

    public override string TypeString
    {
      get { return "VS2013"; }
    }

    public override string VersionString
    {
      get { return "12.0"; }
    }
  }

  class VS2015Info : VS2010Info
  {
    public override IdeType Type
    {
      get { return IdeType.VS2015; }
    }

    public override string TypeString
    {
      get { return "VS2015"; }
    }

    public override string VersionString
    {
      get { return "14.0"; }
    }
  }

  class VS2017Info : VS2015Info
  {
    /// <summary>
    /// Every path for this IDE comes from the setup instance, not from the registry.
    /// </summary>
    public VS2017Info(Microsoft.VisualStudio.Setup.Configuration.ISetupInstance inst)
    {
      m_inst = inst;
    }

    public override IdeType Type
    {
      get { return IdeType.VS2017; }
    }

    public override string TypeString
    {
      get { return "VS2017"; }
    }

    public override string VersionString
    {
      get { return "15.0"; }
    }

    /// <summary>
    /// Gives a separate experimental folder per installed instance, in the form "15.0_&lt;instance
    /// id&gt;Exp".
    /// </summary>
    public override string GetVersionFolder(Settings settings)
    {
      return string.Format("{0}_{1}Exp", VersionString, m_inst.GetInstanceId());
    }

    /// <summary>
    /// The inherited GetIdeFilePath appends devenv.exe to this Common7\IDE folder.
    /// </summary>
    protected override string GetInstallDir()
    {
      return Path.Combine(m_inst.GetInstallationPath(), "Common7", "IDE");
    }

    public override string ToString()
    {
      return string.Format("{0}; DispName: {1}; InstallationName: {2}; GetInstanceId: {3}; InstallationVersion: {4}",
        base.ToString(), m_inst.GetDisplayName(0), m_inst.GetInstallationName(), m_inst.GetInstanceId(), m_inst.GetInstallationVersion());
    }

    private Microsoft.VisualStudio.Setup.Configuration.ISetupInstance m_inst;
  }
}
