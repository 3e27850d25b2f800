using System;
using System.Globalization;
using Microsoft.Win32;

namespace Devart.Shell
{
  /// <summary>
  /// The shell that hosts the program: the IDE it runs in, the product, its registry root and
  /// folders, and its closing.
  /// </summary>
  public interface IShell
  {
    string ApplicationName { get; }

    IdeType IdeType { get; }

    Version IdeVersion { get; }

    string IdeEdition { get; }

    /// <summary>The registry path of the program's settings, below the hive.</summary>
    string RegistryRoot { get; }

    string ConfigFolder { get; }

    string TemporaryDirectory { get; }

    IProductInfo ProductInfo { get; }

    CultureInfo LocaleInfo { get; set; }

    /// <summary>The registry path of the program's settings in the given hive.</summary>
    string GetRegistryRoot(RegistryHive registryHive = RegistryHive.CurrentUser);

    string GetDirectory(ShellDirectoryType directoryType);

    /// <summary>A setting of the program's configuration file, or null.</summary>
    string GetConfigurationSetting(string name);

    /// <summary>Closes the shell (the main window).</summary>
    void Close();

    event IdeClosingEventHandler IdeClosing;

    event ModulesUnloadingEventHandler ModulesUnloading;
  }
}
