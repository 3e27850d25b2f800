using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Devart.Shell
{
  /// <summary>
  /// The shell that hosts the program: the IDE it runs in, the product, its registry root and
  /// folders, and its closing.
  /// </summary>
  [Guid("6B6F4791-922B-4908-9CE6-DA70ECB2E2E0")]
  public interface IShell
  {
    string ApplicationName { get; }

    IdeType IdeType { get; }

    Version IdeVersion { get; }

    string IdeEdition { get; }

    string ConfigFolder { get; }

    string TemporaryDirectory { get; }

    IProductInfo ProductInfo { get; }

    /// <summary>Whether the shell runs as the 32-bit edition.</summary>
    bool IsX86 { get; }

    /// <summary>The parameters the shell was started with (features, product, names).</summary>
    IShellInitParameters InitParameters { get; }

    CultureInfo LocaleInfo { get; set; }

    /// <summary>The registry path of the program's settings in the given hive.</summary>
    string GetRegistryRoot(RegistryHive registryHive = RegistryHive.CurrentUser);

    /// <summary>The value of a setting of the program's configuration file; null when it is not set.</summary>
    string GetConfigurationSetting(string key);

    event IdeClosingEventHandler IdeClosing;

    event ModulesUnloadingEventHandler ModulesUnloading;
  }
}
