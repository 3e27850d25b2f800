using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The folder tree a folder browser shows: the local file system or a server's (064
  /// FileSystemBrowserProviderBase, 037 SqlFolderBrowserProvider/SqlNetworkFolderBrowserProvider).
  /// </summary>
  public interface IFileSystemBrowserProvider
  {
    /// <summary>The directory the browser starts in.</summary>
    string Directory { get; }

    /// <summary>Whether the top level of the tree is a list of drives.</summary>
    bool HasDrives { get; set; }

    /// <summary>The name of the machine or source whose folders are shown.</summary>
    string SourceName { get; }

    /// <summary>Stops a listing in progress.</summary>
    void Cancel();

    /// <summary>The subfolders of the folder at nodePath.</summary>
    List<string> GetDirectories(string nodePath);

    /// <summary>The path the user typed or picked, in the form the source uses.</summary>
    string FormatSelectedPath(string text);
  }
}
