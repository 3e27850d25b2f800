using System;

namespace Devart.Shell
{
  /// <summary>
  /// What a product hands the shell at its start: the product, its names and folders, the IDE it
  /// runs in, and the shell's features and user interface switches.
  /// </summary>
  public interface IShellInitParameters
  {
    IProductInfo ProductInfo { get; }

    string ApplicationName { get; }

    /// <summary>The folder name under the application data folders for the program's settings.</summary>
    string ConfigFolderName { get; }

    string RegistryRoot { get; }

    /// <summary>The IDE the shell runs in; the start changes it when it detects console mode.</summary>
    IdeType IdeType { get; set; }

    Version IdeVersion { get; }

    string IdeEdition { get; }

    IShellFeatures Features { get; }

    IShellUISettings UI { get; }
  }
}
