using System;

namespace Devart.SytaTor.UI.Hierarchy
{
  /// <summary>
  /// A file or folder node: its name, path, whether it exists on disk, and the folder it stands in.
  /// </summary>
  public interface IFileSystemObject
  {
    string Name { get; }

    string Path { get; set; }

    bool Exists { get; }

    IFileSystemObject Parent { get; set; }
  }
}
